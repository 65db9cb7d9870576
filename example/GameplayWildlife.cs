using System.Collections;
using System.Collections.Generic;
using EmeraldAI;
using EmeraldAI.Utility;
using MelleLio.Audio;
using MelleLio.Debugging;
using MelleLio.Game.Mechanics;
using MelleLio.Game.Mechanics.Hazards;
using MelleLio.Game.Mechanics.Interactables;
using MelleLio.Game.Mechanics.Loot;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Health;
using MelleLio.Game.Survivor.Interaction;
using MelleLio.Game.Survivor.Skills;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

// The island's wild side: the AI manager with a meadow of deer and a wolf den (the animals as prefabs with the Emerald AI agent on them,
// the player's hook for their bites, the scent that alerts them, the carcass they leave), a snare, the hunter's hut with its loot,
// the hazards, the intro's helicopter event, the island's sound, and the developers' debug panel.
public static partial class Gameplay
{
    /// <summary>
    /// The AI manager is handed this same tag, so the player object has to carry it.
    /// </summary>
    public const string PlayerTag = "Player";
    public const string AlertTag = "AI Agent Alert";
    // Sound and scent volumes are out of the way of rays (placing things on the ground, looking at things).
    private static readonly int IgnoreRaycast = LayerMask.NameToLayer("Ignore Raycast");

    static partial void BuildWildlifePart(GameObject player)
    {
        // The island is the active scene: what the game makes at run time (carcasses, dropped things) belongs to it and lives by its clock.
        Kit.Obj("SceneSetup").AddComponent<SceneSetupHandler>();
        // Must equal the playerTag given to the AI manager below.
        player.tag = PlayerTag;
        // This is the same skill that the carcass's harvesting and the debug panel's skill button
        // refer to.
        player.GetComponent<SurvivorSkills>().ReferenceSkillSet.Add(GameData.SkillHarvesting);
        Kit.Add<SurvivorInteractionDamage>(player, "takeDamage", true, "takeHealthActions", false, "onCombatStartEvents", new UnityEngine.Events.UnityEvent(),
            "onCombatEndEvents", new UnityEngine.Events.UnityEvent(), "onDamageAnimation", new List<string>(), "onDamageAudio", new List<AudioClip>());
        // The player's scent (its size follows the smell of what the survivor carries) alerts the animals it reaches.
        GameObject scent = player.transform.Find("Scent").gameObject;
        scent.tag = AlertTag;
        scent.layer = IgnoreRaycast;
        // A trigger, so the scent reports overlaps without pushing against anything. 0.5 m is its
        // starting radius.
        Kit.Add<SphereCollider>(scent, "radius", 0.5f, "isTrigger", true);

        BuildSpray(player);

        GameObject wildlife = Kit.Obj("Wildlife");
        GameObject pool = Kit.Obj("Pool", wildlife);
        // Pooled animals wait 50 m below the origin, well under the y of 0 at which the volumes
        // and the rest of the island are placed.
        pool.transform.position = new Vector3(0f, -50f, 0f);
        AIManager manager = Kit.Add<AIManager>(wildlife, "poolPosition", pool.transform, "playerTag", PlayerTag, "playerSpawnDistance", 2f, "playerSpawnDistanceInSight", 3f,
            "playerSightField", 90f, "volumeSpawnProximityRadius", 20f, "volumeDespawnProximityRadius", 20f,
            "difficultyPropDepletionRatio", GameData.PropAnimalDepletion, "difficultyPropPredatorsSpawn", GameData.PropPredators);
        // The hut is kept for the sound setup, which gives it its interior trigger.
        GameObject hut = BuildLoot();
        BuildDebugTools();
        // The manager serves only as the MonoBehaviour that runs the coroutine and as the parent
        // the hazards go under.
        BuildHazards(manager);
        // The intro's scripted event: the crashed helicopter lies on the shore in every new game (its chance is 1), and stays after a load.
        GameObject wreck = Kit.Obj("HelicopterWreck", wildlife, false);
        wreck.transform.position = new Vector3(40f, 0f, -30f);
        // The wreck was made inactive, so it shows only once the event switches it on.
        Kit.Add<ScriptedEventHelicopterChance>(Kit.Obj("HelicopterEvent", wildlife), "chanceToActivate", 1f, "objectsToActivate", new List<GameObject> { wreck });
        // One carcass prefab, shared by the snare and by both animals' spawners.
        GameObject carcass = CarcassPrefab();
        BuildSnare(wildlife, carcass);
        BuildAudio(player, hut);
        // Up to 3 deer at a time with a spawn cooldown of 5. The wolf below is limited to 1 with
        // 30, in a den centred where the danger theme's box is.
        Volume(wildlife, "Meadow", new Vector3(0f, 0f, 45f), Descriptor(Animal("Deer", false, carcass), false, 3, 0f, 1f, 5));
        Volume(wildlife, "Den", new Vector3(-45f, 0f, 45f), Descriptor(Animal("Wolf", true, carcass), true, 1, 0f, 1f, 30));
        BuildFishing(player);
        BuildSnow(player);
        BuildHerbs();
    }

