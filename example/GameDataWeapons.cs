/*
 * Creates the weapon items, the archery skill, a hunting wellbeing action and three hit surfaces,
 * and stores each in a static property. The items are registered in Items.Items and the action in
 * Wellbeing.Contents. The bow reads WildArrow, which only CreateWildlifePart sets, so the wildlife
 * part has to run first or the bow's ammo requirement is null. Cartridge is created before Rifle
 * for the same reason: the rifle takes it as its ammo.
 */
using System.Collections.Generic;
using MelleLio.Game.Mechanics.Surfaces;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Health;
using MelleLio.Game.Survivor.Skills;
using UnityEngine;
using ItemType = MelleLio.Game.Survivor.Equipment.EquipmentItem.ItemType;
using Category = MelleLio.Game.Survivor.Equipment.EquipmentItem.BackpackCategory;

// The weapons' data: a spear to stab and throw, a bow shooting the hunter's arrows, a rifle with its cartridges, the archery skill
// a bow's hits train, the wellbeing of a kill, and the hit surfaces (rock, flesh, the plain ground) with their sounds and particles.
public static partial class GameData
{
    /// <summary>
    /// These are the three effect ids an archery level carries. ArcheryEffect pairs each with a
    /// value, and every list built here holds all three in this order.
    /// </summary>
    public const string ArcheryDamage = "bow_damage";
    public const string ArcheryStamina = "bow_stamina";
    public const string ArcheryAimTime = "bow_aimtime";

    public static EquipmentItem Spear { get; private set; }
    public static EquipmentItem Bow { get; private set; }
    public static EquipmentItem Rifle { get; private set; }
    public static EquipmentItem Cartridge { get; private set; }
    public static Skill SkillArchery { get; private set; }
    public static WellbeingAction KillWellbeing { get; private set; }
    public static HardSurfaceDescriptor RockSurface { get; private set; }
    public static HardSurfaceDescriptor FleshSurface { get; private set; }
    public static HardSurfaceDescriptor GroundSurface { get; private set; }

    static partial void CreateWeaponsPart()
    {
        // The spear's damage is given as a Vector2 holding 0.3 and 0.5.
        Spear = Item("spear", ItemType.Equipable, Category.Tool, "itemEquipableClass", EquipmentItem.EquipableType.Melee, "canEquip", true,
            "equipmentSlotId", "slot_tool", "weight", 1.5f, "animatorClass", 3, "isSpear", true, "isThrowable", true, "damage", new Vector2(0.3f, 0.5f),
            "meleeAttackSpeed", 0.8f, "decayRateInUseOutside", 0.002f);
        // The bow shoots the hunter's wooden arrows, one at a time; they stick where they hit. The rifle holds five cartridges.
        Bow = Item("bow", ItemType.Equipable, Category.Tool, "itemEquipableClass", EquipmentItem.EquipableType.Ranged, "canEquip", true,
            "equipmentSlotId", "slot_tool", "weight", 1f, "animatorClass", 4, "isBow", true, "gunAmmoRequirement", WildArrow, "gunAmmoMagazineSize", 1,
            "gunProjectileDamage", 0.45f, "gunProjectileDestroyOnInpact", false, "gunProjectileRange", 60f, "gunProjectileVelocity", 40f,
            "gunProjectileDrop", 0.2f, "gunProjectileSpreadHip", 0.5f, "decayRateInUseOutside", 0.002f);
        // Cartridge is a stackable crafting material without condition, weighing 0.02 each. It
        // must exist before Rifle, which names it as gunAmmoRequirement.
        Cartridge = Item("ammo_rifle", ItemType.Crafting, Category.Craft, "itemCraftingClass", EquipmentItem.CraftingSubType.Material,
            "weight", 0.02f, "stackable", true, "hasCondition", false);
        // Compared with the bow, the rifle has a magazine of five instead of one, range 150
        // instead of 60, velocity 300 instead of 40 and drop 0.05 instead of 0.2.
        Rifle = Item("rifle", ItemType.Equipable, Category.Tool, "itemEquipableClass", EquipmentItem.EquipableType.Ranged, "canEquip", true,
            "equipmentSlotId", "slot_tool", "weight", 3.5f, "animatorClass", 5, "gunAmmoRequirement", Cartridge, "gunAmmoMagazineSize", 5,
            "gunProjectileDamage", 0.8f, "gunProjectileRange", 150f, "gunProjectileVelocity", 300f, "gunProjectileDrop", 0.05f,
            "gunProjectileSpreadHip", 0.5f, "decayRateInUseOutside", 0.002f);
        // Cartridge goes into the list between Bow and Rifle, which follows the order they were
        // created in.
        Items.Items.AddRange(new[] { Spear, Bow, Cartridge, Rifle });

        // Archery: a novice's shot hits for 80% and costs a tenth of the stamina; two hits make a level, whose shots hit full and cost less.
        SkillArchery = Kit.Data<Skill>("skill_archery", "skillId", "skill_archery", "skillName", "Archery", "skillNameLocaleId", "skill_archery",
            "skillDescriptionLocaleId", "skill_archery_description",
            "skillEffectsList", new List<SkillEffect> { ArcheryEffect(ArcheryDamage, 1f), ArcheryEffect(ArcheryStamina, 1f), ArcheryEffect(ArcheryAimTime, 1f) },
            "skillLevelsList", new List<SkillLevelRange> { ArcheryLevel(1, 2, 0.8f, -0.1f), ArcheryLevel(2, 5, 1f, -0.05f) });
        // The id and the locale id are both wellbeing_hunt, which is also the key of a row in the
        // string table below.
        KillWellbeing = Kit.Data<WellbeingAction>("wellbeing_hunt", "id", "wellbeing_hunt", "nameLocaleStringId", "wellbeing_hunt", "value", 0.05f);
        Wellbeing.Contents.Add(KillWellbeing);

        // Each call creates its own clips and prefabs, so the three surfaces share no assets. For
        // example, Rock yields the asset "Rock Surface", surfaceName "rock" and clips such as
        // "footstep_rock".
        RockSurface = Surface("Rock", "rock");
        FleshSurface = Surface("Flesh", "flesh");
        GroundSurface = Surface("Ground", "ground");
        // Rows are id, English and German. The bracketed $...$ tokens are ids of input actions
        // declared in GameStart.Actions. For example, ui_more in the rifle's reload hint is bound
        // to R in GameStart.Bindings.
        AddStringTable("weapons", new string[,]
        {
            { "item_spear", "Spear", "Speer" }, { "item_bow", "Bow", "Bogen" }, { "item_rifle", "Rifle", "Gewehr" }, { "item_ammo_rifle", "Rifle cartridge", "Gewehrpatrone" },
            { "skill_archery", "Archery", "Bogenschießen" }, { "skill_archery_description", "Shooting a bow", "Mit dem Bogen schießen" },
            { "wellbeing_hunt", "A successful hunt", "Eine erfolgreiche Jagd" }, { "entity_rock", "Rock", "Fels" },
            { "ui_hud_melee_hints", "[$interaction_item_action_1$] Strike  [$interaction_item_action_2$] Aim a throw", "[$interaction_item_action_1$] Zuschlagen  [$interaction_item_action_2$] Wurf zielen" },
            { "ui_hud_bow_hints", "[$interaction_item_action_2$] Draw  [$interaction_item_action_1$] Shoot", "[$interaction_item_action_2$] Spannen  [$interaction_item_action_1$] Schießen" },
            { "ui_hud_rifle_hints", "[$interaction_item_action_2$] Aim  [$interaction_item_action_1$] Shoot  [$ui_more$] Reload", "[$interaction_item_action_2$] Zielen  [$interaction_item_action_1$] Schießen  [$ui_more$] Nachladen" },
            { "ui_hud_hold_breath", "[$ui_skip$] Hold breath", "[$ui_skip$] Atem anhalten" },
        });
    }

