using System.Collections.Generic;
using MelleLio.Debugging;
using MelleLio.Engine;
using MelleLio.Engine.Environment;
using MelleLio.Game.Mechanics;
using MelleLio.Game.Mechanics.Interactables;
using MelleLio.Game.Mechanics.Loot;
using UnityEngine;
using UnityEngine.SceneManagement;

// The world part of the island: both climates and the aurora's mood on the weather, the aurora's curve on the sky, the
// shelter's heated volume (with its porch) and wall clock, the achievements beside the session stats, the debug panel
// (the game's DebugClock, DebugTools' time buttons and god mode), and the cabin, a sub-scene streamed in beside the island.
public static partial class Gameplay
{
    static partial void BuildWorldPart(GameObject systems, GameObject player)
    {
        GameObject environment = EnvironmentCore.instance != null ? EnvironmentCore.instance.gameObject : Object.FindObjectOfType<EnvironmentCore>().gameObject;
        Kit.Set(environment.GetComponent<EnvironmentModuleWeather>(), "climateProfiles",
            new List<EnvironmentWeatherClimateProfile> { GameData.ClimateWinter, GameData.ClimateStorm }, "wellbeingOnAurora", GameData.AuroraMood);
        Kit.Set(environment.GetComponent<EnvironmentModuleAurora>(), "auroraApparitionChance", 1f, "auroraApparitionCooldown", 1, "auroraTargetEmission", 0.8f);
        // The aurora shows while the sun is under the horizon (solar time under 0.5).
        environment.GetComponentInChildren<EnviroSky>().auroraSettings.auroraIntensity =
            new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.45f, 1f), new Keyframe(0.5f, 0f), new Keyframe(1f, 0f));

        Kit.Add<AchievementsManager>(systems, "achievements", new List<AchievementsManager.Achievement>
        {
            new AchievementsManager.Achievement { achievementId = GameData.AchievementFirstDay, statId = GameData.StatDaysSurvived, targetValue = 1 },
            new AchievementsManager.Achievement { achievementId = "ach_good_sleep", statId = GameData.StatHoursSlept, targetValue = 5 },
        });

        // The shelter's heated volume: its room and, beside it, the porch, which counts as part of it.
        Transform shelter = FindRoot(player, "Island").transform.Find("Shelter");
        GameObject room = Kit.Obj("TempVolume", shelter);
        room.layer = LayerMask.NameToLayer("TemperatureVolume");
        Kit.Add<BoxCollider>(room, "size", new Vector3(4f, 3f, 4f), "center", new Vector3(0f, 1.5f, 0f), "isTrigger", true);
        Kit.Add<EnvironmentTempVolume>(room, "profile", GameData.HutVolume, "weight", 1f, "actualWeightCap", 1f, "isStatic", true,
            "weightRisingSpeed", 0.5f, "weightDecayingSpeed", 0f, "volumeModifiers", new List<EnviTempVolumeModifier>
            {
                Kit.Set(new EnviTempVolumeModifier(), "modifierKind", EnviTempVolumeModifier.ModifierType.Buildable, "weightImpact", 0.2f),
            });
        GameObject porch = Kit.Obj("Porch", shelter);
        porch.transform.localPosition = new Vector3(0f, 0f, 3f);
        porch.layer = room.layer;
        Kit.Add<BoxCollider>(porch, "size", new Vector3(4f, 3f, 2f), "center", new Vector3(0f, 1.5f, 0f), "isTrigger", true);
        porch.AddComponent<EnvironmentTempVolumeChild>();

        GameObject clock = Kit.Obj("WallClock", shelter);
        clock.transform.localPosition = new Vector3(0f, 2f, 1.9f);
        Kit.Add<SimpleClock>(clock, "hour", Kit.Obj("Hour", clock).transform, "minute", Kit.Obj("Minute", clock).transform);

        // The debug panel: the time, day and temperature, and the debug tools' buttons passing an hour or a day.
        Canvas panel = Kit.Canvas("Debug");
        Kit.Add<DebugClock>(panel.gameObject, "label", Kit.Text("Clock", panel.transform));
        DebugTools tools = Kit.Add<DebugTools>(panel.gameObject, "masterCanvas", new List<Canvas> { panel });
        Kit.Button("PassHour", panel.transform, () => tools.PassTime(1), "+1h");
        Kit.Button("PassDay", panel.transform, () => tools.PassTime(24), "+1d");
        GameObject god = Kit.Obj("GodMode", panel.transform);
        god.AddComponent<RectTransform>();
        god.AddComponent<UnityEngine.UI.Toggle>().onValueChanged.AddListener(tools.ToggleGodMode);
        god.GetComponent<UnityEngine.UI.Toggle>().onValueChanged.AddListener(tools.ToggleSuperSpeed);
        Kit.Text("Label", god.transform, "God mode");

        // The cabin, a streamed sub-scene loaded beside the island while it is up.
        EngineHost.RegisterScene(CabinScene, BuildCabin);
        Kit.Add<SubsceneStreamer>(Kit.Obj("CabinStreamer", FindRoot(player, "Island")), "sceneName", CabinScene);
    }

    public const string CabinScene = "IslandCabin";

    // The cabin's scene: its SaveSceneHandler and EnvironmentCoreSubscene on the root, a wall clock the relayed time turns, and
    // a shelf whose loot spawn point puts a can of beans on it once.
    private static void BuildCabin()
    {
        GameObject cabin = Kit.Obj("Cabin");
        cabin.transform.position = new Vector3(30f, 0f, 30f);
        cabin.AddComponent<EnvironmentCoreSubscene>();
        GameObject clock = Kit.Obj("Clock", cabin);
        Kit.Add<SimpleClock>(clock, "hour", Kit.Obj("Hour", clock).transform, "minute", Kit.Obj("Minute", clock).transform);
        Pickable shelf = Kit.Set(WorldPickable("Shelf", cabin.transform, new Vector3(0f, 0.8f, 2f), null, 0), "dontDestroyOnTake", true);
        LootSpawnPoint loot = Kit.Add<LootSpawnPoint>(shelf.gameObject, "itemPool", new List<LootVolumeEquipmentItem>
        {
            Kit.Set(new LootVolumeEquipmentItem(), "item", GameData.Beans, "spawnRarity", LootVolumeEquipmentItem.Rarity.Common),
        }, "clothingPool", new List<LootVolumeEquipmentItem>(), "spawnAlways", true, "pickableComponent", shelf);
        Kit.Add<SaveSceneHandler>(cabin, "logics", new List<InteractionLogic> { shelf }, "lootPoints", new List<LootSpawnPoint> { loot });
    }

    private static GameObject FindRoot(GameObject sibling, string name)
    {
        foreach (GameObject root in sibling.scene.GetRootGameObjects())
        {
            if (root.name == name)
            {
                return root;
            }
        }
        return null;
    }
}

// Stand-in for the scene-streaming tool the island uses: loads its sub-scene beside the island while enabled, unloads it after.
public class SubsceneStreamer : MonoBehaviour
{
    [SerializeField]
    private string sceneName;

    private void OnEnable()
    {
        SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
    }

    private void OnDisable()
    {
        if (SceneManager.GetSceneByName(sceneName).isLoaded)
        {
            SceneManager.UnloadSceneAsync(sceneName);
        }
    }
}