    // The hazards: each module's chance rises from its default to its fulfilled value as the clock, the weather and the survivor's
    // stats meet its condition (well fed for half the logged day, a long walk, a kill, half an hour of snow, a few days passed).
    // The system is put in a frame after the clock has started ticking (its modules set up in Start, and the clock's first minute,
    // ticked in the clock's own Start, would reach them before that).
    private static void BuildHazards(MonoBehaviour host)
    {
        GameObject prefab = EngineHost.Prefab("Hazards", go => Kit.Add<HazardsSystem>(go, "difficultyPropHazardsSystemToggle", GameData.PropHazards,
            "hazardMeatStealing", Hazard(new HazardMeatStealing(), 1, "targetStat", GameData.Hunger, "targetStatTreshold", 0.5f),
            "hazardBlizzard", Hazard(new HazardBlizzard(), 1, "blizzardHazardTargetStat", new List<Stat> { GameData.Warmth }, "blizzardHazardTargetStatTreshold", 0.75f),
            "hazardSlipping", Hazard(new HazardSlipping(), 1, "distanceTravelledTreshold", 40),
            "hazardUnluckyHunter", Hazard(new HazardUnluckyHunter(), 1, "huntedAnimalsTrackingStatId", GameData.StatAnimalsKilled, "huntedAnimalsTreshold", 1),
            "hazardBrokenWindow", Hazard(new HazardBrokenWindow(), 1, "blizzardMinutesTreshold", 120f, "targetCondition", GameData.WeatherSnow),
            "hazardAvalanche", Hazard(new HazardAvalanche(), 1, "blizzardMinutesTreshold", 30f, "targetCondition", GameData.WeatherSnow),
            "hazardRadioAirdrop", Hazard(new HazardRadioAirdrop(), 2, "chanceToTrigger", 1f),
            "hazardRadioCorpse", Hazard(new HazardRadioCorpse(), 2, "chanceToTrigger", 0f)));
        host.StartCoroutine(PutInNextFrame(prefab, host.transform));
    }

    private static IEnumerator PutInNextFrame(GameObject prefab, Transform parent)
    {
        yield return null;
        // Put under the host and renamed, so it keeps the prefab's name rather than "(Clone)".
        Object.Instantiate(prefab, parent).name = prefab.name;
    }

    /// <summary>
    /// The shared values go in first and the hazard's own fields after, so a field named in both
    /// takes the hazard's value. Every hazard starts from a 0.05 chance and reaches 0.4 when
    /// fulfilled.
    /// </summary>
    private static T Hazard<T>(T hazard, int days, params object[] fieldsAndValues) where T : HazardBase
    {
        Kit.Set(hazard, "daysToLog", days, "daysToLogFulfilledTreshold", 0.5f, "chanceDefault", 0.05f, "chanceFulfilled", 0.4f);
        return Kit.Set(hazard, fieldsAndValues);
    }

