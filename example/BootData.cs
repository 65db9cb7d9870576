/*
 * Builds, in code, the localization schema and the two settings collections that the boot scene
 * and the menus read. Create turns each row of the Strings table into one entry in an English "ui"
 * table and one in a German "ui" table. It adds a definition listing every id and wraps both
 * tables into a schema. It then calls CreateSettings, which builds the Game and Graphics
 * collections from the small Option, Levels, Float, Toggle and Choice helpers. The results are
 * kept only in static properties, so Create must run before anything reads them, and each call
 * replaces what an earlier call built.
 */
using System.Collections.Generic;
using MelleLio.Engine.Localization;
using MelleLio.Engine.Settings;
using MelleLio.Engine.Settings.Game;
using MelleLio.Engine.Settings.Audio;
using MelleLio.Engine.Settings.Graphics;
using UnityEngine.Rendering.PostProcessing;

// The boot scene's and the menus' data assets: the localization schema (two locales), the settings collections with their option profiles; made anew at each boot.
public static partial class BootData
{
    /// <summary>
    /// Locale ids. They name the two locales in the schema, they are the values of the two language
    /// setting profiles, and BootScene passes English as the default locale, so all three uses must
    /// keep the same strings.
    /// </summary>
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
        { "ui_menu_settings", "Settings", "Einstellungen" },
        { "ui_settings_game", "Game", "Spiel" },
        { "ui_settings_graphics", "Graphics", "Grafik" },
        { "ui_settings_controls", "Controls", "Steuerung" },
        { "ui_settings_apply", "Apply", "Übernehmen" },
        { "ui_settings_defaults", "Defaults", "Standard" },
        { "ui_settings_hint", "Press $ui_escape$ to go ##back##", "Drücke $ui_escape$, um ##zurück## zu gehen" },
        { "ui_settings_rebind", "Press a key for {0}Escape cancels", "Drücke eine Taste für {0}Escape bricht ab" },
        { "ui_settings_general", "General", "Allgemein" },
        { "ui_settings_interface", "Interface", "Oberfläche" },
        { "settings_language", "Language", "Sprache" },
        { "settings_language_en", "English", "English" },
        { "settings_language_de", "Deutsch", "Deutsch" },
        { "settings_voice_language", "Voice language", "Sprachausgabe" },
        { "settings_subtitles", "Subtitles", "Untertitel" },
        { "settings_units", "Units", "Einheiten" },
        { "settings_units_metric", "Metric", "Metrisch" },
        { "settings_units_imperial", "Imperial", "Imperial" },
        { "settings_invert_x", "Invert X", "X umkehren" },
        { "settings_invert_y", "Invert Y", "Y umkehren" },
        { "settings_sensitivity", "Sensitivity", "Empfindlichkeit" },
        { "settings_smoothing", "Smoothing", "Glättung" },
        { "settings_headbob", "Head bob", "Kopfwippen" },
        { "settings_crouch", "Crouch", "Ducken" },
        { "settings_sprint", "Sprint", "Sprinten" },
        { "settings_binoculars", "Binoculars", "Fernglas" },
        { "settings_compass", "Compass", "Kompass" },
        { "settings_watch", "Watch", "Uhr" },
        { "settings_hold", "Hold", "Halten" },
        { "settings_toggle", "Toggle", "Umschalten" },
        { "settings_crosshair", "Crosshair", "Fadenkreuz" },
        { "settings_controls_hints", "Control hints", "Steuerungshinweise" },
        { "settings_log_afflictions", "Affliction log", "Leiden melden" },
        { "settings_log_sanity", "Wellbeing log", "Wohlbefinden melden" },
        { "settings_log_consumption", "Consumption log", "Verbrauch melden" },
        { "settings_log_loot", "Loot log", "Beute melden" },
        { "settings_notify_journal", "Journal notices", "Tagebuch-Hinweise" },
        { "settings_notify_mapping", "Map notices", "Karten-Hinweise" },
        { "settings_notify_quests", "Quest notices", "Aufgaben-Hinweise" },
        { "settings_off", "Off", "Aus" },
        { "settings_on", "On", "An" },
        { "settings_low", "Low", "Niedrig" },
        { "settings_medium", "Medium", "Mittel" },
        { "settings_high", "High", "Hoch" },
        { "settings_custom", "Custom", "Benutzerdefiniert" },
        { "settings_display", "Display", "Anzeige" },
        { "settings_mode_fullscreen", "Fullscreen", "Vollbild" },
        { "settings_mode_borderless", "Borderless", "Randlos" },
        { "settings_mode_windowed", "Windowed", "Fenster" },
        { "settings_vsync", "V-Sync", "V-Sync" },
        { "settings_fov", "Field of view", "Sichtfeld" },
        { "settings_quality", "Quality preset", "Qualitätsstufe" },
        { "settings_textures", "Textures", "Texturen" },
        { "settings_environment", "Environment detail", "Umgebungsdetails" },
        { "settings_shadows", "Shadows", "Schatten" },
        { "settings_contact_shadows", "Contact shadows", "Kontaktschatten" },
        { "settings_antialiasing", "Anti-aliasing", "Kantenglättung" },
        { "settings_aa_fxaa", "FXAA", "FXAA" },
        { "settings_aa_smaa", "SMAA", "SMAA" },
        { "settings_aa_taa", "TAA", "TAA" },
        { "settings_postprocess", "Post-processing", "Nachbearbeitung" },
        { "settings_terrain", "Terrain detail", "Geländedetails" },
        { "settings_tessellation", "Tessellation", "Tessellierung" },
        { "settings_clouds", "Volumetric clouds", "Volumetrische Wolken" },
        { "settings_volumetric_lights", "Volumetric light", "Volumetrisches Licht" },
        { "control_movement", "Move", "Bewegen" },
        { "control_scroll", "Scroll", "Scrollen" },
        { "control_movement_forward", "Move forward", "Vorwärts" },
        { "control_movement_back", "Move back", "Rückwärts" },
        { "control_movement_right", "Move right", "Rechts" },
        { "control_movement_left", "Move left", "Links" },
        { "control_motion_sprint", "Sprint", "Sprinten" },
        { "control_motion_crouch", "Crouch", "Ducken" },
        { "control_interaction_use", "Use", "Benutzen" },
        { "control_interaction_item_action_1", "Item action", "Gegenstandsaktion" },
        { "control_interaction_item_action_2", "Item alternate action", "Zweite Gegenstandsaktion" },
        { "control_interaction_item_slot_1", "Slot 1", "Platz 1" },
        { "control_interaction_item_slot_2", "Slot 2", "Platz 2" },
        { "control_interaction_item_slot_3", "Slot 3", "Platz 3" },
        { "control_interaction_item_slot_4", "Slot 4", "Platz 4" },
        { "control_interaction_item_slot_next", "Next slot", "Nächster Platz" },
        { "control_interaction_item_slot_prev", "Previous slot", "Voriger Platz" },
        { "control_ui_menu", "Character screen", "Charakterbildschirm" },
        { "control_ui_map", "Map", "Karte" },
        { "control_ui_inventory", "Inventory", "Inventar" },
        { "control_ui_journal", "Journal", "Tagebuch" },
        { "control_ui_escape", "Pause", "Pause" },
        { "control_ui_affhud", "Afflictions", "Leiden" },
        { "control_ui_more", "More", "Mehr" },
        { "control_ui_skip", "Skip", "Überspringen" },
        { "control_ui_sort", "Sort", "Sortieren" },
        { "control_ui_submit", "Submit", "Bestätigen" },
        { "control_ui_tab_next", "Next tab", "Nächster Reiter" },
        { "control_ui_tab_prev", "Previous tab", "Voriger Reiter" },
        { "control_ui_map_pushpin", "Map pin", "Kartennadel" },
        { "control_ui_context_a", "Context A", "Kontext A" },
        { "control_ui_context_b", "Context B", "Kontext B" },
        { "control_ui_context_x", "Context X", "Kontext X" },
        { "control_ui_context_y", "Context Y", "Kontext Y" },
        { "ui_pause_tutorials", "Tutorials", "Tutorials" },
        { "ui_hud_controls", "[$interaction_use$] Use  [$ui_escape$] Pause", "[$interaction_use$] Benutzen  [$ui_escape$] Pause" },
        { "tut_shelter_title", "Shelter", "Unterschlupf" },
        { "tut_shelter_text", "Press $interaction_use$ on a ##bedroll## to sleep and save.", "Drücke $interaction_use$ auf einem ##Schlafsack##, um zu schlafen und zu speichern." },
        { "tut_cold_title", "Staying warm", "Warm bleiben" },
        { "tut_cold_text", "Cold drains your ##warmth##. Find shelter.", "Kälte zehrt an deiner ##Wärme##. Such Schutz." },
        { "tut_health_title", "Condition", "Zustand" },
        { "tut_health_text", "Your ##condition## drops when you are hurt. Rest, eat and keep warm to heal.", "Dein ##Zustand## sinkt, wenn du verletzt wirst. Ruhe dich aus, iss und halte dich warm, um zu heilen." },
        { "tut_energy_title", "Energy", "Energie" },
        { "tut_energy_text", "Low ##energy## wears you out. Sleep to restore it.", "Wenig ##Energie## zehrt an dir. Schlafe, um sie wiederherzustellen." },
        { "tut_warmth_title", "Warmth", "Wärme" },
        { "tut_warmth_text", "Your ##warmth## falls in the cold. Wear warm clothes and light a fire.", "In der Kälte sinkt deine ##Wärme##. Trage warme Kleidung und mach ein Feuer." },
        { "tut_stats_title", "Calories and hydration", "Kalorien und Flüssigkeit" },
        { "tut_stats_text", "Eat to keep your ##calories## up and drink to stay ##hydrated##.", "Iss, um bei ##Kalorien## zu bleiben, und trinke, um bei ##Flüssigkeit## zu bleiben." },
        { "tut_sanity_title", "Wellbeing", "Wohlbefinden" },
        { "tut_sanity_text", "Hardship wears your ##wellbeing## down. Rest, warmth and small joys lift it.", "Entbehrungen zehren an deinem ##Wohlbefinden##. Ruhe, Wärme und kleine Freuden heben es." },
        { "tut_afflictions_title", "Afflictions", "Leiden" },
        { "tut_afflictions_text", "You caught an ##affliction##. Hold $ui_affhud$ to see it and how to treat it.", "Du hast dir ein ##Leiden## zugezogen. Halte $ui_affhud$, um es und seine Behandlung zu sehen." },
        { "tut_map_title", "Map and compass", "Karte und Kompass" },
        { "tut_map_text", "The ##compass## points north. Open your map with $ui_map$.", "Der ##Kompass## zeigt nach Norden. Öffne deine Karte mit $ui_map$." },
        { "tut_survey_title", "Surveying", "Erkunden" },
        { "tut_survey_text", "An unknown place is near. Walk up to it to ##reveal## it on your map.", "Ein unbekannter Ort ist nahe. Geh hin, um ihn auf deiner Karte zu ##enthüllen##." },
        { "entity_signpost", "Signpost", "Wegweiser" },
        { "entity_read", "Read", "Lesen" },
    };

    /// <summary>
    /// Null until Create runs, then set again on every call; the three properties have private
    /// setters, so only this class assigns them.
    /// </summary>
    public static LocalizationSchema Localization { get; private set; }
    public static SettingsCollection GameSettings { get; private set; }
    public static SettingsCollection GraphicsSettings { get; private set; }

    /// <summary>
    /// Builds localization first and settings second; nothing outside this method fills the tables,
    /// so strings added to the Strings array show up only after the next Create call.
    /// </summary>
    public static void Create()
    {
        // Ids are gathered in row order, so the definition lists them in the same order as both
        // tables; a repeated id in Strings would be added twice to each list.
        var ids = new List<string>();
        var english = new LocalizationTable("ui");
        var german = new LocalizationTable("ui");
        // GetLength(0) is the row count, so every row is read once; column 0 is the id, column 1
        // the English text and column 2 the German text, and a row must fill all three.
        for (int i = 0; i < Strings.GetLength(0); i++)
        {
            ids.Add(Strings[i, 0]);
            // Both tables take the id from the same row, so an id has the same position in the
            // English and German tables.
            english.StringIdentifiers.Add(new LocalizationTableValue(Strings[i, 0], Strings[i, 1]));
            german.StringIdentifiers.Add(new LocalizationTableValue(Strings[i, 0], Strings[i, 2]));
        }
        // The definition uses the same "ui" name as the two tables it describes.
        var definition = new LocalizationTableDefinition("ui");
        definition.StringIdentifiers.AddRange(ids);
        // Kit.Data is given the asset name and then field names paired with values; the schema
        // gets one table definition and two locales, English first and German second.
        Localization = Kit.Data<LocalizationSchema>("Localization",
            "localizationTables", new List<LocalizationTableDefinition> { definition },
            "localesDefinition", new List<LocalizationLocale> { Locale(English, english), Locale(German, german) });

        // Settings are rebuilt on every Create call together with the strings.
        CreateSettings();
    }

    /// <summary>
    /// Wraps one table in a new locale with the given id; each locale here ends up holding exactly
    /// one table.
    /// </summary>
    private static LocalizationLocale Locale(string id, LocalizationTable table)
    {
        var locale = new LocalizationLocale(id);
        locale.LocaleTables.Add(table);
        return locale;
    }

    // Every setting a handler of the scenes applies, with its options' profiles, and those the settings menus show.
    private static void CreateSettings()
    {
        // Shared option arrays whose choices carry no profile; every Option call that receives one
        // copies it into a list of its own.
        SettingOption[] offOn = { Choice("settings_off", null), Choice("settings_on", null) };
        SettingOption[] holdToggle = { Choice("settings_hold", null), Choice("settings_toggle", null) };
        // For Option settings the default is an index into the choices (subtitles 1 selects On,
        // language 0 selects English). For Float settings it sits inside the given range
        // (sensitivity 1 in 0.2 to 3). For Toggle settings 1 means on. The voice language profiles
        // hold "en" and "de", not the locale ids above.
        GameSettings = Kit.Data<SettingsCollection>("Game Settings", "settings", new List<Setting>
        {
            Option("game_language", "settings_language", 0, Choice("settings_language_en", Kit.Data<LanguageProfile>("English", "value", English)),
                Choice("settings_language_de", Kit.Data<LanguageProfile>("Deutsch", "value", German))),
            Option("game_voice_language", "settings_voice_language", 0, Choice("settings_language_en", Kit.Data<AudioLanguageProfile>("Voice English", "language", "en")),
                Choice("settings_language_de", Kit.Data<AudioLanguageProfile>("Voice Deutsch", "language", "de"))),
            Option("game_subtitles", "settings_subtitles", 1, Choice("settings_off", Kit.Data<SubtitlesProfile>("Subtitles Off", "useSubtitles", false)),
                Choice("settings_on", Kit.Data<SubtitlesProfile>("Subtitles On", "useSubtitles", true))),
            Option("game_units", "settings_units", 0, Choice("settings_units_metric", Kit.Data<MetricsProfile>("Metric", "useImperial", false)),
                Choice("settings_units_imperial", Kit.Data<MetricsProfile>("Imperial", "useImperial", true))),
            Option("controls_invert_x", "settings_invert_x", 0, Choice("settings_off", Kit.Data<ControlsInvertXProfile>("Invert X Off", "invert", false)),
                Choice("settings_on", Kit.Data<ControlsInvertXProfile>("Invert X On", "invert", true))),
            Option("controls_invert_y", "settings_invert_y", 0, Choice("settings_off", Kit.Data<ControlsInvertYProfile>("Invert Y Off", "invert", false)),
                Choice("settings_on", Kit.Data<ControlsInvertYProfile>("Invert Y On", "invert", true))),
            Float("controls_sensitivity", "settings_sensitivity", 1f, 0.2f, 3f),
            Float("controls_smoothing", "settings_smoothing", 0f, 0f, 1f),
            Float("game_headbob", "settings_headbob", 1f, 0f, 1f),
            Option("controls_crouch", "settings_crouch", 0, holdToggle),
            Option("controls_sprint", "settings_sprint", 0, holdToggle),
            Option("controls_binoculars", "settings_binoculars", 0, holdToggle),
            Option("controls_compass", "settings_compass", 0, holdToggle),
            Option("controls_watch", "settings_watch", 0, holdToggle),
            Toggle("hud_crosshair", "settings_crosshair", 1),
            Toggle("hud_controls", "settings_controls_hints", 1),
            Toggle("log_afflictions", "settings_log_afflictions", 1),
            Toggle("log_sanity", "settings_log_sanity", 1),
            Toggle("log_consumption", "settings_log_consumption", 1),
            Toggle("log_loot", "settings_log_loot", 1),
            Toggle("notify_journal", "settings_notify_journal", 1),
            Toggle("notify_mapping", "settings_notify_mapping", 1),
            Toggle("notify_quests", "settings_notify_quests", 1),
        });

        // The quality preset sets its child options: low, medium, high, and custom (set by changing a child).
        string[] levels = { "settings_low", "settings_medium", "settings_high" };
        // The four quality choices are collected in order: Low, Medium, High, then Custom at index
        // 3.
        var presets = new List<SettingOption>();
        // Level i writes i into each child that has low, medium and high choices, so Medium (i =
        // 1) selects the Medium choice of textures, shadows, terrain and the others. Anti-aliasing
        // goes to FXAA, SMAA or TAA. The two-choice children get 0 or 1: contact shadows turn on
        // only at High, while post-processing and volumetric light are off only at Low.
        for (int i = 0; i < 3; i++)
        {
            // Keys must match the settingId of a graphics setting below, and each value is an
            // index into that setting's choices.
            var values = new Dictionary<string, float>
            {
                { "graphics_textures", i }, { "graphics_environment", i }, { "graphics_shadows", i }, { "graphics_contact_shadows", i == 2 ? 1 : 0 },
                { "graphics_antialiasing", i }, { "graphics_postprocess", i == 0 ? 0 : 1 }, { "graphics_terrain", i }, { "graphics_tessellation", i },
                { "graphics_clouds", i }, { "graphics_volumetric_lights", i == 0 ? 0 : 1 },
            };
            // Profiles are named "Quality 0" to "Quality 2" after their index.
            presets.Add(Choice(levels[i], Kit.Data<_GraphicsQualityProfile>("Quality " + i, "targetSettingsValues", values)));
        }
        // Custom gets a profile with no target values, so choosing it sets no child settings.
        presets.Add(Choice("settings_custom", Kit.Data<_GraphicsQualityProfile>("Quality Custom")));
        // The graphics collection puts the quality preset before the children it drives; the order
        // of the list is the order of the settings.
        GraphicsSettings = Kit.Data<SettingsCollection>("Graphics Settings", "settings", new List<Setting>
        {
            new Setting { settingId = "graphics_display", uiDisplayName = "settings_display", settingKind = Setting.SettingType.Option, defaultValue = 0 },
            Option("graphics_vsync", "settings_vsync", 1, Choice("settings_off", Kit.Data<VsyncProfile>("Vsync Off", "vsync", 0)),
                Choice("settings_on", Kit.Data<VsyncProfile>("Vsync On", "vsync", 1))),
            Float("graphics_fov", "settings_fov", 0.6f, 0.5f, 0.9f),
            Option("graphics_quality", "settings_quality", 2, presets.ToArray()),
            Levels("graphics_textures", "settings_textures", i => Kit.Data<TextureQualityProfile>("Textures " + i, "maxTextureLod", 2 - i)),
            Levels("graphics_environment", "settings_environment", i => Kit.Data<EnvironmentQualityProfile>("Environment " + i, "lodBias", 0.5f + i * 0.5f, "maxObjectLOD", 2 - i)),
            Levels("graphics_shadows", "settings_shadows", i => Kit.Data<ShadowQualityProfile>("Shadows " + i, "shadowResolution", 1024 << i, "testSamples", 8 << i,
                "filterSamples", 16 << i, "denoiseSamples", i, "pcssEnabled", i == 2, "cascadeBlending", 0.1f * (i + 1), "shadowDistance", 50f + 50f * i)),
            Option("graphics_contact_shadows", "settings_contact_shadows", 1, Choice("settings_off", Kit.Data<ShadowContactQualityProfile>("Contact Off", "enabled", false)),
                Choice("settings_on", Kit.Data<ShadowContactQualityProfile>("Contact On", "enabled", true))),
            Option("graphics_antialiasing", "settings_antialiasing", 2,
                Choice("settings_aa_fxaa", Kit.Data<AntiAliasingProfile>("FXAA", "antialiasingType", PostProcessLayer.Antialiasing.FastApproximateAntialiasing)),
                Choice("settings_aa_smaa", Kit.Data<AntiAliasingProfile>("SMAA", "antialiasingType", PostProcessLayer.Antialiasing.SubpixelMorphologicalAntialiasing)),
                Choice("settings_aa_taa", Kit.Data<AntiAliasingProfile>("TAA", "antialiasingType", PostProcessLayer.Antialiasing.TemporalAntialiasing))),
            Option("graphics_postprocess", "settings_postprocess", 1, Choice("settings_low", Kit.Data<PostProcessProfile>("Post Low")),
                Choice("settings_high", Kit.Data<PostProcessProfile>("Post High"))),
            Levels("graphics_terrain", "settings_terrain", i => Kit.Data<TerrainQualityProfile>("Terrain " + i, "pixelError", 20f - 7f * i, "heightMapLodLimit", 2 - i)),
            Levels("graphics_tessellation", "settings_tessellation", i => Kit.Data<TessellationQualityProfile>("Tessellation " + i, "value", 4f * (i + 1))),
            Levels("graphics_clouds", "settings_clouds", i => Kit.Data<VolumetricCloudsProfile>("Clouds " + i, "values", Kit.Data<EnviroVolumeCloudsQuality>("Clouds Quality " + i))),
            Option("graphics_volumetric_lights", "settings_volumetric_lights", 1, Choice("settings_off", Kit.Data<VolumetricLightsProfile>("Lights Off", "sampleCount", 0, "volumetricLights", false)),
                Choice("settings_on", Kit.Data<VolumetricLightsProfile>("Lights On", "sampleCount", 16, "volumetricLights", true))),
        });
    }

    /// <summary>
    /// Builds a multi-choice setting whose default is a choice index stored as a float. Because the
    /// choices are a params array, callers can pass single choices or a whole array, and the array
    /// is copied into a new list.
    /// </summary>
    private static Setting Option(string id, string nameId, float defaultValue, params SettingOption[] options)
    {
        return new Setting { settingId = id, uiDisplayName = nameId, settingKind = Setting.SettingType.Option, defaultValue = defaultValue, valuesMultiOption = new List<SettingOption>(options) };
    }

    /// <summary>
    /// Calls the profile factory with 0, 1 and 2 in that order, so the factory must handle those
    /// three indexes. It returns a Low, Medium, High option that defaults to High, and those are
    /// the indexes the quality presets write.
    /// </summary>
    private static Setting Levels(string id, string nameId, System.Func<int, UnityEngine.ScriptableObject> profile)
    {
        return Option(id, nameId, 2, Choice("settings_low", profile(0)), Choice("settings_medium", profile(1)), Choice("settings_high", profile(2)));
    }

    /// <summary>
    /// Builds a slider setting; the default is stored as given and is not checked against min and
    /// max here.
    /// </summary>
    private static Setting Float(string id, string nameId, float defaultValue, float min, float max)
    {
        return new Setting { settingId = id, uiDisplayName = nameId, settingKind = Setting.SettingType.Float, defaultValue = defaultValue, valuesFloatMin = min, valuesFloatMax = max };
    }

    /// <summary>
    /// Builds an on/off setting with no choices and no range.
    /// </summary>
    private static Setting Toggle(string id, string nameId, float defaultValue)
    {
        return new Setting { settingId = id, uiDisplayName = nameId, settingKind = Setting.SettingType.Toggle, defaultValue = defaultValue };
    }

    /// <summary>
    /// Holds a string id, not display text, so the label follows the active locale; the id must
    /// match a row in Strings.
    /// </summary>
    private static SettingOption Choice(string displayStringLocaleId, UnityEngine.ScriptableObject profile)
    {
        return new SettingOption { displayStringLocaleId = displayStringLocaleId, profile = profile };
    }
}
