/*
 * Sets up ice fishing on a lake and a rod for open water beside it. BuildFishing adds the fishing
 * skill, a fish manager with one fish volume, and an ice hole with its interaction and FishHole
 * settings. It then calls BuildRod, registers the animator parameters the hole drives, puts hidden
 * held-item holders in the right hand and builds the reel HUD. The hole, the rod and the HUD all
 * name the same two action inputs (interaction_item_action_1 and _2). The hole and the rod share
 * GameData.SkillFishing and wild meat as bait, so changing one side means changing the others.
 */
using System.Collections.Generic;
using MelleLio.Game.Mechanics;
using MelleLio.Game.Mechanics.Interactables;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Interaction;
using MelleLio.Game.Survivor.Skills;
using MelleLio.UI.Globals;
using UnityEngine;
using UnityEngine.UI;

// Ice fishing: a frozen lake whose fish manager knows where the fish are, a hole in the ice a blade breaks open, where tackle and
// a bait go down; a fish bites within minutes and is reeled in by holding the tackle button, and the hole freezes over again.
public static partial class Gameplay
{
    /// <summary>
    /// The HUD root is taken from subtitle's parent, so subtitle must already be assigned when this
    /// runs.
    /// </summary>
    private static void BuildFishing(GameObject player)
    {
        // The hole and the rod both name this skill as their fishingSkill, so the survivor needs
        // it in its reference set.
        player.GetComponent<SurvivorSkills>().ReferenceSkillSet.Add(GameData.SkillFishing);
        GameObject lake = Kit.Obj("Lake");
        // The fish volume, the ice hole and the open water built in BuildRod are all children of
        // this object.
        lake.transform.position = new Vector3(-70f, 0f, -70f);
        lake.AddComponent<FishManager>();
        GameObject fish = Kit.Obj("Fish", lake, false);
        // The fish volume has a radius of 15 and a single group: GameData.FishRaw with count 2 and
        // a chance range of 0 to 1.
        Kit.Add<FishManagerVolume>(fish, "volumeRadius", 15f, "volumeFishGroups", new List<Fish> { Kit.Set(new Fish(), "reference", GameData.FishRaw, "count", 2, "chance", new Vector2(0f, 1f)) });
        // The object is switched on only after the volume's fields are set, so its Awake and
        // OnEnable see the configured values.
        fish.SetActive(true);

        // The hole: a mound of ice a blade's swing reaches from where the survivor stands.
        GameObject hole = Kit.Obj("IceHole", lake, false);
        // Like the other interactables, the hole goes on the Interactable layer, which the
        // interaction code uses to find it.
        hole.layer = LayerMask.NameToLayer("Interactable");
        // The collider's centre y of 0.5 is half of its height of 1, so the box spans heights 0 to
        // 1 and rests at the hole's origin.
        Kit.Add<BoxCollider>(hole, "size", new Vector3(1.2f, 1f, 1.2f), "center", new Vector3(0f, 0.5f, 0f));
        InteractionEntity entity = Kit.Add<InteractionEntity>(hole, "hoverTitleLocaleId", "entity_icehole", "hoverDescriptionLocaleId", "entity_use");
        // The trigger targets the entity on the same object, which links the hover texts to this
        // hole.
        Kit.Add<InteractionTrigger>(hole, "interactableTarget", entity);
        GameObject ice = Kit.Obj("Ice", hole);
        // The Ice child's renderer is the hole's frozen look. Both line parts start switched off.
        // Only wild meat is accepted as a lure and only the tackle as tackle, each wrapped in its
        // own item bundle. The camera moves to the Water child because interactionUseCameraTarget
        // is true.
        Kit.Add<FishHole>(hole, "holeFreezingTime", 10, "holeFreezingGraphics", ice.AddComponent<MeshRenderer>(),
            "linePart1", Kit.Obj("Line1", hole, false), "linePart2", Kit.Obj("Line2", hole, false),
            "holeBreakingVFX", Kit.Obj("Splinters", hole).AddComponent<ParticleSystem>(), "holeFishVFX", Kit.Obj("Ripples", hole).AddComponent<ParticleSystem>(),
            "holeAllowedLures", Kit.Data<EquipmentItemBundle>("Lures", "items", new List<EquipmentItem> { GameData.WildMeat }),
            "holeAllowedTackles", Kit.Data<EquipmentItemBundle>("Tackles", "items", new List<EquipmentItem> { GameData.Tackle }),
            "animationFishingTension", "fishing_tension", "animationFishingTaking", "fishing_taking", "animationFishInspectStart", "fishing_inspect",
            "animationFishInspectOver", "fishing_inspect_over", "frozenDialogueClips", new List<DialogueClip> { GameData.FrozenLine },
            "tacklingFishChance", 1f, "tacklingLineTensionPerUpdate", 0.1f, "tacklingSpeed", 0.2f,
            "buttonTackle", "interaction_item_action_1", "buttonCancel", "interaction_item_action_2",
            "slotTackleLocaleId", "slot_tackle", "slotLureLocaleId", "slot_lure", "fishingSkill", GameData.SkillFishing,
            "skillEffectorChance", "fish_chance", "skillEffectorStamina", "fish_stamina",
            "interactionUseCameraTarget", true, "interactionCameraTarget", Kit.Obj("Water", hole).transform);
        // The hole is switched on only once FishHole's fields are all set.
        hole.SetActive(true);
        // One tackle, the only item the hole accepts as tackle, lies beside the lake.
        WorldPickable("Tackle", lake.transform, new Vector3(2f, 0f, 0f), GameData.Tackle, 1);
        // BuildRod registers its own rod_* animator parameters before the hole's fishing
        // parameters are added below.
        BuildRod(player, lake);

        // The animator's fishing parameters: the cast, the line's tension, reeling, and looking the catch over.
        player.GetComponent<MelleLio.Game.Survivor.Animation.SurvivorAnimator>().AnimatorProperties.AddRange(new[]
        {
            AnimProperty("Main_Item_Fishing_Start_Tackle", AnimatorControllerParameterType.Bool), AnimProperty("fishing_tension", AnimatorControllerParameterType.Float),
            AnimProperty("fishing_taking", AnimatorControllerParameterType.Float), AnimProperty("fishing_inspect_over", AnimatorControllerParameterType.Trigger),
        });
        // What the survivor holds while fishing: the tackle, then the fish caught.
        Transform right = player.GetComponent<SurvivorCore>().GetRightHand();
        // The tackle and the raw fish each get a holder under the right hand with a
        // HandheldOverride that refers to that item.
        foreach (EquipmentItem item in new[] { GameData.Tackle, GameData.FishRaw })
        {
            GameObject go = Kit.Obj("Holding " + item.Id, right);
            // The renderer is added but disabled, so the holder draws nothing by itself.
            go.AddComponent<MeshRenderer>().enabled = false;
            Kit.Add<HandheldOverride>(go, "referenceAsItem", item);
        }
        // The reel: how far the fish is on the line, coloured by the line's tension, with a hook or a fish on it.
        Transform hud = subtitle.transform.parent;
        // The fishing view sits under the same HUD parent as the subtitle.
        UIHUDFishing ui = Kit.View("Fishing", hud).gameObject.AddComponent<UIHUDFishing>();
        GameObject holder = Panel("Reel", ui.transform);
        // Part makes a named child panel with an Image on it; the fish and hook sprites on the
        // reel are built with it.
        Image Part(string part, GameObject parent) => Panel(part, parent.transform).AddComponent<Image>();
        ui.progressBar = ProgressBar(Panel("Bar", holder.transform));
        // The gradient colours the bar by tension: 0 is white and 1 is red, with alpha held at 1.
        // With Unity's default blending, a tension of 0.5 gives (1, 0.5, 0.5).
        ui.progressBarTensionGradient = new Gradient();
        ui.progressBarTensionGradient.SetKeys(new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.red, 1f) },
            new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
        ui.controlsLabel = Kit.Text("Controls", ui.transform);
        // There are two hint keys: one for the controls while fishing and one while the catch is
        // being inspected.
        ui.localizationFormat = "ui_fishing_controls";
        ui.localizationInspectFormat = "ui_fishing_inspect";
        // These must match the hole's buttonTackle and buttonCancel, so that the hint names the
        // inputs that actually act.
        ui.tackleControl = "interaction_item_action_1";
        ui.cancelControl = "interaction_item_action_2";
        ui.fishSprite = Part("Fish", holder);
        ui.hookSprite = Part("Hook", holder);
    }

    // Open water north of the hole, a rod lying on the shore, and the rod's logic in the survivor's hand: aimed at the water it takes a
    // bait, is cast, a fish bites, and holding the button reels the fish (and the line's target) in.
    private static void BuildRod(GameObject player, GameObject lake)
    {
        // This layer index serves both as the open water's layer and as the single bit in the
        // rod's line and casting masks.
        int water = LayerMask.NameToLayer("Water");
        GameObject open = Kit.Obj("Water", lake);
        open.transform.localPosition = new Vector3(0f, 0f, 4f);
        open.layer = water;
        // The box is 10 by 10 and its centre is offset 5 along z. With the object at local z 4, it
        // covers lake-relative z 4 to 14 and x -5 to 5.
        Kit.Add<BoxCollider>(open, "size", new Vector3(10f, 0.1f, 10f), "center", new Vector3(0f, 0.05f, 5f));
        WorldPickable("Rod", lake.transform, new Vector3(0f, 0f, -2f), GameData.Rod, 1);
        // The CastTarget prefab holds only a marker renderer; the rod uses it as its casting
        // preview.
        GameObject target = EngineHost.Prefab("CastTarget", go => Kit.Obj("Marker", go).AddComponent<MeshRenderer>());
        // A caught fish is spawned at the camera's transform for inspecting.
        Transform eyes = player.GetComponent<SurvivorCore>().CameraInstance.transform;
        player.GetComponent<MelleLio.Game.Survivor.Animation.SurvivorAnimator>().AnimatorProperties.AddRange(new[]
        {
            AnimProperty("rod_tackle", AnimatorControllerParameterType.Bool), AnimProperty("rod_tension", AnimatorControllerParameterType.Float),
            AnimProperty("rod_tackle_end", AnimatorControllerParameterType.Trigger), AnimProperty("rod_inspect_over", AnimatorControllerParameterType.Trigger),
        });
        // A rod is added only to slots whose id starts with slot_tool and that have an
        // EquipmentSlotObjectContainer; a missing container fails the pattern match and the slot
        // is skipped.
        foreach (EquipmentSlot slot in player.GetComponent<SurvivorEquipment>().EquipmentSlots)
        {
            if (!(Kit.Get(slot, "objectContainer") is EquipmentSlotObjectContainer container) || !slot.Id.StartsWith("slot_tool"))
            {
                continue;
            }
            // The rod object is created switched off. It is added to the container's slot objects
            // and switched on at the end, once it is configured.
            GameObject go = Kit.Obj(GameData.Rod.Id, container.gameObject, false);
            container.SlotObjects.Add(Kit.Add<EquipmentSlotObjectInstance>(go, "equipmentItemDescriptor", GameData.Rod));
            GameObject line = Kit.Obj("Line", go);
            Kit.Obj("Cord", line).AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            // 1 << water sets only the Water layer's bit; for example, layer 4 gives a mask of 16.
            // The ItemFishingRod component itself is left disabled after setup.
            Kit.Add<MelleLio.Game.Mechanics.Equipables.ItemFishingRod>(go, "lineAllowedLayers", (LayerMask)(1 << water), "castingAllowedLayers", (LayerMask)(1 << water),
                "castingMaxDistance", 10f, "castingMaterialGood", new Material(Shader.Find("Standard")), "castingMaterialBad", new Material(Shader.Find("Standard")),
                "castingPreviewTemplate", target, "holeFishVFX", Kit.Obj("Ripples", go).AddComponent<ParticleSystem>(),
                "allowedLures", new List<EquipmentItem> { GameData.WildMeat }, "takingMaxDistance", 2f, "takingSpeed", 0.7f, "takingLineTensionPerUpdate", 0.05f,
                "takingFishChance", 1f, "statStruggleAbility", GameData.Stamina, "fishInspectSpawnTarget", eyes,
                "animationTackleStateProp", "rod_tackle", "animationTackleTensionProp", "rod_tension", "animationTackleEndProp", "rod_tackle_end",
                "animationFishInspectStart", "rod_inspect", "animationFishInspectOver", "rod_inspect_over", "animationCastingDuration", 1f,
                "lineFishAnimation", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)), "lineTransform", line.transform, "lineDefaultLenght", 1f,
                "buttonTakeBack", "interaction_item_action_1", "buttonCast", "interaction_item_action_2", "axisCastX", "movement_x",
                "axisCastY", "movement_y", "fishingSkill", GameData.SkillFishing, "skillEffectorChance", "fish_chance", "skillEffectorStamina", "fish_chance",
                "slotLureLocaleId", "slot_lure", "slotLureActionLocaleId", "ui_fishing_cast").enabled = false;
            // Activation happens last, so ItemFishingRod's fields are set before anything on the
            // object wakes.
            go.SetActive(true);
        }
    }
}
