/*
 * Builds the survivor's core records: five health stats and their bundle, the action and wellbeing
 * bundles, a frostbite risk, the base item bundle, the crafting and building bundles, and two
 * quests. Item, Stat, Quest and Objective are helpers that fill in common defaults, derive string
 * ids from the record id, and then apply the caller's field and value pairs through Kit.
 * CreateSurvivor and CreateItems must run before CreateInventoryPart, which reads Actions and
 * appends to Afflictions and Items.
 */
using System.Collections.Generic;
using MelleLio.Game.Survivor.Building;
using MelleLio.Game.Survivor.Crafting;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Health;
using Action = MelleLio.Game.Survivor.Health.Action;
using ItemType = MelleLio.Game.Survivor.Equipment.EquipmentItem.ItemType;
using Category = MelleLio.Game.Survivor.Equipment.EquipmentItem.BackpackCategory;

// The survivor's data: health stats, actions, afflictions, items, recipes and quests.
public static partial class GameData
{
    public static StatBundle Stats { get; private set; }
    public static Stat Health { get; private set; }
    public static Stat Energy { get; private set; }
    public static Stat Warmth { get; private set; }
    public static Stat Hunger { get; private set; }
    public static Stat Thirst { get; private set; }
    public static ActionBundle Actions { get; private set; }
    public static AfflictionBundle Afflictions { get; private set; }
    public static Affliction FrostbiteRisk { get; private set; }
    public static WellbeingActionBundle Wellbeing { get; private set; }

    public static EquipmentItemBundle Items { get; private set; }
    public static EquipmentItem IslandMap { get; private set; }
    public static EquipmentItem Jacket { get; private set; }
    public static EquipmentItem Knife { get; private set; }
    public static EquipmentItem Beans { get; private set; }
    public static EquipmentItem Matches { get; private set; }
    public static CraftingBundle Crafts { get; private set; }
    public static BuildingBundle Builds { get; private set; }

    public static List<Quest> Quests { get; private set; }
    public static Quest QuestTutorial { get; private set; }
    public static Quest QuestShelter { get; private set; }

    private static void CreateSurvivor()
    {
        // Every stat caps at 1, and only energy, hunger and thirst have a nonzero gain. Thirst
        // starts at 0.8 with a gain of -0.08, which is ten gain steps from zero. Hunger starts at
        // 0.8 with a gain of -0.05, which takes sixteen.
        Health = Stat("health", 1f, 0f);
        Energy = Stat("energy", 1f, -0.04f);
        Warmth = Stat("warmth", 1f, 0f);
        Hunger = Stat("hunger", 0.8f, -0.05f);
        Thirst = Stat("thirst", 0.8f, -0.08f);
        Stats = Kit.Data<StatBundle>("Survivor Stats", "contents", new List<Stat> { Health, Energy, Warmth, Hunger, Thirst });
        Actions = Kit.Data<ActionBundle>("Survivor Actions");
        Wellbeing = Kit.Data<WellbeingActionBundle>("Survivor Wellbeing");
        // Created before Afflictions because the bundle's list is built around it. Actions must
        // already exist, since the risk stores it as its actionsDatabase.
        FrostbiteRisk = Kit.Data<Affliction>("risk_frostbite", "id", "risk_frostbite", "kind", Affliction.afflictionType.risk,
            "actionsDatabase", Actions, "difficultyToggle", PropAfflictions, "uiNameStringLocaleId", "affliction_risk_frostbite",
            "riskLevelIncreaseHourly", 0.1f, "triggerBlockingAffliction", new List<Affliction>(), "treatment", new List<AfflictionTreatment>(),
            "statModifiers", new List<StatModifier>(), "riskDiscardAfflictions", new List<Affliction>(),
            "equipmentImmunityList", new List<Affliction.EquipmentImmunity>());
        Afflictions = Kit.Data<AfflictionBundle>("Survivor Afflictions", "contents", new List<Affliction> { FrostbiteRisk });
    }

    /// <summary>
    /// The name string id is derived by prefix, so "health" reads "stat_health", and the states
    /// list starts empty.
    /// </summary>
    private static Stat Stat(string id, float value, float gainPerHour)
    {
        return Kit.Data<Stat>(id, "id", id, "uiNameStringLocaleId", "stat_" + id, "defaultMaxCapValue", 1f, "defaultValue", value,
            "defaultValueGain", gainPerHour, "states", new List<StatState>());
    }