    // The developers' debug panel: each button makes one of DebugTools' calls on the running game.
    private static void BuildDebugTools()
    {
        Canvas canvas = Kit.Canvas("DebugTools");
        DebugTools tools = Kit.Add<DebugTools>(canvas.gameObject, "masterCanvas", new List<Canvas>(), "maps", new List<EquipmentItem> { GameData.IslandMap },
            "blueprints", new List<EquipmentItem> { GameData.BlueprintBandage, GameData.BlueprintTorch, GameData.BlueprintSnare });
        Transform panel = Kit.Obj("Panel", canvas.transform).transform;
        Kit.Button("AddKnife", panel, () => tools.AddItem(GameData.Knife.Id), "+ knife");
        Kit.Button("AddSpray", panel, () => tools.AddItem(GameData.BearSpray.Id), "+ bear spray");
        Kit.Button("AddMeat", panel, () => tools.AddItem(GameData.WildMeat.Id, 2), "+ 2 meat");
        Kit.Button("PassTime", panel, () => tools.PassTime(3), "+3 h");
        Kit.Button("SkillHarvesting", panel, () => tools.SkillAddVal(GameData.SkillHarvesting.SkillId, 3), "+3 harvesting");
        Kit.Button("FrostbiteRisk", panel, () => tools.AfflictionAddRisk(GameData.FrostbiteRisk.Id, 0.5f), "+ frostbite risk");
        Kit.Button("HalfHealth", panel, () => tools.StatSetVal(GameData.Health.Id, 0.5f), "health 50%");
        Kit.Button("GodOn", panel, () => tools.ToggleGodMode(true), "god mode");
        Kit.Button("GodOff", panel, () => tools.ToggleGodMode(false), "mortal");
        Kit.Button("TimeOff", panel, () => tools.ToggleTime(false), "stop time");
        Kit.Button("TimeOn", panel, () => tools.ToggleTime(true), "run time");
        Kit.Button("WeatherOff", panel, () => tools.ToggleWeather(false), "stop weather");
        Kit.Button("Maps", panel, () => tools.MappingUnlockMaps(true), "all maps");
        Kit.Button("Blueprints", panel, () => tools.BlueprintsUnlockAll(true), "all blueprints");
        Kit.Button("Reveal", panel, () => tools.MappingReveal(true), "reveal map");
        Kit.Button("Unreveal", panel, () => tools.MappingReveal(false), "hide map");
        Kit.Button("Teleport", panel, () => tools.MappingTeleport(GameData.LocationLighthouse), "to lighthouse");
        // Each button clicks as it is pressed.
        AudioSource clicks = canvas.gameObject.AddComponent<AudioSource>();
        // 4410 samples at 44100 Hz make a 0.1 s mono clip, used for both click and hover.
        AudioClip click = AudioClip.Create("ui_click", 4410, 1, 44100, false);
        // Runs after all buttons exist. A button added after this loop gets no sound.
        foreach (Button button in panel.GetComponentsInChildren<Button>())
        {
            UIButtonSound sound = Kit.Add<UIButtonSound>(button.gameObject, "clickClip", click, "hoverClip", click, "clickPlayer", clicks, "clickButton", button);
            // The sound is wired to the click here, alongside the button reference the sound
            // component itself holds.
            button.onClick.AddListener(sound.OnClickSound);
        }
    }

