/*
 * Builds the player: a root with a CharacterController and an Animator, a head that holds the main
 * camera with two hand points under it, then SurvivorCore and its modules, each set up through
 * Kit.Add's name and value pairs. The modules share GameData assets. They also read the static
 * fields subtitle, waterEntity and woodEntity, so those fields must be assigned before BuildPlayer
 * runs, because their values are taken here. The animator parameter constants go both to
 * SurvivorAnimator and to SurvivorEquipment, so both drive the same parameters. The player is
 * returned so later steps can add more parts to it.
 */
using System.Collections.Generic;
using MelleLio.Game.Mechanics;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Animation;
using MelleLio.Game.Survivor.Audio;
using MelleLio.Game.Survivor.Building;
using MelleLio.Game.Survivor.Crafting;
using MelleLio.Game.Survivor.Effects;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Health;
using MelleLio.Game.Survivor.Interaction;
using MelleLio.Game.Survivor.Mapping;
using MelleLio.Game.Survivor.Skills;
using TMPro;
using UnityEngine;
using Category = MelleLio.Game.Survivor.Equipment.EquipmentItem.BackpackCategory;

// The player: SurvivorCore with its modules and animator, head with the main camera and hands, and the quest log.
public static partial class Gameplay
{
    public const string AnimItemClass = "ItemClass";
    public const string AnimItemBlend = "ItemClassBlend";
    public const string AnimItemChange = "ItemChange";
    /// <summary>
    /// The four tool slots come first in the equipment slot list and are also passed on their own
    /// as the handheld slots; the inventory loadout equips to slot_tool_2.
    /// </summary>
    private static readonly string[] HandheldSlots = { "slot_tool_1", "slot_tool_2", "slot_tool_3", "slot_tool_4" };
    /// <summary>
    /// The clothing slots follow the tool slots in the equipment slot list, giving eight slots in
    /// all, but they are not passed as handheld slots.
    /// </summary>
    private static readonly string[] ClothingSlots = { "slot_head", "slot_torso", "slot_legs", "slot_feet" };

    // Scene objects the player's components point at, made earlier in the build.
    private static TextMeshProUGUI subtitle;
    private static InteractionEntity waterEntity;
    private static InteractionEntity woodEntity;

