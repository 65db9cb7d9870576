using System.Collections.Generic;
using MelleLio.Game.Mechanics;
using MelleLio.Game.Mechanics.Equipables;
using MelleLio.Game.Mechanics.Interactables;
using MelleLio.Game.Mechanics.Surfaces;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Animation;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Interaction;
using MelleLio.Game.Survivor.Projectiles;
using MelleLio.Game.Survivor.Skills;
using UnityEngine;

// Weapons: the attack clip whose hit event makes a blade's swing land, a spear to stab and throw, a bow and a rifle firing projectiles
// from a spawn point under each, the hit surfaces, the archery a bow's hits on animals train, and a range by the beach where they lie
// with a rock to hit.
public static partial class Gameplay
{
    public const string AnimAim = "Aim";
    public const string AnimShoot = "Shoot";
    public const string AnimShootEmpty = "ShootEmpty";
    public const string AnimReload = "Reload";
    public const string AnimReloadEnd = "ReloadEnd";
    public const string AnimReloadSpeed = "ReloadSpeed";

    static partial void BuildWeaponsPart(GameObject player)
    {
        // The swing's clip: its event, a third of a second in, checks what the blade reaches.
        Animator animator = player.GetComponent<Animator>();
        var clips = new List<AnimationClip>(animator.runtimeAnimatorController.animationClips);
        var attack = new AnimationClip { name = "a_attack", length = 0.8f };
        attack.AddEvent(new AnimationEvent { functionName = "OnAttackHit", time = 0.3f });
        clips.Add(attack);
        animator.runtimeAnimatorController.animationClips = clips.ToArray();
        player.GetComponent<SurvivorAnimator>().AnimatorProperties.AddRange(new[]
        {
            AnimProperty(AnimAim, AnimatorControllerParameterType.Bool), AnimProperty(AnimShoot, AnimatorControllerParameterType.Trigger),
            AnimProperty(AnimShootEmpty, AnimatorControllerParameterType.Trigger), AnimProperty(AnimReload, AnimatorControllerParameterType.Trigger),
            AnimProperty(AnimReloadEnd, AnimatorControllerParameterType.Trigger), AnimProperty(AnimReloadSpeed, AnimatorControllerParameterType.Float),
        });

        // Projectiles hit the ground, rocks and animals, not the things lying about; a bow's hit on an animal trains archery, a kill cheers.
        Kit.Add<SurvivorProjectileSpawner>(player, "bulletSystemMaxRange", 150f, "bulletHitMask", (LayerMask)LayerMask.GetMask("Default", "AI"),
            "surfaceFallbackDescriptor", GameData.GroundSurface, "fleshFallbackDescriptor", GameData.FleshSurface);
        player.GetComponent<SurvivorSkills>().ReferenceSkillSet.Add(GameData.SkillArchery);
        Kit.Set(player.GetComponent<SurvivorInteractionDamage>(), "skillArchery", GameData.SkillArchery, "onAnimalKilledWellbeing", GameData.KillWellbeing);

        GameObject thrown = EngineHost.Prefab("Spear", go =>
        {
            go.layer = LayerMask.NameToLayer("Interactable");
            Kit.Obj("Shaft", go).AddComponent<MeshRenderer>();
            Kit.Add<BoxCollider>(go, "size", new Vector3(0.2f, 0.2f, 1.6f));
            Kit.Add<InteractionTrigger>(go, "interactableTarget", Kit.Add<InteractionEntity>(go, "hoverDescriptionLocaleId", "entity_take", "isInteractable", false));
            Kit.Add<ThrowableResult>(go, "speed", 25f, "gravity", 1f, "onTakeAnimation", "a_grab");
        });
        GameObject arrow = EngineHost.Prefab("Arrow", go =>
        {
            Kit.Set(WorldItem<Pickable>(go, "entity_take"), "startupItem", GameData.WildArrow, "startupItemNum", 1);
            go.GetComponent<InteractionEntity>().IsInteractable = false;
        });
        Kit.Set(GameData.Bow, "gunProjectilePrefab", arrow);

        foreach (EquipmentSlotObjectContainer slot in player.GetComponent<SurvivorCore>().GetRightHand().GetComponentsInChildren<EquipmentSlotObjectContainer>(true))
        {
            GameObject spear = HandObject(slot, GameData.Spear);
            Kit.Add<ItemMelee>(spear, "damageCheckRadius", 2.2f, "throwablePrefab", thrown,
                "healthStatHandling", GameData.Energy, "animatorAttackSpeedProperty", AnimAttackSpeed, "animatorAttackMotion", "a_attack",
                "animationThrowEnableProperty", AnimThrowEnable, "animationThrowTriggerProperty", AnimThrowTrigger,
                "controlsAttack1", "interaction_item_action_1", "controlsAim", "interaction_item_action_2").enabled = false;
            Gun(HandObject(slot, GameData.Bow), true, 0.8f, 0.6f);
            Gun(HandObject(slot, GameData.Rifle), false, 0.5f, 1.5f);
        }
        // Every blade's swing that hits no animal and no surface of its own lands on the plain ground.
        foreach (ItemMelee melee in player.GetComponentsInChildren<ItemMelee>(true))
        {
            Kit.Set(melee, "fleshSurfaceFallback", GameData.FleshSurface, "surfaceDescriptorFallback", GameData.GroundSurface);
        }

        // The range by the beach: the weapons and their ammunition lying on the sand around a clear spot to shoot at, and a rock to hit.
        GameObject range = Kit.Obj("Range");
        Place(range, new Vector3(20f, 0f, -25f), 0f);
        WorldPickable("Spear", range.transform, new Vector3(-2f, 0f, 0f), GameData.Spear, 1);
        WorldPickable("Bow", range.transform, new Vector3(2f, 0f, 0f), GameData.Bow, 1);
        WorldPickable("Arrows", range.transform, new Vector3(3f, 0f, 0f), GameData.WildArrow, 3);
        WorldPickable("Rifle", range.transform, new Vector3(5f, 0f, 0f), GameData.Rifle, 1);
        WorldPickable("Cartridges", range.transform, new Vector3(6f, 0f, 0f), GameData.Cartridge, 5);
        GameObject rock = Kit.Obj("Rock", range);
        rock.transform.localPosition = new Vector3(3f, 0f, 8f);
        Kit.Add<BoxCollider>(rock, "size", new Vector3(1.5f, 1.2f, 1.5f), "center", new Vector3(0f, 0.6f, 0f));
        Kit.Add<HardSurfaceInstance>(rock, "descriptor", GameData.RockSurface);
    }