    // A hunter's hut: a shelf spot that puts one item of its pool out on a new game (at the difficulty's chance), and a loot volume that fills the hut's three
    // spots with a hide it always holds and food picked at random. Neither spawns again after a load.
    private static GameObject BuildLoot()
    {
        GameObject hut = Kit.Obj("HunterHut");
        hut.transform.position = new Vector3(30f, 0f, -10f);
        Pickable shelf = LootSpot("Shelf", hut, new Vector3(0f, 1f, 2f));
        Kit.Add<LootSpawnPoint>(shelf.gameObject, "itemPool", new List<LootVolumeEquipmentItem> { LootEntry(GameData.WildArrow), LootEntry(GameData.WildMeat) },
            "clothingPool", new List<LootVolumeEquipmentItem>(), "spawnAlways", false, "chanceToSpawnDifficultyProp", GameData.PropLootChance, "pickableComponent", shelf);
        var children = new List<LootVolumeChild>();
        // Three spots 1.5 m apart, at x = -1.5, 0 and 1.5 and z = -2 from the hut's origin.
        for (int i = 0; i < 3; i++)
        {
            Pickable spot = LootSpot("Pickable " + i, hut, new Vector3(i * 1.5f - 1.5f, 0f, -2f));
            var child = new LootVolumeChild(spot.gameObject, spot.GetComponent<InteractionEntity>());
            Kit.Set(child, "allowGenerics", true, "allowFood", true, "allowFirstAid", true, "allowTools", true);
            children.Add(child);
        }
        // The hide is always among the hut's loot. Two meat are the random part, at a spawn ratio
        // of 1.
        Kit.Add<LootVolume>(hut, "radius", 5f, "targetChilds", children, "persistentItems", new List<EquipmentItemStack> { new EquipmentItemStack(GameData.WildHide, 1) },
            "randomItems", new List<LootVolume.LootVolumeSpawnDescriptor> { new LootVolume.LootVolumeSpawnDescriptor { itemReference = GameData.WildMeat, itemCount = 2 } },
            "randomItemsSpawnRatio", 1f, "difficultyPropMaxSpawningMultiplier", "");
        return hut;
    }

    private static LootVolumeEquipmentItem LootEntry(EquipmentItem item)
    {
        return Kit.Set(new LootVolumeEquipmentItem(), "item", item, "spawnRarity", LootVolumeEquipmentItem.Rarity.Common);
    }

    // An empty spot an item can be put on and taken from (nothing to take until then); it stays when emptied.
    private static Pickable LootSpot(string name, GameObject parent, Vector3 position)
    {
        // Built inactive so the components' Awake and OnEnable wait until every field is set, at
        // the SetActive(true) at the end. The brook and the snare follow the same order.
        GameObject go = Kit.Obj(name, parent, false);
        go.transform.localPosition = position;
        go.layer = LayerMask.NameToLayer("Interactable");
        // The centre sits at half the box's 0.3 m height, so the box rests on the spot's origin
        // rather than straddling it. The other boxes here follow the same rule.
        Kit.Add<BoxCollider>(go, "size", new Vector3(0.4f, 0.3f, 0.4f), "center", new Vector3(0f, 0.15f, 0f));
        InteractionEntity entity = Kit.Add<InteractionEntity>(go, "hoverDescriptionLocaleId", "entity_take", "isInteractable", false);
        Kit.Add<InteractionTrigger>(go, "interactableTarget", entity);
        Pickable pickable = Kit.Add<Pickable>(go, "previewSlot", Kit.Obj("Preview", go).transform, "onTakeDialogueClips", new List<DialogueClip>(),
            "onTakeEvent", new UnityEngine.Events.UnityEvent(), "interactionUseCharacterPause", false, "ItemAvailable", false, "dontDestroyOnTake", true);
        go.SetActive(true);
        return pickable;
    }

