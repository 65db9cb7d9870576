using System.Collections.Generic;
using Doozy.Engine.UI;
using MelleLio.Engine.Environment;
using MelleLio.Game.Mechanics;
using MelleLio.Game.Mechanics.Doors;
using MelleLio.Game.Mechanics.Interactables;
using MelleLio.Game.Survivor.Animation;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Interaction;
using MelleLio.Game.Survivor.Skills;
using MelleLio.UI.HUD;
using UnityEngine;
using UnityEngine.Events;

// The world's interactables around the shelter: a cot, a campfire with a pot rest under a lean-to (with a drying rack and a hide
// laid out to cure on a new game), a locked shed door, a ladder, a fallen tree to squeeze past, a wind chime, a river to drink from, a berry
// bush, an old photo, a stone thrown on a new game, a wood crate, a workbench, a carving bench, a salting board and an ice box. Also what they
// need of the player and the HUD: the animator's clips and climbing properties, the fire and cooking skills, a pine torch in the
// hand slots, and the HUD's notification queue where no other part made one.
public static partial class Gameplay
{
    static partial void BuildInteractablesPart(GameObject player)
    {
        PrepareForInteractables(player);
        GameObject camp = Kit.Obj("Camp", waterEntity.transform.parent);

        // A cot that wears with use (and a little while unused): the game saves when the survivor wakes.
        GameObject cot = Interactable("Cot", camp, new Vector3(4f, 0f, 8f), new Vector3(0.8f, 0.5f, 2f), "entity_bed", "entity_sleep");
        Kit.Add<SleepingSpot>(cot, "savingStringLocaleId", "ui_menu_savegame_notice", "energyRestorePerHour", 0.1f, "warmthRestorePerHour", 0.1f,
            "hourRealtimeDuration", 0.5f, "hasDecay", true, "decayPassive", 0.01f, "decayActive", 0.05f,
            "decayDifficultyProp", GameData.PropShelterDecay, "wellbeingSleeping", GameData.GoodSleep);
        Trigger(cot);

        BuildCampfire(camp);
        // Birch bark for tinder lies by the lean-to; the shed's key on the path to the shed.
        WorldPickable("BirchBark", camp.transform, new Vector3(4f, 0f, 14f), GameData.Tinder, 3);
        WorldPickable("ShedKey", camp.transform, new Vector3(-5f, 0f, 11f), GameData.ShedKey, 1);
        // What the camp's other jobs take, left about the camp: sticks, a whetstone, a tin pot, a pine torch, rabbit meat and teaberry
        // leaves (which the pot over the fire makes tea of).
        WorldPickable("Sticks", camp.transform, new Vector3(0f, 0f, 14f), GameData.Sticks, 3);
        WorldPickable("Whetstone", camp.transform, new Vector3(-4f, 0f, 5f), GameData.Whetstone, 1);
        WorldPickable("Pot", camp.transform, new Vector3(4f, 0f, 11f), GameData.Pot, 1);
        WorldPickable("Torch", camp.transform, new Vector3(0f, 0f, 11f), GameData.Torch, 1);
        WorldPickable("RabbitMeat", camp.transform, new Vector3(12f, 0f, 5f), GameData.MeatRaw, 2);
        WorldPickable("TeaberryLeaves", camp.transform, new Vector3(16f, 0f, 14f), GameData.TeaHerb, 1);

        // The shed door: locked until the survivor carries its key (the survivor says so); then it opens and closes. The door's own box is
        // what the eye finds; the panel turning on its hinge is what stands in the way.
        GameObject door = Interactable("ShedDoor", camp, new Vector3(-8f, 0f, 14f), new Vector3(1f, 2f, 0.2f), "entity_shed_door", "entity_open");
        door.GetComponent<BoxCollider>().isTrigger = true;
        GameObject panel = Kit.Obj("Panel", door);
        panel.transform.localPosition = new Vector3(-0.5f, 0f, 0f);
        Kit.Add<BoxCollider>(panel, "size", new Vector3(1f, 2f, 0.2f), "center", new Vector3(0.5f, 1f, 0f));
        Kit.Add<SimpleDoor>(door, "targetMesh", panel, "defaultLocked", true, "requiredKeyItem", GameData.ShedKey, "lockedDialogues", new List<DialogueClip> { GameData.LockedLine },
            "onOpenEvent", new UnityEvent(), "onCloseEvent", new UnityEvent(), "lockedQuestTrigger", "door_locked", "unlockedQuestTrigger", "door_unlocked",
            "openEulerAngles", new Vector3(0f, 100f, 0f), "closedEulerAngles", Vector3.zero, "interactionUseCharacterPause", false);
        Trigger(door);

        // A ladder up onto a rock ledge: climbed with the forward axis, left at the top onto the exit point.
        GameObject ladder = Interactable("Ladder", camp, new Vector3(-12f, 0f, 20f), new Vector3(1f, 3f, 0.3f), "entity_ladder", "entity_climb");
        Transform bottom = Point("Bottom", ladder, new Vector3(0f, 0f, -0.4f));
        Transform top = Point("Top", ladder, new Vector3(0f, 3f, -0.4f));
        Transform exit = Point("Exit", ladder, new Vector3(0f, 3f, 0.8f));
        GameObject ledge = Kit.Obj("Ledge", camp);
        Place(ledge, new Vector3(-12f, 0f, 21.65f), 0f);
        Kit.Add<BoxCollider>(ledge, "size", new Vector3(1.5f, 3f, 3f), "center", new Vector3(0f, 1.5f, 0f));
        Kit.Add<ClimbableCore>(ladder, "bottomPoint", bottom, "topPoint", top, "exitPoint", exit, "climbingSpeed", 1.5f, "dampEndThreshold", 0.05f,
            "climbingItems", new List<EquipmentItem>(), "interactionUseCursor", false).enabled = false;
        Trigger(ladder);

        // A fallen tree the survivor squeezes past from one side to the other.
        GameObject gap = Interactable("FallenTree", camp, new Vector3(-8f, 0f, 20f), new Vector3(2f, 1f, 0.6f), "entity_gap", "entity_pass");
        Kit.Add<Passable>(gap, "enterPoint", Point("Near", gap, new Vector3(0f, 0f, -1f)), "exitPoint", Point("Far", gap, new Vector3(0f, 0f, 1f)),
            "passingSpeed", 1.5f, "interactionUseCursor", false);
        Trigger(gap);

        // A wind chime: a little wellbeing, then a cooldown.
        GameObject toy = Interactable("WindChime", camp, new Vector3(12f, 0f, 20f), new Vector3(0.5f, 1.5f, 0.5f), "entity_toy", "entity_play");
        toy.AddComponent<Animator>();
        Kit.Add<Toy>(toy, "onInteractAnimation", "chime", "onInteractWellbeingEffect", GameData.ToyJoy, "cooldownMinutes", 30);
        Trigger(toy);

        // A river: its surface (layer Water) brings the survivor's water entity under the eye, to drink from or fill a bottle at.
        GameObject river = Kit.Obj("River", camp);
        river.layer = LayerMask.NameToLayer("Water");
        Place(river, new Vector3(16f, 0f, 8f), 0f);
        Kit.Add<BoxCollider>(river, "size", new Vector3(3f, 0.2f, 3f));
        waterEntity.gameObject.layer = LayerMask.NameToLayer("Interactable");
        Kit.Add<SphereCollider>(waterEntity.gameObject, "radius", 0.15f);
        Kit.Set(waterEntity.GetComponent<WaterSource>(), "yieldItem", GameData.Water, "harvestableAudio", waterEntity.gameObject.AddComponent<AudioSource>(),
            "slotContainerLocaleId", "slot_container");
        Kit.Add<InteractionTrigger>(waterEntity.gameObject, "interactableTarget", waterEntity);

        // A berry bush: it needs a cutting tool in hand, gives berries and costs a little energy.
        GameObject bush = Interactable("BerryBush", camp, new Vector3(20f, 0f, 14f), new Vector3(1.2f, 1f, 1.2f), "entity_bush", "entity_harvest");
        Kit.Add<HarvestableSimple>(bush, "resultingItems", new List<EquipmentItemStack> { new EquipmentItemStack(GameData.Berries, 3) },
            "energyStat", GameData.Energy, "energyUsed", -0.02f, "harvestableAudio", bush.AddComponent<AudioSource>(),
            "baseObjectGraphics", Kit.Obj("Leaves", bush), "onHarvestQuestTrigger", "harvest", "onHarvestedEvent", new UnityEvent(),
            "salvagingToolsRequired", true, "salvagingToolsWhitelist", Kit.Data<EquipmentItemBundle>("Cutting Tools", "items", new List<EquipmentItem> { GameData.Knife }),
            "missingItemLocaleId", "ui_hud_notification_missing_tool");
        Trigger(bush);

        // An old photo to keep.
        GameObject photo = Interactable("OldPhoto", camp, new Vector3(-4f, 0f, 20f), new Vector3(0.4f, 0.2f, 0.4f), "entity_photo", "entity_take");
        GameObject preview = Kit.Obj("Preview", photo);
        Kit.Obj("Frame", preview);
        Kit.Add<Collectible>(photo, "itemReference", GameData.Keepsake, "previewContainer", preview.transform);
        Trigger(photo);

        // A wood crate for logs and sticks: two slots of five; a carried log goes straight in.
        GameObject crate = Interactable("WoodCrate", camp, new Vector3(8f, 0f, 2f), new Vector3(1f, 0.6f, 0.6f), "entity_crate", "entity_open_storage");
        Kit.Add<Storage>(crate, "allowedItems", new List<EquipmentItem> { GameData.WoodLog, GameData.Sticks }, "inputSlots", 2,
            "singleItemSlotLocation", crate.transform, "slotFormatLocaleId", "slot_storage", "displaySlots", new List<Transform>());
        Trigger(crate);

        // A workbench where tools are mended with their materials.
        GameObject bench = Interactable("Workbench", camp, new Vector3(-4f, 0f, 2f), new Vector3(1.5f, 0.9f, 0.7f), "entity_workbench", "entity_repair");
        Kit.Add<RepairStation>(bench, "slotToolLocaleId", "slot_tool", "slotMaterialLocaleId", "slot_material", "repairAnimationId", "a_repair",
            "displayContainer", Kit.Obj("Display", bench).transform, "interactionCameraTarget", bench.transform);
        Trigger(bench);

        // A carving bench: with a tool in hand, recipes are made there.
        GameObject carving = Interactable("CarvingBench", camp, new Vector3(-8f, 0f, 2f), new Vector3(1.5f, 0.9f, 0.7f), "entity_craftbench", "entity_craft");
        Kit.Add<Craftbench>(carving, "craftToolsDecayOverride", Kit.Data<EquipmentItemDecayOverrideBundle>("Bench Tool Wear"),
            "statModifiersCrafting", Kit.Data<MelleLio.Game.Survivor.Health.StatModifierBundle>("Bench Effort", "bundleId", "bench_effort"),
            "sessionTrackingOnCraft", GameData.StatItemsCrafted, "sessionTrackingOnCraftCraftbench", "", "skillCrafting", GameData.SkillCarpentry);
        Trigger(carving);

        // A salting board: meat left on it for five seconds of work comes off salted.
        GameObject salting = Interactable("SaltingBoard", camp, new Vector3(16f, 0f, 2f), new Vector3(1f, 0.8f, 0.6f), "entity_salting", "entity_salt");
        Kit.Add<SaltingSpot>(salting, "secondsToSalt", 5f, "slotMeatLocaleId", "slot_meat", "displayContainer", Kit.Obj("Board", salting).transform);
        Trigger(salting);

        // An ice box for meat: what lies in it takes the box's temperature and spoils at a quarter of the rate.
        GameObject ice = Interactable("IceBox", camp, new Vector3(12f, 0f, 2f), new Vector3(1f, 0.6f, 0.6f), "entity_icebox", "entity_open_storage");
        Kit.Add<IceBox>(ice, "allowedItems", Kit.Data<EquipmentItemBundle>("Ice Box Items", "items", new List<EquipmentItem> { GameData.MeatRaw }),
            "decayMultiplier", 0.25f, "maxMeatSubs", 10);
        Trigger(ice);
    }

