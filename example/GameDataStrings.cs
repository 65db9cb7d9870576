/*
 * Collects localization rows as id, English and German triples and writes them into a
 * LocalizationSchema. The fixed Strings table always goes in first under the name "gameplay".
 * Other parts queue their own tables through AddStringTable, and AddStrings writes each queued
 * table in the order it was added and then empties the queue. AddTable turns one triple array into
 * a table definition that lists the ids, plus one table per locale holding the English or German
 * text.
 */
using System.Collections.Generic;
using MelleLio.Engine.Localization;

// The strings the gameplay scene shows, added to the localization schema as a "gameplay" table of each locale.
public static partial class GameData
{
    // Id, English, German.
    private static readonly string[,] Strings =
    {
        { "ui_menu_savegame_notice", "Game saved", "Spiel gespeichert" },
        { "ui_pause_title", "Paused", "Pause" },
        { "ui_pause_resume", "Resume", "Weiter" },
        { "ui_pause_load_latest", "Load latest save", "Letzten Spielstand laden" },
        { "ui_pause_quit", "Quit to main menu", "Zum Hauptmenü" },
        { "ui_pause_stats", "Distance walked: {0} | Afflictions cured: {1} | Animals killed: {2} | Items crafted: {3}",
            "Zurückgelegt: {0} | Geheilte Leiden: {1} | Erlegte Tiere: {2} | Hergestellt: {3}" },
        { "ui_modal_quitmenu_title", "Quit to main menu", "Zum Hauptmenü" },
        { "ui_modal_quitmenu_content", "Progress since the last save will be lost.", "Der Fortschritt seit dem letzten Speichern geht verloren." },
        { "ui_character_inventory", "Inventory", "Inventar" },
        { "ui_character_map", "Map", "Karte" },
        { "ui_character_journal", "Journal", "Tagebuch" },
        { "ui_interaction_more", "More", "Mehr" },
        { "ui_interaction_take", "Take", "Nehmen" },
        { "ui_interaction_eat", "Eat", "Essen" },
        { "ui_interaction_harvest", "Harvest", "Ernten" },
        { "ui_interaction_destroy", "Destroy", "Zerstören" },
        { "ui_timelapse_sleeping", "Sleeping", "Schlafen" },
        { "ui_timelapse_fainted", "Fainted", "Ohnmächtig" },
        { "ui_hud_quest_new", "New quest", "Neue Aufgabe" },
        { "ui_hud_quest_objective", "New objective", "Neues Ziel" },
        { "ui_hud_quest_complete", "Quest complete", "Aufgabe erledigt" },
        { "entity_bedroll", "Bedroll", "Schlafsack" },
        { "entity_sleep", "Sleep", "Schlafen" },
        { "entity_water", "Water", "Wasser" },
        { "entity_drink", "Drink", "Trinken" },
        { "entity_tree", "Tree", "Baum" },
        { "entity_harvest", "Harvest", "Ernten" },
        { "q_tutorial_name", "First steps", "Erste Schritte" },
        { "q_tutorial_description", "Get your bearings before the first night.", "Finde dich zurecht, bevor die erste Nacht kommt." },
        { "q_tutorial_wait", "Survive the first hour", "Überstehe die erste Stunde" },
        { "q_shelter_name", "A place to sleep", "Ein Schlafplatz" },
        { "q_shelter_description", "The cold comes at night. Find somewhere to rest.", "Nachts kommt die Kälte. Such dir einen Ort zum Ausruhen." },
        { "q_shelter_sleep", "Sleep in a bed", "Schlafe in einem Bett" },
        { "item_map_island", "Island map", "Inselkarte" },
        { "item_jacket_wool", "Wool jacket", "Wolljacke" },
        { "item_knife_hunting", "Hunting knife", "Jagdmesser" },
        { "item_food_beans", "Canned beans", "Dosenbohnen" },
        { "item_matches", "Matches", "Streichhölzer" },
    };

    // The string tables of the gameplay parts (id, English, German): each part adds its own in its Create<Area>Part.
    private static readonly List<(string name, string[,] strings)> stringTables = new List<(string, string[,])>();

    /// <summary>
    /// This only stores the pair; nothing reaches a schema until AddStrings runs. A table added
    /// after that call waits for the next one.
    /// </summary>
    public static void AddStringTable(string name, string[,] strings) => stringTables.Add((name, strings));

    public static void AddStrings(LocalizationSchema schema)
    {
        AddTable(schema, "gameplay", Strings);
        foreach (var (name, strings) in stringTables)
        {
            AddTable(schema, name, strings);
        }
        // Clearing the queue means each queued table is written once. A second AddStrings call
        // writes "gameplay" again, but only the tables queued since the first call.
        stringTables.Clear();
    }

    private static void AddTable(LocalizationSchema schema, string name, string[,] strings)
    {
        var definition = new LocalizationTableDefinition(name);
        // GetLength(0) is the number of rows, so an empty array gives a definition and locale
        // tables with no entries.
        for (int i = 0; i < strings.GetLength(0); i++)
        {
            definition.StringIdentifiers.Add(strings[i, 0]);
        }
        schema.LocalizationStringsIdentifiers.Add(definition);
        foreach (LocalizationLocale locale in schema.LocalizationLocales)
        {
            // Any locale other than German falls back to English: "de" or "de-AT" reads column 2,
            // while "fr" or "en-US" reads column 1. StartsWith with a single string argument
            // compares using the current culture.
            int column = locale.LocaleIdentifier.StartsWith("de") ? 2 : 1;
            // Each locale gets its own table object under the same name as the definition, so the
            // ids line up across every locale and the definition.
            var table = new LocalizationTable(name);
            for (int i = 0; i < strings.GetLength(0); i++)
            {
                table.StringIdentifiers.Add(new LocalizationTableValue(strings[i, 0], strings[i, column]));
            }
            locale.LocaleTables.Add(table);
        }
    }
}