    // What a dead animal leaves: a carcass the survivor butchers with a knife, for meat and a hide, that freezes and gets ravaged with the hours.
    private static GameObject CarcassPrefab()
    {
        return EngineHost.Prefab("Carcass", go =>
        {
            go.layer = LayerMask.NameToLayer("Interactable");
            Kit.Add<BoxCollider>(go, "size", new Vector3(1f, 0.6f, 1.4f), "center", new Vector3(0f, 0.3f, 0f));
            InteractionEntity entity = Kit.Add<InteractionEntity>(go, "hoverTitleLocaleId", "entity_carcass", "hoverDescriptionLocaleId", "entity_harvest");
            // Three graphics states. Only the first, Base, starts with its renderer enabled.
            var graphics = new GameObject[3];
            string[] names = { "Base", "Ravaged", "Harvested" };
            for (int i = 0; i < 3; i++)
            {
                graphics[i] = Kit.Obj(names[i], go);
                graphics[i].AddComponent<MeshRenderer>().enabled = i == 0;
            }
            // 2 to 4 meat and one hide per carcass, with a knife required. It freezes after 2
            // hours and has a 0.2 chance each hour of being ravaged.
            Kit.Add<HarvestableCarcass>(go, "resultingMeat", GameData.WildMeat, "resultingMeatMin", 2, "resultingMeatMax", 4,
                "resultingHide", new EquipmentItemStack(GameData.WildHide, 1), "resultingExtra", new EquipmentItemStack(null, 0),
                "harvestableAudio", go.AddComponent<AudioSource>(), "harvestingDialogueClips", new List<DialogueClip> { GameData.ButcherLine },
                "energyStat", GameData.Energy, "energyUsed", -0.05f, "salvagingToolsRequired", true,
                "salvagingToolsWhitelist", Kit.Data<EquipmentItemBundle>("Butchering Tools", "items", new List<EquipmentItem> { GameData.Knife }),
                "salvagingToolsDecayOverrides", Kit.Data<EquipmentItemDecayOverrideBundle>("Butchering Decay"), "missingItemLocaleId", "entity_carcass_no_tool",
                "baseObjectGraphics", graphics[0], "ravagedObjectGraphics", graphics[1], "harvestedObjectGraphics", graphics[2],
                "skillHarvesting", GameData.SkillHarvesting, "skillEffectorMeats", "meat", "skillEffectorExtras", "meat",
                "stateHoursToFreeze", 2, "statePerHourRavageChance", 0.2f);
            Kit.Add<InteractionTrigger>(go, "interactableTarget", entity);
        });
    }

    // Bear spray in the hand: held on an animal it scares it off.
    private static void BuildSpray(GameObject player)
    {
        // The spray's ray starts at the camera, so it goes where the survivor looks.
        Transform eyes = player.GetComponent<SurvivorCore>().CameraInstance.transform;
        foreach (EquipmentSlot slot in player.GetComponent<SurvivorEquipment>().EquipmentSlots)
        {
            // Only tool slots that have an object container get a spray. Every other slot is
            // passed over.
            if (!(Kit.Get(slot, "objectContainer") is EquipmentSlotObjectContainer container) || !slot.Id.StartsWith("slot_tool"))
            {
                continue;
            }
            // The container switches the logic on while the item is in the hand.
            GameObject go = Kit.Obj(GameData.BearSpray.Id, container.gameObject);
            container.SlotObjects.Add(Kit.Add<EquipmentSlotObjectInstance>(go, "equipmentItemDescriptor", GameData.BearSpray));
            // Rays reach 6 m and hit only the AI layer, which is the layer every animal is put on.
            Kit.Add<MelleLio.Game.Mechanics.Equipables.ItemSpray>(go, "particleSystemInstance", go.AddComponent<ParticleSystem>(), "raycastOrigin", eyes,
                "raycastMask", (LayerMask)LayerMask.GetMask("AI"), "raycastRange", 6f, "controlsSpray", "interaction_item_action_1").enabled = false;
        }
    }