    // A campfire under a lean-to: the lean-to's temperature volume (layer TemperatureVolume) holds the fire, which heats it while lit.
    private static void BuildCampfire(GameObject camp)
    {
        GameObject leanTo = Kit.Obj("LeanTo", camp);
        Place(leanTo, new Vector3(8f, 0f, 14f), 0f);
        GameObject volume = Kit.Obj("Volume", leanTo);
        volume.layer = LayerMask.NameToLayer("TemperatureVolume");
        Kit.Add<BoxCollider>(volume, "size", new Vector3(6f, 3f, 6f), "center", new Vector3(0f, 1.5f, 0f), "isTrigger", true);
        Kit.Add<EnvironmentTempVolume>(volume, "profile", GameData.ShelterVolume, "weight", 1f, "isStatic", true, "weightRisingSpeed", 0.1f,
            "weightDecayingSpeed", 0.1f, "volumeModifiers", new List<EnviTempVolumeModifier>());

        GameObject fire = Interactable("Campfire", leanTo, new Vector3(8f, 0f, 14f), new Vector3(1f, 0.5f, 1f), "entity_campfire", "entity_use");
        GameObject heat = Kit.Obj("Heat", fire);
        heat.layer = LayerMask.NameToLayer("TemperatureVolume");
        Kit.Add<SphereCollider>(heat, "radius", 2f, "isTrigger", true);
        EnvironmentTempVolume heatVolume = Kit.Add<EnvironmentTempVolume>(heat, "profile", GameData.ShelterVolume, "isStatic", false,
            "volumeModifiers", new List<EnviTempVolumeModifier>());
        GameObject flames = Kit.Obj("Flames", fire);
        GameObject burn = Kit.Obj("Burn", fire);
        Kit.Add<SphereCollider>(burn, "radius", 0.4f, "isTrigger", true);
        GameObject warm = Kit.Obj("Warmth", fire);
        Kit.Add<SphereCollider>(warm, "radius", 2f, "isTrigger", true);
        GameObject sound = Kit.Obj("Crackle", fire);
        sound.AddComponent<AudioSource>();
        Kit.Add<Fire>(fire, "burningTime", 30f, "fireIdleVisuals", Kit.Obj("Pile", fire), "fireBurningVisuals", flames,
            "startingDialogueClips", new List<DialogueClip>(), "successDialogueClips", new List<DialogueClip>(), "failureDialogueClips", new List<DialogueClip>(),
            "lightParticleInstance", new List<ParticleSystem>(), "tempVolumeInstance", heatVolume, "lightInstance", flames.AddComponent<Light>(),
            "fireAudioInstance", Kit.Add<MelleLio.Audio.AudioInstance>(sound), "fireDamageVolume", Kit.Add<SurvivorDamageVolume>(burn, "damagePerSecond", 0.01f),
            "statRestoreVolume", new List<SurvivorStatsRestoreVolume> { Kit.Add<SurvivorStatsRestoreVolume>(warm, "secondsInterval", 1) },
            "hasBurningCount", true, "burningCount", 2,
            "fireStarters", new List<FireStarter> { new FireStarter { targetItem = GameData.Matches, targetAnimation = "a_firestarting", targetAnimationDuration = 3f, staminaUsed = 0.05f } },
            "fireTinders", new List<EquipmentItem> { GameData.Tinder }, "fireFuels", new List<EquipmentItem> { GameData.WoodLog, GameData.Sticks },
            "temperatureRisingSpeed", 0.5f, "temperatureDecayingSpeed", 0.5f, "fireStoppingConditions", new List<EnvironmentWeatherConditionProfile>(),
            "difficultyPropInstantHeat", GameData.PropFireInstantHeat, "trackingOnFireLit", "", "questOnFireLit", "firestarted",
            "slotFuelLocaleId", "slot_fuel", "slotTinderLocaleId", "slot_tinder", "slotStarterLocaleId", "slot_starter",
            "skillFirestarting", GameData.SkillFirestarting, "skillEffectorWear", GameData.SkillFireWear, "skillEffectorStamina", GameData.SkillFireStamina,
            "interactionCameraTarget", fire.transform);
        Trigger(fire);

        // A drying rack by the fire, and a hide laid out near it to cure.
        GameObject rack = Interactable("DryingRack", leanTo, new Vector3(10.5f, 0f, 16.5f), new Vector3(1.2f, 1.5f, 0.3f), "entity_rack", "entity_use");
        Kit.Add<DryingRack>(rack, "displaySlots", new List<Transform> { Point("Hook1", rack, new Vector3(-0.3f, 1.2f, 0f)), Point("Hook2", rack, new Vector3(0.3f, 1.2f, 0f)) },
            "slotFormatLocaleId", "slot_storage", "fireNearbyMultiplier", 2f, "allowedItems", new List<EquipmentItem> { GameData.Jacket, GameData.Hide });
        Trigger(rack);
        LayOutOnNewgame(camp, leanTo);

        // A pot rest over the fire: food cooks on it, water boils, a pot melts snow and brews tea.
        GameObject spot = Kit.Obj("Cooking", fire);
        spot.transform.localPosition = new Vector3(0f, 0.5f, 0f);
        GameObject boiling = Kit.Obj("Boiling", spot);
        boiling.AddComponent<AudioSource>();
        var mutter = new List<DialogueClip> { GameData.Mutter };
        Kit.Add<CookingSpot>(spot, "slotContainerLocaleId", "slot_pot", "slotFoodLocaleId", "slot_food", "slootFoodWaterLocaleId", "slot_water",
            "baseItemWhitelist", new List<EquipmentItem> { GameData.Pot, GameData.MeatRaw }, "waterItemWhitelist", new List<EquipmentItem> { GameData.Water },
            "recipeWhitelist", GameData.CookingRecipes, "waterReference", GameData.Water, "rawFoodClips", mutter, "cookedFoodClips", mutter, "burnedFoodClips", mutter,
            "baseTransformLocation", Kit.Obj("Rest", spot).transform, "boilingSfx", Kit.Add<MelleLio.Audio.AudioInstance>(boiling),
            "boilingVfx", boiling.AddComponent<ParticleSystem>(), "potWaterPreview", Kit.Obj("PotWater", spot, false),
            "cookingSkill", GameData.SkillCooking, "skillEffectorCooking", GameData.SkillCookTime, "skillEffectorBurning", GameData.SkillBurnTime);
    }

