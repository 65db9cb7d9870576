using System.Collections.Generic;
using UnityEngine;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Skills;
using ItemType = MelleLio.Game.Survivor.Equipment.EquipmentItem.ItemType;
using Category = MelleLio.Game.Survivor.Equipment.EquipmentItem.BackpackCategory;

// The wildlife's data: what a carcass yields (meat, hide), the loot the island's spots hand out, and the difficulty properties the
// animals and hazards read.
public static partial class GameData
{
    public const string PropAnimalDepletion = "wildlife_depletion";
    public const string PropPredators = "wildlife_predators";
    public const string PropHazards = "general_hazards";
    public const string PropAIBehaviour = "wildlife_behaviour";
    public const string PropAITemperament = "wildlife_temperament";
    public const string PropLootChance = "loot_spawn_chance";

    public static EquipmentItem WildMeat { get; private set; }
    public static EquipmentItem WildHide { get; private set; }
    public static EquipmentItem WildArrow { get; private set; }
    public static EquipmentItem BearSpray { get; private set; }
    public static Skill SkillHarvesting { get; private set; }
    public static DialogueClip ButcherLine { get; private set; }

    static partial void CreateWildlifePart()
    {
        WildMeat = Wild("meat_deer", ItemType.Consumable, Category.Food, "itemConsumableClass", EquipmentItem.ConsumableSubType.Food,
            "weight", 0.5f, "weightRandomMax", 0.5f, "stackable", true, "caloriesRestore", 0.4f, "hasScent", true, "scentValue", 0.5f);
        WildHide = Wild("hide_deer", ItemType.Crafting, Category.Craft, "itemCraftingClass", EquipmentItem.CraftingSubType.Material, "weight", 1f, "hasCondition", false);
        WildArrow = Wild("arrow_wood", ItemType.Crafting, Category.Craft, "itemCraftingClass", EquipmentItem.CraftingSubType.Material, "weight", 0.05f, "stackable", true);
        BearSpray = Wild("spray_bear", ItemType.Equipable, Category.Tool, "itemEquipableClass", EquipmentItem.EquipableType.Tool,
            "canEquip", true, "equipmentSlotId", "slot_tool", "weight", 0.3f, "decayRateInUseOutside", 0.002f);
        // Level 1 needs 3 harvests to level up; a level-2 butcher cuts one more piece of meat.
        SkillHarvesting = Kit.Data<Skill>("skill_harvesting", "skillId", "skill_harvesting", "skillName", "Harvesting",
            "skillNameLocaleId", "skill_harvesting", "skillDescriptionLocaleId", "skill_harvesting_description",
            "skillEffectsList", new List<SkillEffect> { Kit.Set(new SkillEffect(), "effectId", "meat") },
            "skillLevelsList", new List<SkillLevelRange> { HarvestLevel(1, 3, 0f), HarvestLevel(2, 5, 1f) });
        ButcherLine = Kit.Data<DialogueClip>("dialogue_butcher");
        CreateFishingPart();
        AddStringTable("wildlife", new string[,]
        {
            { "entity_carcass", "Carcass", "Kadaver" }, { "entity_carcass_no_tool", "Needs a knife", "Braucht ein Messer" },
            { "entity_snare", "Snare", "Schlinge" }, { "slot_lure", "Bait", "Köder" }, { "entity_trap_used", "Something is caught", "Etwas hat sich verfangen" },
            { "item_meat_deer", "Venison", "Hirschfleisch" }, { "item_hide_deer", "Deer hide", "Hirschfell" }, { "item_arrow_wood", "Wooden arrow", "Holzpfeil" },
            { "item_spray_bear", "Bear spray", "Bärenspray" }, { "skill_harvesting", "Harvesting", "Zerlegen" }, { "skill_harvesting_description", "Butchering carcasses", "Kadaver zerlegen" },
        });
        // Animals come back sooner on easy; predators and hazards only on hard.
        AddProp(PropAnimalDepletion, false, 0.5f, 1f);
        AddProp(PropPredators, true, 0f, 1f);
        AddProp(PropHazards, true, 0f, 1f);
        // The animals' behaviour (1 as the agent is set, 2 cautious) and temperament (1 as set, 0 coward); the hut shelf's chance to be stocked.
        AddProp(PropAIBehaviour, false, 2f, 1f);
        AddProp(PropAITemperament, false, 0f, 1f);
        AddProp(PropLootChance, false, 1f, 1f);
    }

    private static SkillLevelRange HarvestLevel(int start, int points, float meat)
    {
        return Kit.Set(new SkillLevelRange(), "skillStartingLevel", start, "skillPointsToLevelUp", points, "skillLevelEffects",
            new List<SkillEffect> { Kit.Set(new SkillEffect(), "effectId", "meat", "effectValue", meat) });
    }

    private static EquipmentItem Wild(string id, ItemType type, Category category, params object[] fieldsAndValues)
    {
        EquipmentItem item = Items.Items.Find(x => x != null && x.Id == id);
        if (item == null)
        {
            item = Item(id, type, category, fieldsAndValues);
            // How it looks lying in the world.
            Kit.Set(item, "prefabWorldspace", new List<GameObject> { EngineHost.Prefab(id, x => x.AddComponent<MeshRenderer>()) });
            Items.Items.Add(item);
        }
        return item;
    }

    // A difficulty property added to the defaults and to each profile: easy's value, then hard's (custom takes hard's).
    private static void AddProp(string id, bool toggle, float easy, float hard)
    {
        Difficulties.DifficultyProps.Add(Prop(id, toggle, hard));
        foreach (var profile in Difficulties.DifficultyProfiles)
        {
            profile.DifficultyProps.Add(Prop(id, toggle, profile.name == "Difficulty easy" ? easy : hard));
        }
    }
}