    // The island's sound: the player's ears (listener, interior muffling written to the mixer, the soundtrack), a brook heard near the
    // meadow, the island's calm theme under the den's louder-priority danger theme, and the hunter's hut muffling what is outside.
    private static void BuildAudio(GameObject player, GameObject hut)
    {
        GameObject eyes = player.GetComponent<SurvivorCore>().CameraInstance.gameObject;
        // Added only when missing, so the camera doesn't end up with two listeners.
        if (eyes.GetComponent<AudioListener>() == null)
        {
            eyes.AddComponent<AudioListener>();
        }
        // Inside, the environment is 15 dB quieter and cut off at 7000 Hz.
        Kit.Add<AudioListenerInteriorMixer>(eyes, "dbVolumeId", "environment_interior_db", "cutoffId", "environment_interior_cutoff", "dbOffsetInside", -15f,
            "cutoffInside", 7000f, "mixSpeed", 100f, "mixSmooth", 0.2f, "cutoffSpeed", 100000f, "cutoffSmooth", 0.2f);
        GameObject ears = Kit.Obj("Soundtrack", player);
        Kit.Add<SoundtrackListener>(ears, "soundtrackSource", ears.AddComponent<AudioSource>(), "soundtrackQueue", new List<SoundtrackTrigger>(),
            "fadeSmoothTime", 0.3f, "fadeMaxSpeed", 10f, "targetVolume", 0.35f);

        GameObject sound = Kit.Obj("Sound");
        // The island's box, 400 by 400 m around the origin, contains the den's 30 m box. Inside
        // the den both triggers overlap, and priority 5 is set against 0.
        Theme(sound, "IslandTheme", Vector3.zero, new Vector3(400f, 40f, 400f), 0, "music_island");
        Theme(sound, "DenTheme", new Vector3(-45f, 0f, 45f), new Vector3(30f, 20f, 30f), 5, "music_danger");
        GameObject brook = Kit.Obj("Brook", sound, false);
        brook.transform.position = new Vector3(10f, 0f, 55f);
        AudioSource water = brook.AddComponent<AudioSource>();
        // 44100 × 20 samples at 44100 Hz give 20 s of mono. The themes get 120 s of stereo.
        water.clip = AudioClip.Create("ambient_brook", 44100 * 20, 1, 44100, false);
        // Audible up to 10 m. The brook stands about 14 m from the meadow's centre.
        water.maxDistance = 10f;
        Kit.Add<AudioInstance>(brook, "isNature", true, "loop", true, "loopTryInterval", 1f, "fadeDuration", 1f, "targetAudioVolume", 0.8f);
        brook.SetActive(true);
        // A creek west of the camp: its sound follows the water's course to the point nearest the listener (the points cached from the
        // river spline by the follower's editor button).
        GameObject creek = Kit.Obj("Creek", sound);
        creek.transform.localPosition = new Vector3(-30f, 0f, -40f);
        // The spline gets its points before the follower below caches from it.
        Kit.Add<RamSpline>(creek, "points", new List<Vector3> { Vector3.zero, new Vector3(0f, 0f, 60f), new Vector3(20f, 0f, 80f) });
        GameObject murmur = Kit.Obj("Murmur", creek);
        AudioSource flow = murmur.AddComponent<AudioSource>();
        flow.clip = AudioClip.Create("ambient_creek", 44100 * 20, 1, 44100, false);
        flow.maxDistance = 15f;
        Kit.Add<AudioInstance>(murmur, "isNature", true, "loop", true, "loopTryInterval", 1f, "fadeDuration", 1f, "targetAudioVolume", 0.6f);
        murmur.AddComponent<AudioSplineFollower>().CachePoints(10);
        // Only the hut object itself changes layer. Layers aren't inherited, so its loot spots
        // stay Interactable.
        hut.layer = IgnoreRaycast;
        // The box is 6 × 4 × 6 m, centred 2 m up so it stands on the hut's origin.
        Kit.Add<BoxCollider>(hut, "size", new Vector3(6f, 4f, 6f), "center", new Vector3(0f, 2f, 0f), "isTrigger", true);
        hut.AddComponent<AudioInteriorTrigger>();
    }