    // What the game makes at run time, and each destroys itself when taken: a new game (not a load) lays a hide out near the fire to
    // cure, as a placing does, and throws a stone that falls by the camp, as a throw does (ItemMelee's calls), to lie there to take.
    private static void LayOutOnNewgame(GameObject camp, GameObject leanTo)
    {
        GameObject hidePrefab = EngineHost.Prefab("LaidHide", go =>
        {
            Interactable(go, new Vector3(0.6f, 0.1f, 0.4f), "entity_hide", "entity_take");
            Kit.Add<PlaceableInstance>(go, "perFireBonus", 1f, "interactionUseCharacterPause", false);
            Trigger(go);
        });
        GameObject stonePrefab = EngineHost.Prefab("ThrownStone", go =>
        {
            Kit.Obj("Graphics", go);
            Interactable(go, new Vector3(0.3f, 0.3f, 0.3f), "", "entity_take").IsInteractable = false;
            Kit.Add<ThrowableResult>(go, "speed", 8f, "gravity", 1f, "onTakeAnimation", "a_grab", "interactionUseCharacterPause", false);
            Trigger(go);
        });
        var laidOut = new UnityEvent();
        laidOut.AddListener(() =>
        {
            GameObject hide = Object.Instantiate(hidePrefab);
            hide.transform.position = leanTo.transform.position + new Vector3(-1.5f, 0f, 1f);
            hide.GetComponent<PlaceableInstance>().OnPlaced(new EquipmentItemRuntime(GameData.Hide));

            ThrowableResult stone = Object.Instantiate(stonePrefab).GetComponent<ThrowableResult>();
            stone.transform.position = new Vector3(4f, 1.5f, 18f);
            stone.InteractionEntity.IsInteractable = false;
            stone.Input(new EquipmentItemRuntime(GameData.ThrowingStone));
            stone.ThrowBegin(new Vector3(0f, -0.5f, 1f).normalized, LayerMask.GetMask("Default"), null);
        });
        Kit.Add<NewgameEvent>(camp, "onNewgameStarted", laidOut);
    }