    private static GameObject HandObject(EquipmentSlotObjectContainer slot, EquipmentItem item)
    {
        GameObject go = Kit.Obj(item.Id, slot.gameObject);
        Kit.Obj("Mesh", go).AddComponent<MeshRenderer>();
        slot.SlotObjects.Add(Kit.Add<EquipmentSlotObjectInstance>(go, "equipmentItemDescriptor", item));
        return go;
    }

    // A bow loads an arrow as it is drawn; a rifle is reloaded by hand (R) and clicks when empty. Both fire from their spawn point, in
    // front of the eyes.
    private static void Gun(GameObject go, bool bow, float shootDuration, float reloadDuration)
    {
        Kit.Obj("SpawnPoint", go).AddComponent<ProjectileSpawnPoint>().transform.localPosition = new Vector3(-0.3f, 0.3f, -0.4f);
        var flat = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(10f, 0f));
        Kit.Add<ItemRangedGun>(go, "healthStatHandling", GameData.Health, "reloadAutomatically", bow, "isBow", bow,
            "bowArrowGraphics", bow ? Kit.Obj("Arrow", go).AddComponent<MeshRenderer>() : null, "swayX", flat, "swayY", flat, "aimFovZoom", 10f,
            "holdBreathSmoothTime", 0.3f, "holdBreathMaxSpeed", 10f,
            "skillArchery", GameData.SkillArchery, "skillEffectorDamage", GameData.ArcheryDamage, "skillEffectorStamina", GameData.ArcheryStamina,
            "skillEffectorAimtime", GameData.ArcheryAimTime, "animatorShootProperty", AnimShoot, "animatorShootEmptyProperty", AnimShootEmpty,
            "animatorAttackSpeedProperty", AnimAttackSpeed, "animatorShootEmptyDuration", 0.3f, "animatorShootDuration", shootDuration,
            "animatorReloadProperty", AnimReload, "animatorReloadEndProperty", AnimReloadEnd, "animatorReloadSpeedProperty", AnimReloadSpeed,
            "animatorReloadDuration", reloadDuration, "animatorAimProperty", AnimAim, "audioSourceInstance", go.AddComponent<AudioSource>(),
            "audioShoot", AudioClip.Create(bow ? "bow_release" : "rifle_shot", 22050, 1, 44100, false), "audioShootEmpty", AudioClip.Create("gun_empty", 4410, 1, 44100, false),
            "audioReload", AudioClip.Create(bow ? "bow_draw" : "rifle_reload", 22050, 1, 44100, false),
            "muzzleParticleSystem", bow ? null : Kit.Obj("Muzzle", go).AddComponent<ParticleSystem>(),
            "controlsShoot", "interaction_item_action_1", "controlsAim", "interaction_item_action_2", "controlsBreath", "ui_skip", "controlsReload", "ui_more").enabled = false;
    }
}