    /// <summary>
    /// Builds one SkillEffect from an id and a value. ArcheryEffect(ArcheryDamage, 0.8f) gives
    /// effectId "bow_damage" with effectValue 0.8.
    /// </summary>
    private static SkillEffect ArcheryEffect(string id, float value) => Kit.Set(new SkillEffect(), "effectId", id, "effectValue", value);

    /// <summary>
    /// Builds one level range from a starting level, the points to the next level, and the damage
    /// and stamina values; aim time is always 1. ArcheryLevel(2, 5, 1f, -0.05f) gives level 2, five
    /// points to level up, and effects bow_damage 1, bow_stamina -0.05 and bow_aimtime 1.
    /// </summary>
    private static SkillLevelRange ArcheryLevel(int start, int points, float damage, float stamina)
    {
        return Kit.Set(new SkillLevelRange(), "skillStartingLevel", start, "skillPointsToLevelUp", points, "skillLevelEffects",
            new List<SkillEffect> { ArcheryEffect(ArcheryDamage, damage), ArcheryEffect(ArcheryStamina, stamina), ArcheryEffect(ArcheryAimTime, 1f) });
    }

    // What a step or a hit on it sounds and looks like: a walking and a running step's clip, a blade's and a projectile's clip and particles (blank placeholders).
    private static HardSurfaceDescriptor Surface(string name, string id)
    {
        // AudioClip.Create gets a name, 4410 samples, 1 channel, 44100 Hz and no streaming, so
        // each clip is 0.1 s of mono (4410 / 44100). Each particle prefab gets only a
        // ParticleSystem component.
        return Kit.Data<HardSurfaceDescriptor>(name + " Surface", "surfaceName", id, "footstepsClips", new List<AudioClip> { AudioClip.Create("footstep_" + id, 4410, 1, 44100, false) },
            "runstepClips", new List<AudioClip> { AudioClip.Create("runstep_" + id, 4410, 1, 44100, false) },
            "meleeHitAudioclip", AudioClip.Create("melee_hit_" + id, 4410, 1, 44100, false), "meleeHitParticle", EngineHost.Prefab("MeleeHit_" + id, x => x.AddComponent<ParticleSystem>()),
            "projectileHitAudioclip", AudioClip.Create("projectile_hit_" + id, 4410, 1, 44100, false),
            "projectileHitParticle", EngineHost.Prefab("ProjectileHit_" + id, x => x.AddComponent<ParticleSystem>()));
    }
}