    // An interactable object (layer Interactable) at a world position: its collider stands on the ground, with the hover texts.
    private static GameObject Interactable(string name, GameObject parent, Vector3 position, Vector3 size, string titleId, string descriptionId)
    {
        GameObject go = Kit.Obj(name, parent);
        Place(go, position, 0f);
        Interactable(go, size, titleId, descriptionId);
        return go;
    }

    private static InteractionEntity Interactable(GameObject go, Vector3 size, string titleId, string descriptionId)
    {
        go.layer = LayerMask.NameToLayer("Interactable");
        Kit.Add<BoxCollider>(go, "size", size, "center", new Vector3(0f, size.y / 2f, 0f));
        return Kit.Add<InteractionEntity>(go, "hoverTitleLocaleId", titleId, "hoverDescriptionLocaleId", descriptionId);
    }

    private static void Trigger(GameObject go) => Kit.Add<InteractionTrigger>(go, "interactableTarget", go.GetComponent<InteractionEntity>());

    private static Transform Point(string name, GameObject parent, Vector3 local)
    {
        GameObject go = Kit.Obj(name, parent);
        go.transform.localPosition = local;
        return go.transform;
    }

    // The player's animator clips (the interactions time their animations by them) and the climbing and carrying properties; the
    // HUD's queue of notifications the interactions post, where no other part made them.
    private static void PrepareForInteractables(GameObject player)
    {
        Animator body = player.GetComponentInChildren<Animator>();
        var clips = new List<AnimationClip>(body.runtimeAnimatorController != null ? body.runtimeAnimatorController.animationClips : new AnimationClip[0]);
        foreach (var (id, length) in new[] { ("a_harvest", 1.5f), ("a_grab", 1f), ("a_firestarting", 3f) })
        {
            if (!clips.Exists(x => x.name == id))
            {
                clips.Add(new AnimationClip { name = id, length = length });
            }
        }
        body.runtimeAnimatorController = body.runtimeAnimatorController ?? new RuntimeAnimatorController();
        body.runtimeAnimatorController.animationClips = clips.ToArray();
        var properties = (List<SurvivorAnimatorProperty>)Kit.Get(player.GetComponent<SurvivorAnimator>(), "animatorProperties");
        foreach (var (id, type) in new[] { ("Climbable_Enable", AnimatorControllerParameterType.Bool), ("Climbable_Direction", AnimatorControllerParameterType.Float),
            ("Climbable_Type", AnimatorControllerParameterType.Float), ("Climbable_Class", AnimatorControllerParameterType.Int),
            ("Main_Item_Wood_Enable", AnimatorControllerParameterType.Bool) })
        {
            if (!properties.Exists(x => x.Id == id))
            {
                properties.Add(AnimProperty(id, type));
            }
        }

        ((List<Skill>)Kit.Get(player.GetComponent<SurvivorSkills>(), "referenceSkillSet")).AddRange(new[] { GameData.SkillFirestarting, GameData.SkillCooking, GameData.SkillCarpentry });

        // The pine torch in each hand slot's objects: its light, and the fire it is lit from under the eye.
        foreach (EquipmentSlotObjectContainer slot in player.GetComponent<MelleLio.Game.Survivor.SurvivorCore>().GetRightHand().GetComponentsInChildren<EquipmentSlotObjectContainer>(true))
        {
            GameObject torch = Kit.Obj(GameData.Torch.Id, slot.gameObject);
            var instance = Kit.Add<EquipmentSlotObjectInstance>(torch, "equipmentItemDescriptor", GameData.Torch);
            MeshRenderer head = torch.AddComponent<MeshRenderer>();
            head.sharedMaterial = new Material((Shader)null);
            Kit.Add<MelleLio.Game.Mechanics.Equipables.ItemTorch>(torch, "lightComponent", torch.AddComponent<Light>(), "lightIntensity", 2f,
                "meshComponent", head, "interactionMask", (LayerMask)LayerMask.GetMask("Interactable"),
                "starterRequired", true, "starterReferences", new List<EquipmentItem> { GameData.Matches });
            slot.SlotObjects.Add(instance);
        }

        Transform hud = subtitle.transform.parent;
        if (hud.GetComponentInChildren<UIHUDNotificationQueue>(true) == null)
        {
            UIView note = Kit.View("Notification", hud);
            note.gameObject.SetActive(false);
            Kit.Add<UIHUDNotificationInstance>(note.gameObject, "uiImage", Kit.Obj("Icon", note.transform).AddComponent<UnityEngine.UI.Image>(),
                "uiLabel", Kit.Text("Label", note.transform), "uiCategoryLabel", Kit.Text("Category", note.transform));
            GameObject queue = Kit.Obj("Notifications", hud);
            queue.AddComponent<RectTransform>();
            Kit.Add<UIHUDNotificationQueue>(queue, "notificationTemplate", note.gameObject, "notificationDuration", 3f, "hudCanvas", hud.GetComponent<Canvas>());
        }
    }
}

// Stand-in for the scene's new-game hook: calls its event when NewgameManager starts a new game (a load does not).
public class NewgameEvent : MonoBehaviour, INewgameListener
{
    [SerializeField]
    private UnityEvent onNewgameStarted;

    void INewgameListener.OnNewgameStarted() => onNewgameStarted.Invoke();
}