    private static void CreateItems()
    {
        IslandMap = Item("map_island", ItemType.Generic, Category.Hidden, "hasCondition", false);
        Jacket = Item("jacket_wool", ItemType.Equipable, Category.Craft, "itemEquipableClass", EquipmentItem.EquipableType.Clothing,
            "canEquip", true, "equipmentSlotId", "slot_torso", "coldProofness", 3f, "sprintBonus", -0.1f, "weight", 1.5f, "decayRateInUseOutside", 0.0005f, "hasWetness", true);
        Knife = Item("knife_hunting", ItemType.Equipable, Category.Tool, "itemEquipableClass", EquipmentItem.EquipableType.Tool,
            "canEquip", true, "equipmentSlotId", "slot_tool", "weight", 0.3f, "animatorClass", 1, "decayRateInUseOutside", 0.002f);
        Beans = Item("food_beans", ItemType.Consumable, Category.Food, "itemConsumableClass", EquipmentItem.ConsumableSubType.Food,
            "weight", 0.4f, "weightRandomMax", 0.4f, "stackable", true, "caloriesRestore", 0.3f, "decayRatePassiveOutside", 720f);
        Matches = Item("matches", ItemType.Crafting, Category.Craft, "itemCraftingClass", EquipmentItem.CraftingSubType.Tinder,
            "weight", 0.05f, "stackable", true, "hasCondition", false);
        // The bundle starts with these five items; GameDataInventory.cs later appends more to its
        // Items list.
        Items = Kit.Data<EquipmentItemBundle>("Item Database", "items", new List<EquipmentItem> { IslandMap, Jacket, Knife, Beans, Matches });
        Crafts = Kit.Data<CraftingBundle>("Crafting Recipes");
        Builds = Kit.Data<BuildingBundle>("Building Recipes");
    }

    /// <summary>
    /// Kit.Set applies the caller's pairs after the defaults here, so a defaulted field named
    /// again, such as SnareNotes' blueprintsYield, is set after its empty list. The name string id
    /// is "item_" plus the id, so "fish_raw" reads "item_fish_raw".
    /// </summary>
    private static EquipmentItem Item(string id, ItemType type, Category category, params object[] fieldsAndValues)
    {
        EquipmentItem item = Kit.Data<EquipmentItem>(id, "id", id, "name", id, "itemClass", type, "backpackDisplayCategory", category,
            "uiNameStringLocaleId", "item_" + id, "blueprintsYield", new List<EquipmentItem>(), "multiItemYields", new List<EquipmentItemStack>());
        return Kit.Set(item, fieldsAndValues);
    }

    // The starting quests: the tutorial one (only with the tutorial on) and finding a shelter to sleep in.
    private static void CreateQuests()
    {
        // Each objective id doubles as its description string id. Through Quest, "q_tutorial"
        // yields "q_tutorial_name" and "q_tutorial_description", matching rows in Strings.
        QuestTutorial = Quest("q_tutorial", Objective("q_tutorial_wait", QuestObjective.ObjectiveType.WaitTime, "waitHours", 1));
        QuestShelter = Quest("q_shelter", Objective("q_shelter_sleep", QuestObjective.ObjectiveType.ActionTrigger, "triggerId", "sleep"));
        Quests = new List<Quest> { QuestTutorial, QuestShelter };
    }

    private static Quest Quest(string id, QuestObjective objective)
    {
        Quest quest = Kit.Data<Quest>(id, "questId", id, "uiQuestNameStringLocaleId", id + "_name", "uiQuestDescriptionStringLocaleId", id + "_description",
            "itemsDependency", new List<EquipmentItemStack>(), "questsDependency", new List<Quest>(), "locationsDependency", new List<string>(),
            "objectives", new List<QuestObjective> { objective });
        // The objective has to exist before the quest that lists it, so its back reference can
        // only be set afterwards; without this line, parentQuest stays unset.
        Kit.SetMember(objective, "parentQuest", quest);
        return quest;
    }

    /// <summary>
    /// Takes exactly one kind-specific pair, such as waitHours 1 or triggerId "sleep", and fills
    /// the remaining fields with empty strings and lists.
    /// </summary>
    private static QuestObjective Objective(string id, QuestObjective.ObjectiveType kind, string field, object value)
    {
        return Kit.Data<QuestObjective>(id, "objectiveId", id, "uiObjectiveDescriptionStringLocaleId", id, "objectiveKind", kind, field, value,
            "requiredLocationRevealed", "", "onStartEvents", new List<string>(), "objectivePings", new List<QuestObjective.QuestObjectivePing>(),
            "lootRequirement", new List<EquipmentItemStack>());
    }
}
