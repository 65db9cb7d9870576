using System.Collections.Generic;
using MelleLio.Engine;
using MelleLio.Engine.Environment;
using MelleLio.Game.Difficulty;
using MelleLio.Game.Mechanics;
using MelleLio.Game.Mechanics.Interactables;
using MelleLio.Game.Survivor.Equipment;
using TMPro;
using UnityEngine;

// The gameplay scene: the island with the player, built in the order its scene file holds it. The player's SaveLoadHandler,
// made last, tells the saveables of the load once everything else is enabled, in hierarchy order: the clock and the
// difficulty read the save before NewgameManager sets a new game up on top of them.
public static partial class Gameplay
{
    // The parts of the island that each area of the game adds, one partial method a part, each in its own file.
    static partial void BuildWorldPart(GameObject systems, GameObject player);
    static partial void BuildHealthPart(GameObject player);
    static partial void BuildInventoryPart(GameObject player);
    static partial void BuildCraftingPart(GameObject player);
    static partial void BuildInteractablesPart(GameObject player);
    static partial void BuildWildlifePart(GameObject player);
    static partial void BuildWeaponsPart(GameObject player);
    static partial void BuildSettingsPart(GameObject player);
    static partial void BuildPlacedPart(GameObject systems, GameObject player);

    public static void Build()
    {
        BuildEnvironment();
        GameObject systems = BuildSystems();
        Transform[] spawns = BuildIsland(out List<GameObject> caches);
        Kit.Add<SaveUpgrader>(systems, "relocationPoints", new List<Transform>(spawns));
        BuildHud();
        BuildCharacterScreen();
        BuildPauseMenu();
        GameObject player = BuildPlayer();
        BuildNewGame(spawns, caches);
        BuildWorldPart(systems, player);
        BuildHealthPart(player);
        BuildInventoryPart(player);
        BuildCraftingPart(player);
        BuildInteractablesPart(player);
        BuildWildlifePart(player);
        BuildWeaponsPart(player);
        BuildSettingsPart(player);
        BuildPlacedPart(systems, player);
        Kit.Add<SaveLoadHandler>(Kit.Obj("SaveLoad", player), "savingStringLocaleId", "ui_menu_savegame_notice");
    }

    // The clock and weather: EnvironmentCore with its modules on one object, the sky, its weather zone and the wind zone.
    private static void BuildEnvironment()
    {
        GameObject environment = Kit.Obj("Environment");
        EnviroSky sky = Kit.Add<EnviroSky>(Kit.Obj("Sky", environment));
        EnviroZone zone = Kit.Add<EnviroZone>(Kit.Obj("WeatherZone", environment));
        NM_Wind wind = Kit.Add<NM_Wind>(Kit.Obj("WindZone", environment));
        Kit.Add<EnvironmentCore>(environment, "targetEnviroSky", sky, "updateInterval", 1f, "timeStep", 1, "timeMultiplier", 1f,
            "startingHour", 6, "startingDay", 1, "startingYear", 1, "latitude", 62f, "longitude", 20f, "utcOffset", 1);
        Kit.Add<EnvironmentModuleTemperature>(environment, "globalProfile", GameData.Temperature, "volumesUpdateInterval", 1f,
            "volumesLayer", (LayerMask)LayerMask.GetMask("TemperatureVolume"), "offsetPerDay", -0.1f, "offsetMinimumLimit", -5f);
        Kit.Add<EnvironmentModuleWind>(environment, "windDefaultProfile", GameData.Wind, "windTarget", wind);
        Kit.Add<EnvironmentModuleWeather>(environment, "climateProfiles", new List<EnvironmentWeatherClimateProfile> { GameData.ClimateWinter },
            "targetEnviroZone", zone, "difficultyPropWeatherDurationMultiplier", GameData.PropWeatherDuration);
        Kit.Add<EnvironmentModuleSnow>(environment, "snowMeltingTemp", 1f, "snowMeltingSpeed", 0.001f, "globalMaterialPropertyTargets", new List<string> { "_SnowLevel" });
        Kit.Add<EnvironmentModuleAurora>(environment, "targetEnviroSky", sky);
    }

    private static GameObject BuildSystems()
    {
        GameObject systems = Kit.Obj("Systems");
        Kit.Add<DifficultySystem>(systems, "profilesBundle", GameData.Difficulties);
        Kit.Add<SessionManager>(systems, "trackingStatsBundle", GameData.SessionStats);
        return systems;
    }

