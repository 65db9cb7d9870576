/*
 * Builds the game's data assets: first the difficulty bundle, then the bundle of eight session
 * stats, then the survivor, items, quests, world and the area parts, in a fixed order. The string
 * constants are shared ids, so the values written here and the ids the scenes look up must stay
 * the same. Every difficulty prop is listed once in a table and gives one entry to each profile,
 * so all profiles hold the same ids in the same order.
 */
using System.Collections.Generic;
using MelleLio.Engine;
using MelleLio.Game.Difficulty;

// The game's data assets (ScriptableObjects) with the fewest entries that let each job run; made anew at each boot.
public static partial class GameData
{
    // The difficulty properties the gameplay scene's components read, by id.
    public const string PropStartingEquipment = "general_starting_equipment";
    public const string PropStartingWeather = "general_starting_weather";
    public const string PropWellbeing = "general_wellbeing";
    public const string PropPermadeath = "general_permadeath";
    public const string PropHealthLoss = "general_health_loss";
    public const string PropHungerLoss = "general_hungerdepletion";
    public const string PropThirstLoss = "general_thirstdepletion";
    public const string PropWarmthLoss = "general_warmthloss";
    public const string PropAfflictions = "general_afflictions";
    public const string PropShelterDecay = "general_shelter_decay";
    public const string PropClimateChance = "weather_climate_chance";
    public const string PropConditionChance = "weather_condition_chance";
    public const string PropWeatherDuration = "weather_duration";

    // The session stats the pause menu shows, and those the survivor's health tracks.
    public const string StatDistance = "exploration_distance";
    public const string StatAfflictionsCured = "health_afflictions_cured";
    public const string StatAnimalsKilled = "hunting_animals_killed";
    public const string StatItemsCrafted = "items_crafted";
    public const string StatHoursOutside = "health_hours_outside";
    public const string StatHoursInside = "health_hours_inside";
    public const string StatHoursSlept = "health_hours_slept";
    public const string StatDaysSurvived = "health_days_survived";

    /// <summary>
    /// Set only by Create; each call replaces both bundles.
    /// </summary>
    public static DifficultyBundle Difficulties { get; private set; }
    public static SessionTrackerPropBundle SessionStats { get; private set; }

    public static void Create()
    {
        CreateDifficulties();
        // Each stat is visible and its display string id is "stat_" plus the stat id.
        SessionStats = Kit.Data<SessionTrackerPropBundle>("Playthrough Stats Bundle", "trackedStatsList", new List<SessionTrackerProp>
        {
            SessionStat(StatDistance), SessionStat(StatAfflictionsCured), SessionStat(StatAnimalsKilled), SessionStat(StatItemsCrafted),
            SessionStat(StatHoursOutside), SessionStat(StatHoursInside), SessionStat(StatHoursSlept), SessionStat(StatDaysSurvived),
        });
        CreateSurvivor();
        CreateItems();
        CreateQuests();
        CreateWorld();
        CreateWorldPart();
        CreateHealthPart();
        CreateInventoryPart();
        CreateCraftingPart();
        CreateInteractablesPart();
        CreateWildlifePart();
        CreateWeaponsPart();
        CreatePlacedPart();
    }

    // The data each area of the game adds, one partial method a part, each in its own file.
    static partial void CreateWorldPart();
    /// <summary>
    /// A partial method with no body is dropped together with its call, so a part with no body adds
    /// nothing.
    /// </summary>
    static partial void CreateHealthPart();
    static partial void CreateInventoryPart();
    static partial void CreateCraftingPart();
    static partial void CreateInteractablesPart();
    static partial void CreateWildlifePart();
    static partial void CreateWeaponsPart();
    static partial void CreatePlacedPart();

    // Profiles: easy, hard, and custom last (UIMainMenuNewGame's custom option; its overrides come from the menu's options).
    private static void CreateDifficulties()
    {
        // Each row gives an id, whether it is a toggle, and its easy and hard values. Toggles read
        // their value as on or off (permadeath is off on easy and on on hard), and multipliers
        // scale, so hunger drains at 0.75 on easy and 1.25 on hard.
        var props = new (string id, bool toggle, float easy, float hard)[]
        {
            (PropStartingEquipment, false, 0f, 1f), (PropStartingWeather, false, 0f, 1f),
            (PropWellbeing, true, 1f, 1f), (PropPermadeath, true, 0f, 1f), (PropHealthLoss, true, 1f, 1f),
            (PropHungerLoss, false, 0.75f, 1.25f), (PropThirstLoss, false, 0.75f, 1.25f), (PropWarmthLoss, false, 0.75f, 1.25f),
            (PropAfflictions, true, 1f, 1f), (PropShelterDecay, false, 0.5f, 1f),
            (PropClimateChance, false, 1f, 1f), (PropConditionChance, false, 1f, 1f), (PropWeatherDuration, false, 1f, 1f),
        };
        // Defaults and custom both take the hard values, so custom starts the same as hard.
        var defaults = new List<DifficultyProp>();
        var easy = new List<DifficultyProp>();
        var hard = new List<DifficultyProp>();
        var custom = new List<DifficultyProp>();
        foreach (var p in props)
        {
            // Each list gets its own Prop call for every row, which keeps every list in table
            // order.
            defaults.Add(Prop(p.id, p.toggle, p.hard));
            easy.Add(Prop(p.id, p.toggle, p.easy));
            hard.Add(Prop(p.id, p.toggle, p.hard));
            custom.Add(Prop(p.id, p.toggle, p.hard));
        }
        // Profiles are ordered easy, hard, custom.
        Difficulties = Kit.Data<DifficultyBundle>("Difficulty Properties Bundle", "difficultyProps", defaults, "difficultyProfiles", new List<DifficultyProfile>
        {
            Profile("easy", easy), Profile("hard", hard), Profile("custom", custom),
        });
    }

    private static DifficultyProfile Profile(string id, List<DifficultyProp> props)
    {
        // Locale ids follow from the profile id: "easy" gives difficulty_easy and
        // difficulty_easy_description, which match rows in BootData's Strings.
        return Kit.Data<DifficultyProfile>("Difficulty " + id, "skillId", id, "nameLocaleId", "difficulty_" + id,
            "descriptionLocaleId", "difficulty_" + id + "_description", "difficultyProps", props);
    }

    private static DifficultyProp Prop(string id, bool toggle, float value)
    {
        // Both value fields are always set: the multiplier takes the value as it is, and the
        // toggle is true above 0.5, so 1 gives true, 0 gives false and 0.75 gives true.
        return Kit.Set(new DifficultyProp(), "setup", true, "id", id,
            "propType", toggle ? DifficultyProp.DifficultyPropType.toggle : DifficultyProp.DifficultyPropType.multiplier,
            "valueAsMultiplier", value, "valueAsToggle", value > 0.5f);
    }

    private static SessionTrackerProp SessionStat(string id)
    {
        return Kit.Set(new SessionTrackerProp(id), "statIsVisible", true, "statString", "stat_" + id, "targetStat", "");
    }
}