    private static void Theme(GameObject parent, string name, Vector3 position, Vector3 size, int priority, string clip)
    {
        GameObject go = Kit.Obj(name, parent);
        go.transform.position = position;
        go.layer = IgnoreRaycast;
        Kit.Add<BoxCollider>(go, "size", size, "isTrigger", true);
        Kit.Add<SoundtrackTrigger>(go, "priority", priority, "targetClip", AudioClip.Create(clip, 44100 * 120, 2, 44100, false), "loop", true);
    }

    // A snare in the meadow: baited with meat it catches an animal in an hour the survivor spends away from it (20 m or more).
    private static void BuildSnare(GameObject parent, GameObject carcass)
    {
        GameObject go = Kit.Obj("Snare", parent, false);
        go.transform.position = new Vector3(3f, 0f, 50f);
        go.layer = LayerMask.NameToLayer("Interactable");
        Kit.Add<BoxCollider>(go, "size", new Vector3(0.6f, 0.3f, 0.6f), "center", new Vector3(0f, 0.15f, 0f));
        InteractionEntity entity = Kit.Add<InteractionEntity>(go, "hoverTitleLocaleId", "entity_snare", "hoverDescriptionLocaleId", "entity_use");
        Kit.Add<InteractionTrigger>(go, "interactableTarget", entity);
        GameObject armed = Kit.Obj("Armed", go, false);
        var catchChance = new TrapChance { allowedBaits = new List<EquipmentItem> { GameData.WildMeat }, trappedAnimalPrefab = carcass, trappedAnimalChance = new Vector2(0f, 1f) };
        // The snare at (3, 0, 50) lies about 5.8 m from the meadow's centre, inside its 10 m
        // volume, where the spawn chance is 1 rather than the 0.5 outside volumes.
        Kit.Add<Trap>(go, "trapChanceOfSpawning", 1f, "trapChanceOfSpawningOutsideVolumes", 0.5f, "trapConditionLoss", 0.2f,
            "trapCarcassSpawnPoint", Kit.Obj("Catch", go).transform, "trapDefaultState", Kit.Obj("Open", go), "trapArmedState", armed,
            "trapStealingChance", 0f, "trapCarcasses", new List<TrapChance> { catchChance }, "lureAlowed", new List<EquipmentItem> { GameData.WildMeat },
            "slotLureLocaleId", "slot_lure", "usedLocaleId", "entity_trap_used");
        // Activated once fully built, as the loot spots are.
        go.SetActive(true);
    }

    /// <summary>
    /// A 10 m volume that spawns on the player's entry and places its agents on the Walkable
    /// navmesh area only.
    /// </summary>
    private static AIVolume Volume(GameObject parent, string name, Vector3 position, AIAgentDescriptor agent)
    {
        GameObject go = Kit.Obj(name, parent);
        go.transform.position = position;
        go.AddComponent<NavMeshSurface>();
        return Kit.Add<AIVolume>(go, "volumeRadius", 10f, "volumeAiAgents", new List<AIAgentDescriptor> { agent },
            "navmeshSpawnLayers", new Dictionary<string, bool> { { "Walkable", true }, { "Not Walkable", false } },
            "spawnInterval", 1, "spawnOnPlayerEnter", true, "spawnOnEnterNumber", 3);
    }

    private static AIAgentDescriptor Descriptor(GameObject prefab, bool predator, int instances, float chanceFrom, float chanceTo, int cooldown)
    {
        return Kit.Set(new AIAgentDescriptor(), "prefabInstance", prefab, "isPredator", predator, "prefabChanceRange", new Vector2(chanceFrom, chanceTo),
            "prefabRuntimeMaxInstances", instances, "prefabRuntimeSpawnCooldown", cooldown);
    }

