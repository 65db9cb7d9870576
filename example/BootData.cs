using System.Collections.Generic;
using MelleLio.Engine.Localization;
using MelleLio.Engine.Settings;
using MelleLio.Engine.Settings.Game;
using MelleLio.Engine.Settings.Graphics;

// The boot scene's and the menus' data assets: the localization schema (two locales), the settings collections with their option profiles; made anew at each boot.
public static partial class BootData
{
    public const string English = "en-us";
    public const string German = "de-de";

    // Id, English, German: the strings the boot scene and the menus show.
    private static readonly string[,] Strings =
    {
        { "ui_menu_new", "New game", "Neues Spiel" },
        { "ui_menu_continue", "Continue", "Fortsetzen" },
        { "ui_menu_load", "Load game", "Spiel laden" },
        { "ui_menu_quit", "Quit", "Beenden" },
        { "ui_menu_bug", "Report a bug", "Fehler melden" },
        { "ui_menu_back", "Back", "Zurück" },
        { "ui_ok", "OK", "OK" },
        { "ui_cancel", "Cancel", "Abbrechen" },
        { "ui_splash", "Best played with headphones", "Am besten mit Kopfhörern" },
        { "ui_loading", "Loading...", "Lädt..." },
        { "ui_modal_quit_title", "Quit", "Beenden" },
        { "ui_modal_quit_content", "Quit to desktop?", "Zum Desktop beenden?" },
        { "ui_modal_delete_title", "Delete save", "Spielstand löschen" },
        { "ui_modal_delete_content", "Delete this save? This cannot be undone.", "Diesen Spielstand löschen? Das lässt sich nicht rückgängig machen." },
        { "ui_popup_ea_title", "Early access", "Early Access" },
        { "ui_popup_ea_content", "Thank you for playing the early access version.", "Danke, dass du die Early-Access-Version spielst." },
        { "ui_newgame_difficulty", "Difficulty", "Schwierigkeit" },
        { "ui_newgame_tutorial", "Tutorial", "Tutorial" },
        { "ui_newgame_start", "Start", "Start" },
        { "ui_custom_stats_loss", "Hunger and thirst", "Hunger und Durst" },
        { "ui_custom_normal", "Normal", "Normal" },
        { "ui_custom_harsh", "Harsh", "Hart" },
        { "ui_load_load", "Load", "Laden" },
        { "ui_load_delete", "Delete", "Löschen" },
        { "ui_day", "Day", "Tag" },
        { "difficulty_easy", "Easy", "Leicht" },
        { "difficulty_easy_description", "Milder weather and more to start with.", "Milderes Wetter und mehr Ausrüstung zum Start." },
        { "difficulty_hard", "Hard", "Schwer" },
        { "difficulty_hard_description", "The island as it was meant to be survived.", "Die Insel, wie sie gedacht ist." },
        { "difficulty_custom", "Custom", "Eigene" },
        { "difficulty_custom_description", "Set the rules yourself.", "Bestimme die Regeln selbst." },
        { "units_weight_metric", "{0} kg", "{0} kg" },
        { "units_weight_imperial", "{0} lb", "{0} lb" },
        { "units_volume_metric", "{0} L", "{0} L" },
        { "units_volume_imperial", "{0} gal", "{0} gal" },
        { "units_length_metric", "{0} m", "{0} m" },
        { "units_length_imperial", "{0} ft", "{0} ft" },
        { "units_length_km", "{0} km", "{0} km" },
        { "units_length_mi", "{0} mi", "{0} mi" },
        { "units_temp_metric", "{0} °C", "{0} °C" },
        { "units_temp_imperial", "{0} °F", "{0} °F" },
    };

    public static LocalizationSchema Localization { get; private set; }
    public static SettingsCollection GameSettings { get; private set; }
    public static SettingsCollection GraphicsSettings { get; private set; }

    public static void Create()
    {
        var ids = new List<string>();
        var english = new LocalizationTable("ui");
        var german = new LocalizationTable("ui");
        for (int i = 0; i < Strings.GetLength(0); i++)
        {
            ids.Add(Strings[i, 0]);
            english.StringIdentifiers.Add(new LocalizationTableValue(Strings[i, 0], Strings[i, 1]));
            german.StringIdentifiers.Add(new LocalizationTableValue(Strings[i, 0], Strings[i, 2]));
        }
        var definition = new LocalizationTableDefinition("ui");
        definition.StringIdentifiers.AddRange(ids);
        Localization = Kit.Data<LocalizationSchema>("Localization",
            "localizationTables", new List<LocalizationTableDefinition> { definition },
            "localesDefinition", new List<LocalizationLocale> { Locale(English, english), Locale(German, german) });

        GameSettings = Kit.Data<SettingsCollection>("Game Settings", "settings", new List<Setting>
        {
            Option("game_language", 0, Option("settings_language_en", Kit.Data<LanguageProfile>("English", "value", English)),
                Option("settings_language_de", Kit.Data<LanguageProfile>("Deutsch", "value", German))),
            Option("game_units", 0, Option("settings_units_metric", Kit.Data<MetricsProfile>("Metric", "useImperial", false)),
                Option("settings_units_imperial", Kit.Data<MetricsProfile>("Imperial", "useImperial", true))),
        });
        GraphicsSettings = Kit.Data<SettingsCollection>("Graphics Settings", "settings", new List<Setting>
        {
            Option("graphics_vsync", 1, Option("settings_vsync_off", Kit.Data<VsyncProfile>("Vsync Off", "vsync", 0)),
                Option("settings_vsync_on", Kit.Data<VsyncProfile>("Vsync On", "vsync", 1))),
        });
    }

    private static LocalizationLocale Locale(string id, LocalizationTable table)
    {
        var locale = new LocalizationLocale(id);
        locale.LocaleTables.Add(table);
        return locale;
    }

    private static Setting Option(string id, float defaultValue, params SettingOption[] options)
    {
        return new Setting { settingId = id, settingKind = Setting.SettingType.Option, defaultValue = defaultValue, valuesMultiOption = new List<SettingOption>(options) };
    }

    private static SettingOption Option(string displayStringLocaleId, UnityEngine.ScriptableObject profile)
    {
        return new SettingOption { displayStringLocaleId = displayStringLocaleId, profile = profile };
    }
}