    // Ground under the player, the spawn points, a shelter with a bedroll to sleep (and save) in, the random supply caches,
    // and the entities the survivor's interaction moves onto water and trees it looks at.
    private static Transform[] BuildIsland(out List<GameObject> caches)
    {
        GameObject island = Kit.Obj("Island");
        Kit.Add<BoxCollider>(Kit.Obj("Ground", island), "size", new Vector3(400f, 1f, 400f), "center", new Vector3(0f, -0.5f, 0f));
        GameObject spawns = Kit.Obj("SpawnPoints", island);
        Transform beach = Place(Kit.Obj("Beach", spawns), new Vector3(12f, 0f, -20f), 0f);
        Transform cliff = Place(Kit.Obj("Cliff", spawns), new Vector3(-15f, 0f, 6f), 90f);

        GameObject shelter = Kit.Obj("Shelter", island);
        Place(shelter, new Vector3(0f, 0f, 8f), 0f);
        GameObject bedroll = Kit.Obj("Bedroll", shelter);
        bedroll.layer = LayerMask.NameToLayer("Interactable");
        Kit.Add<BoxCollider>(bedroll, "size", new Vector3(1f, 0.4f, 2f), "center", new Vector3(0f, 0.2f, 0f));
        InteractionEntity entity = Kit.Add<InteractionEntity>(bedroll, "hoverTitleLocaleId", "entity_bedroll", "hoverDescriptionLocaleId", "entity_sleep");
        Kit.Add<SleepingSpot>(bedroll, "savingStringLocaleId", "ui_menu_savegame_notice", "energyRestorePerHour", 0.1f,
            "warmthRestorePerHour", 0.05f, "hourRealtimeDuration", 0.5f, "decayDifficultyProp", GameData.PropShelterDecay);
        Kit.Add<InteractionTrigger>(bedroll, "interactableTarget", entity);

        GameObject cachesRoot = Kit.Obj("Caches", island);
        caches = new List<GameObject> { Kit.Obj("North", cachesRoot), Kit.Obj("South", cachesRoot) };

        GameObject water = Kit.Obj("WaterEntity", island);
        waterEntity = Kit.Add<InteractionEntity>(water, "isInteractable", false, "hoverTitleLocaleId", "entity_water", "hoverDescriptionLocaleId", "entity_drink");
        Kit.Add<WaterSource>(water, "yieldItem", GameData.Beans);
        GameObject wood = Kit.Obj("WoodEntity", island);
        woodEntity = Kit.Add<InteractionEntity>(wood, "isInteractable", false, "hoverTitleLocaleId", "entity_tree", "hoverDescriptionLocaleId", "entity_harvest");
        Kit.Add<HarvestableSimple>(wood, "resultingItems", new List<EquipmentItemStack>(), "salvagingToolsRequired", false, "energyStat", GameData.Energy);
        return new[] { beach, cliff };
    }

    // New game: two spawn points with the island map, the starting kit of each difficulty, one of two supply caches,
    // the starting quests, the day and hour, the starting climate with its conditions, and the intro cutscene.
    private static void BuildNewGame(Transform[] spawns, List<GameObject> caches)
    {
        var locations = new List<NewGameLocation>();
        foreach (Transform spawn in spawns)
        {
            locations.Add(new NewGameLocation { spawnPoint = spawn, spawnMapReference = GameData.IslandMap });
        }
        var easy = new NewGameEquipmentSet { equipment = new List<NewGameEquipmentItem>
        {
            Starting(GameData.Jacket, 1, true, 1f), Starting(GameData.Knife, 1, false, 1f), Starting(GameData.Beans, 3, false, 1f), Starting(GameData.Matches, 2, false, 1f),
        } };
        var hard = new NewGameEquipmentSet { equipment = new List<NewGameEquipmentItem>
        {
            Starting(GameData.Jacket, 1, true, 0.6f), Starting(GameData.Beans, 1, false, 0.8f),
        } };
        Kit.Add<NewgameManager>(Kit.Obj("NewGame"), "trackingNewgame", "story_newgame",
            "cutscene", Kit.Set(new Cutscene(), "cutsceneDirector", GameData.IntroCutscene),
            "difficultyPropStartingEquipment", GameData.PropStartingEquipment, "difficultyPropStartingWeather", GameData.PropStartingWeather,
            "spawnPositions", locations, "startingEquipmentVariants", new List<NewGameEquipmentSet> { easy, hard },
            "startingRandomLocations", caches, "maxRandomLocations", 1,
            "startingQuest", new List<Quest> { GameData.QuestShelter },
            "startingQuestTutorial", new List<Quest> { GameData.QuestTutorial, GameData.QuestShelter },
            "startingHour", 8, "startingMinute", 30, "startingDay", 40,
            "startingClimate", GameData.ClimateWinter,
            "startingConditions", new List<EnvironmentWeatherConditionProfile> { GameData.WeatherClear, GameData.WeatherSnow });
    }

    private static NewGameEquipmentItem Starting(EquipmentItem item, int count, bool equip, float condition)
    {
        return new NewGameEquipmentItem { reference = new EquipmentItemStack(item, count), equip = equip, startingCondition = condition };
    }

    private static Transform Place(GameObject go, Vector3 position, float yaw)
    {
        go.transform.position = position;
        go.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
        return go.transform;
    }

    // A text showing a string of the localization schema, kept up to date by the game's listener.
    private static TextMeshProUGUI Label(string name, Transform parent, string stringId)
    {
        TextMeshProUGUI text = Kit.Text(name, parent);
        Kit.Add<MelleLio.UI.Localization.UIStaticLocalizationListener>(text.gameObject, "targetTextInstance", text,
            "useStaticLocalization", true, "targetStringIdentifier", stringId);
        return text;
    }
}