    // An animal: the Emerald AI agent (system, events, behaviours, detection) steered by the game's AIAgent, its hitbox and its carcass spawner.
    // A deer grazes in a herd and flees; a wolf hunts the player and bites.
    private static GameObject Animal(string name, bool predator, GameObject carcass)
    {
        return EngineHost.Prefab(name, go =>
        {
            // The AI layer is what the spray's ray and each agent's aiLayermask look for.
            go.layer = LayerMask.NameToLayer("AI");
            Kit.Add<BoxCollider>(go, "size", new Vector3(0.6f, 1.2f, 1.4f), "center", new Vector3(0f, 0.6f, 0f));
            go.AddComponent<Rigidbody>();
            go.AddComponent<NavMeshAgent>();
            go.AddComponent<AudioSource>();
            Kit.Obj("Body", go).AddComponent<Animator>();
            go.AddComponent<EmeraldAISystem>();
            go.AddComponent<EmeraldAIEventsManager>();
            go.AddComponent<EmeraldAIBehaviors>();
            go.AddComponent<EmeraldAIDetection>();
            go.AddComponent<EmeraldAIInitializer>();
            // A hit lands with its full damage, causes no bleeding and isn't fatal by itself.
            Kit.Add<AIAgentHitbox>(go, "damageMultiplier", 1f, "bleedingChanceMultiplier", 0f, "isFatal", false);
            // Ids come from the lower-cased name. "Deer" gives aiIdentifier and herdingGroup
            // "deer" and aiName "animal_deer".
            Kit.Add<AIAgent>(go, "aiIdentifier", name.ToLowerInvariant(), "aiName", "animal_" + name.ToLowerInvariant(), "aiLayermask", (LayerMask)LayerMask.GetMask("AI"),
                "sessionTrackingHitDistance", "", "sessionTrackingHitDistance250", "", "sessionTrackingHitDistance500", "",
                "sessionTrackingOnAIDeath", GameData.StatAnimalsKilled, "sessionTrackingOnAIDeathSpecific", "",
                "sessionTrackingOnAIDeathMelee", "", "sessionTrackingOnAiDeathSpear", "", "sessionTrackingOnAiDeathThrowable", "", "sessionTrackingOnAiDeathBow", "",
                "aiBehaviourType", predator ? EmeraldAISystem.CurrentBehavior.Aggressive : EmeraldAISystem.CurrentBehavior.Passive,
                "aiConfidenceType", predator ? EmeraldAISystem.ConfidenceType.Brave : EmeraldAISystem.ConfidenceType.Coward,
                "aiAlertType", predator ? AIAgent.AlertBehaviour.Aggressive : AIAgent.AlertBehaviour.Flee,
                "difficultyPropBehaviourOverride", GameData.PropAIBehaviour, "difficultyPropTemperamentOverride", GameData.PropAITemperament,
                "healthPoints", predator ? 80 : 50, "fieldOfViewRange", predator ? 15f : 8f, "alertTimeout", new Vector2(10f, 20f),
                "herdingAllowed", !predator, "herdingGroup", name.ToLowerInvariant(), "herdingFormationMinimumAI", 1, "herdingFormationRadius", 25f,
                "herdingFollowType", AIAgent.HerdBehaviour.FollowAlpha, "herdingAlphaType", AIAgent.HerdAlphaType.Random, "herdingFollowRadius", 25f,
                "herdingAlertAll", true, "herdingScareAll", true,
                "onAttackDamage", new Vector2(2f, 4f), "onAttackRunDamage", new Vector2(4f, 6f), "bleedingDecals", new List<GameObject>(),
                "onAgentSpawned", new UnityEngine.Events.UnityEvent(), "onAgentDespawned", new UnityEngine.Events.UnityEvent(), "onAgentDeath", new UnityEngine.Events.UnityEvent());
            Kit.Add<HarvestableCarcassSpawner>(go, "carcassLogicTemplate", carcass);
        });
    }
}