    /// <summary>
    /// The controller capsule is 1.8 high with its centre at 0.9, so it spans 0 to 1.8 from the
    /// root; the head at 1.6 sits 0.2 below its top.
    /// </summary>
    private static GameObject BuildPlayer()
    {
        GameObject player = Kit.Obj("Survivor");
        Kit.Add<CharacterController>(player, "height", 1.8f, "radius", 0.35f, "center", new Vector3(0f, 0.9f, 0f));
        GameObject head = Kit.Obj("Head", player);
        head.transform.localPosition = new Vector3(0f, 1.6f, 0f);
        GameObject eyes = Kit.Obj("Camera", head);
        // The MainCamera tag is what Unity's Camera.main looks up.
        eyes.tag = "MainCamera";
        Camera camera = eyes.AddComponent<Camera>();
        // The hands are children of the camera, so they follow the view's pitch; their offsets
        // mirror each other at x = ±0.3.
        GameObject right = Kit.Obj("RightHand", eyes);
        right.transform.localPosition = new Vector3(0.3f, -0.3f, 0.5f);
        GameObject left = Kit.Obj("LeftHand", eyes);
        left.transform.localPosition = new Vector3(-0.3f, -0.3f, 0.5f);
        // The animator is on the root with SurvivorInteraction, which its clips' events (the attack's hit) reach.
        Animator animator = player.AddComponent<Animator>();
        // The one Audio object carries three separate AudioSources (foot, head, damage), each
        // created by its own AddComponent call below.
        GameObject voice = Kit.Obj("Audio", player);
        // The empty Scent child becomes the equipment's scent alert volume, with a radius of 5.
        GameObject scent = Kit.Obj("Scent", player);

        // The placed part later reads CameraInstance and CameraContainerInstance back from this
        // component.
        Kit.Add<SurvivorCore>(player, "cameraInstance", camera, "cameraContainerInstance", head.transform, "rightHand", right.transform, "leftHand", left.transform,
            "fallingHealthAction", GameData.ActFall, "sessionTrackingOnDistance", GameData.StatDistance);
        // Registers the three item parameters plus a crouch bool that is tied to the crouch
        // movement.
        Kit.Add<SurvivorAnimator>(player, "animatorInstances", animator, "dampSpeed", 10f, "dampSmooth", 0.1f, "animatorProperties", new List<SurvivorAnimatorProperty>
        {
            AnimProperty(AnimItemClass, AnimatorControllerParameterType.Int), AnimProperty(AnimItemBlend, AnimatorControllerParameterType.Float),
            AnimProperty(AnimItemChange, AnimatorControllerParameterType.Trigger),
            Kit.Set(AnimProperty("Movement_Crouch", AnimatorControllerParameterType.Bool), "motionEvent", SurvivorAnimatorProperty.MovementType.MovementCrouch),
        });
        // The casts turn the int from LayerMask.GetMask into a LayerMask, so that value is what
        // goes into the argument list.
        Kit.Add<SurvivorAudio>(player, "footAudioSource", voice.AddComponent<AudioSource>(), "headAudioSource", voice.AddComponent<AudioSource>(),
            "damageAudioSource", voice.AddComponent<AudioSource>(), "uiSubtitle", subtitle,
            "footstepsLayerMask", (LayerMask)LayerMask.GetMask("Default"), "surfaceFallbackDescriptor", GameData.GroundSurface);
        // Warmth changes at the same rate of 0.05 either side of zero. The day and night counters
        // point to the same stat, so hours inside or outside add up whatever the time of day. The
        // death camera curve falls from 0 to -1.2 as its time goes from 0 to 1.
        Kit.Add<SurvivorHealth>(player, "stats", GameData.Stats, "statsConditionReference", GameData.Health, "statWarmthReference", GameData.Warmth,
            "warmthBelowZeroLoss", -0.05f, "warmthAboveZeroGain", 0.05f, "healthActionsDatabase", GameData.Actions,
            "healthAfflictions", GameData.Afflictions, "frostbiteRisk", GameData.FrostbiteRisk, "hypothermiaTreatmentPerMinute", "risk_hypothermia_treatment",
            "stringFormatAfflictionTriggeredLocaleId", "ui_hud_affliction_triggered", "stringFormatAfflictionCuredLocaleId", "ui_hud_affliction_cured",
            "wellbeingDatabase", GameData.Wellbeing, "wellbeingRestorePerHour", 0.01f, "stringFormatWellbeingModifiedLocaleId", "ui_hud_wellbeing",
            "deathCameraCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, -1.2f)),
            "sessionTrackingOnDayOutside", GameData.StatHoursOutside, "sessionTrackingOnNightOutside", GameData.StatHoursOutside,
            "sessionTrackingOnDayInside", GameData.StatHoursInside, "sessionTrackingOnNightInside", GameData.StatHoursInside,
            "sessionTrackingOnAfflictionCurred", GameData.StatAfflictionsCured, "sessionTrackingOnDaySurvived", GameData.StatDaysSurvived,
            "sessionTrackingOnHourSlept", GameData.StatHoursSlept,
            "difficultyPropWellbeingToggle", GameData.PropWellbeing, "difficultyPropPermadeathToggle", GameData.PropPermadeath,
            "difficultyPropStatsHealthLossToggle", GameData.PropHealthLoss, "difficultyPropStatsLossMultiplier", GameData.PropHungerLoss,
            "difficultyPropStatsLossThirstMultiplier", GameData.PropThirstLoss, "difficultyPropWarmthLossMultiplier", GameData.PropWarmthLoss);
        // Every slot has only an id; the handheld ones are added first, then the clothing ones.
        var slots = new List<EquipmentSlot>();
        foreach (string id in HandheldSlots)
        {
            slots.Add(Kit.Set(new EquipmentSlot(), "id", id));
        }
        foreach (string id in ClothingSlots)
        {
            slots.Add(Kit.Set(new EquipmentSlot(), "id", id));
        }
        // The backpack grids: Tool 4 by 1 stacking 1, Food 4 by 3 stacking 4, FirstAid 4 by 2
        // stacking 4, Craft 4 by 3 stacking 8.
        Kit.Add<SurvivorEquipment>(player, "itemDatabase", GameData.Items, "maxWeight", 20f, "overWeightAction", GameData.ActOverweight, "equipmentSlots", slots,
            "equipmentHandheldSlots", new List<string>(HandheldSlots), "categories", new List<SurvivorEquipment.CategoryDescriptor>
            {
                Grid(Category.Tool, 4, 1, 1), Grid(Category.Food, 4, 3, 4), Grid(Category.FirstAid, 4, 2, 4), Grid(Category.Craft, 4, 3, 8),
            },
            "wetnessWeightAdd", 0.2f, "equippedDryingPerMinute", -0.001f, "waterCheckLayerMask", (LayerMask)LayerMask.GetMask("Water"),
            "scentAlertVolume", scent, "scentAlertVolumeRadius", 5f,
            "caloriesStat", GameData.Hunger, "hydrationStat", GameData.Thirst, "energyStat", GameData.Energy, "warmthStat", GameData.Warmth,
            "handheldStat", GameData.Health, "animationItemClassInt", AnimItemClass, "animationItemClassFloat", AnimItemBlend,
            "animationItemChangeTrigger", AnimItemChange, "dropRaycastMask", (LayerMask)LayerMask.GetMask("Default"));
        // Skills, compass items, maps, pushpins and effects all start from empty lists.
        Kit.Add<SurvivorSkills>(player, "skillDisablingAfflictions", new List<Affliction>());
        Kit.Add<SurvivorCraft>(player, "craftDatabase", GameData.Crafts);
        Kit.Add<SurvivorBuilding>(player, "buildingsDatabase", GameData.Builds, "buildingPlacementDistance", 3f, "buildingPlacementAngle", 30f);
        Kit.Add<SurvivorMapping>(player, "compassItems", new List<EquipmentItem>(), "maps", new List<SurvivorMappingMap>(),
            "mapBounds", new Vector2(1000f, 1000f), "pushpinInstances", new List<Color>());
        Kit.Add<SurvivorEffects>(player, "effectDescriptors", new List<SurvivorEffectDescriptor>());
        // Each layer mask is paired with its entity: a hit on Water uses waterEntity and a hit on
        // Trees uses woodEntity.
        Kit.Add<SurvivorInteraction>(player, "entityInteractionDistance", 2.5f,
            "entityInteractionMask", (LayerMask)LayerMask.GetMask("Interactable"),
            "entityWaterMask", (LayerMask)LayerMask.GetMask("Water"), "entityWater", waterEntity,
            "entityWoodMask", (LayerMask)LayerMask.GetMask("Trees"), "entityWood", woodEntity);
        // Copies GameData.Quests into a new list.
        Kit.Add<QuestManager>(player, "questDatabase", new List<Quest>(GameData.Quests), "stringNewQuestHUD", "ui_hud_quest_new",
            "stringNewObjectiveHUD", "ui_hud_quest_objective", "stringQuestCompleteHUD", "ui_hud_quest_complete");
        return player;
    }

    /// <summary>
    /// Builds an animator property from its id and parameter type; the crouch entry also sets a
    /// motion event on the result.
    /// </summary>
    private static SurvivorAnimatorProperty AnimProperty(string id, AnimatorControllerParameterType type)
    {
        return Kit.Set(new SurvivorAnimatorProperty(), "id", id, "propType", type);
    }

    /// <summary>
    /// Turns a backpack category and its grid size and stacking limit into a descriptor for
    /// SurvivorEquipment.
    /// </summary>
    private static SurvivorEquipment.CategoryDescriptor Grid(Category type, int x, int y, int stacking)
    {
        return new SurvivorEquipment.CategoryDescriptor { type = type, slotsX = x, slotsY = y, stackingMax = stacking };
    }
}
