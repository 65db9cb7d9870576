/*
 * Defines the inventory's item and affliction records, a tool bundle, a wear override and a string
 * table, and stores each in a static property with a private setter. CreateInventoryPart builds
 * them in dependency order: the food poisoning risk comes first because two foods point at it,
 * then the items. Each item is made through Item, so it starts from shared defaults before its own
 * field pairs are applied. The new items and the affliction are then appended to the Items and
 * Afflictions bundles from GameDataSurvivor.cs, so those bundles must already exist when it runs.
 */
using System.Collections.Generic;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Health;
using UnityEngine;
using ItemType = MelleLio.Game.Survivor.Equipment.EquipmentItem.ItemType;
using Category = MelleLio.Game.Survivor.Equipment.EquipmentItem.BackpackCategory;

// The inventory's data: a drink with its residue, raw fish, a poisonous mushroom, a hatchet, a parka, a wool hat, a snare blueprint
// and the notes that teach it, the food poisoning risk they bring, the look of an item lying in the world, and the strings.
public static partial class GameData
{
    /// <summary>
    /// Loaded by name through EngineHost.Prefab rather than built with Kit, and it is not added to
    /// any bundle.
    /// </summary>
    public static GameObject ItemVisual { get; private set; }
    public static EquipmentItem Soda { get; private set; }
    public static EquipmentItem CanEmpty { get; private set; }
    public static EquipmentItem FishRaw { get; private set; }
    public static EquipmentItem Mushroom { get; private set; }
    public static EquipmentItem Hatchet { get; private set; }
    public static EquipmentItem Parka { get; private set; }
    public static EquipmentItem HatWool { get; private set; }
    public static EquipmentItem BlueprintSnare { get; private set; }
    public static EquipmentItem SnareNotes { get; private set; }
    public static EquipmentItem Kindling { get; private set; }
    public static EquipmentItem HeavyRock { get; private set; }
    public static EquipmentItemBundle ChoppingTools { get; private set; }
    public static EquipmentItemDecayOverrideBundle ChoppingWear { get; private set; }
    /// <summary>
    /// Three references lead to this one record: FishRaw in its raw state, FishRaw in its decayed
    /// state, and Mushroom as its poison.
    /// </summary>
    public static Affliction FoodPoisoningRisk { get; private set; }

    static partial void CreateInventoryPart()
    {
        ItemVisual = EngineHost.Prefab("ItemVisual");
        // This record is built with Kit.Data directly rather than through Item, so every list
        // field is given explicitly as an empty list. FrostbiteRisk in CreateSurvivor follows the
        // same pattern, but it has no description id and adds an hourly risk increase.
        FoodPoisoningRisk = Kit.Data<Affliction>("risk_foodpoisoning", "id", "risk_foodpoisoning", "kind", Affliction.afflictionType.risk,
            "actionsDatabase", Actions, "difficultyToggle", PropAfflictions, "uiNameStringLocaleId", "affliction_risk_foodpoisoning",
            "uiDescriptionStringLocaleId", "affliction_risk_foodpoisoning_description",
            "triggerBlockingAffliction", new List<Affliction>(), "treatment", new List<AfflictionTreatment>(),
            "statModifiers", new List<StatModifier>(), "riskDiscardAfflictions", new List<Affliction>(),
            "equipmentImmunityList", new List<Affliction.EquipmentImmunity>());
        // Afflictions is set in CreateSurvivor. If this ran before that, the property would still
        // be null and this line would throw a NullReferenceException.
        Afflictions.Contents.Add(FoodPoisoningRisk);

        // It is created before Soda and Hatchet because both hold a reference to it: Soda as its
        // residue and Hatchet as its salvage result. Moving it lower would store null in those
        // fields on the first run.
        CanEmpty = Item("can_empty", ItemType.Crafting, Category.Craft, "itemCraftingClass", EquipmentItem.CraftingSubType.Material, "weight", 0.05f, "stackable", true);
        Soda = Item("drink_soda", ItemType.Consumable, Category.Food, "itemConsumableClass", EquipmentItem.ConsumableSubType.Drink,
            "weight", 0.35f, "weightRandomMax", 0.35f, "hydrationRestore", 0.25f, "caloriesRestore", 0.05f, "energyRestore", 0.02f,
            "residue", CanEmpty, "decayRatePassiveOutside", 2000f);
        // The fish has three name strings. item_fish_raw comes from Item's default and reads
        // "Cooked fish", item_fish_raw_raw is used for the raw state, and item_fish_raw_spoiled is
        // used once it has decayed. Eating it raw or decayed carries FoodPoisoningRisk, and
        // calories drop from 0.4 to 0.1 when raw and to 0.05 when decayed.
        FishRaw = Item("fish_raw", ItemType.Consumable, Category.Food, "itemConsumableClass", EquipmentItem.ConsumableSubType.Food,
            "weight", 0.8f, "weightRandomMax", 0.8f, "caloriesRestore", 0.4f, "foodAllowRawStats", true, "foodRawCookingTreshold", 1f,
            "foodRawCalorieRestore", 0.1f, "foodRawHoursToDecay", 24f, "foodRawInfectionRisk", FoodPoisoningRisk, "foodRawNameString", "item_fish_raw_raw",
            "foodAllowDecayedStats", true, "foodDecayedConditionTreshold", 0.1f, "foodDecayedCalorieRestore", 0.05f, "foodDecayedWellbeing", -0.1f,
            "foodDecayedInfectionRisk", FoodPoisoningRisk, "foodDecayedNameString", "item_fish_raw_spoiled", "decayRatePassiveOutside", 48f,
            "hasScent", true, "scentValue", 0.4f);
        // The mushroom is poisonous with FoodPoisoningRisk as its affliction, so the same risk
        // record that FishRaw uses also comes from this item.
        Mushroom = Item("mushroom_red", ItemType.Consumable, Category.Food, "itemConsumableClass", EquipmentItem.ConsumableSubType.Food,
            "weight", 0.1f, "weightRandomMax", 0.1f, "caloriesRestore", 0.05f, "poisonous", true, "poisonousAffliction", FoodPoisoningRisk,
            "decayRatePassiveOutside", 72f, "stackable", true);
        // Its animatorClass of 2 sets it apart from the knife's 1 in CreateItems. It starts with
        // 0.9 in both components of startingCondition, and salvaging it yields one CanEmpty.
        Hatchet = Item("hatchet", ItemType.Equipable, Category.Tool, "itemEquipableClass", EquipmentItem.EquipableType.Tool,
            "canEquip", true, "equipmentSlotId", "slot_tool", "weight", 1.2f, "animatorClass", 2, "decayRateInUseOutside", 0.25f,
            "startingCondition", new Vector2(0.9f, 0.9f), "salvagingPossible", true,
            "salvagingResults", new List<EquipmentItemStack> { new EquipmentItemStack(CanEmpty, 1) });
        // Like Jacket in CreateItems, it uses Category.Craft and the slot_torso slot, with a
        // coldProofness of 5 against the jacket's 3.
        Parka = Item("parka", ItemType.Equipable, Category.Craft, "itemEquipableClass", EquipmentItem.EquipableType.Clothing,
            "canEquip", true, "equipmentSlotId", "slot_torso", "coldProofness", 5f, "protectionBonus", 0.05f, "weight", 2.5f,
            "decayRateInUseOutside", 0.5f, "startingCondition", new Vector2(0.8f, 0.8f), "hasWetness", true);
        HatWool = Item("hat_wool", ItemType.Equipable, Category.Craft, "itemEquipableClass", EquipmentItem.EquipableType.Clothing,
            "canEquip", true, "equipmentSlotId", "slot_head", "coldProofness", 1f, "weight", 0.2f, "startingCondition", new Vector2(1f, 1f));
        // SnareNotes lists this blueprint in its blueprintsYield, which is why it has to be
        // created before the notes.
        BlueprintSnare = Item("blueprint_snare", ItemType.Crafting, Category.Hidden, "itemCraftingClass", EquipmentItem.CraftingSubType.Blueprint,
            "hasCondition", false, "dropable", false);
        // Item applies this blueprintsYield pair through Kit.Set after its own default empty list,
        // so the field ends up holding a list with BlueprintSnare.
        SnareNotes = Item("notes_snare", ItemType.Generic, Category.Hidden, "hasCondition", false, "dropable", false,
            "blueprintsYield", new List<EquipmentItem> { BlueprintSnare });
        Kindling = Item("kindling", ItemType.Crafting, Category.Craft, "itemCraftingClass", EquipmentItem.CraftingSubType.Tinder,
            "weight", 0.2f, "stackable", true, "hasCondition", false);
        // At a weight of 19 it is by far the heaviest item here. It is also the only one that sets
        // a backpack size, taking a 2 by 2 area.
        HeavyRock = Item("rock_heavy", ItemType.Crafting, Category.Craft, "itemCraftingClass", EquipmentItem.CraftingSubType.Material,
            "weight", 19f, "hasCondition", false, "backpackSizeX", 2, "backpackSizeY", 2);
        // Appends these eleven items to the bundle that CreateItems started with five.
        // BlueprintSnare and SnareNotes are added too, even though their category is Hidden.
        Items.Items.AddRange(new[] { Soda, CanEmpty, FishRaw, Mushroom, Hatchet, Parka, HatWool, BlueprintSnare, SnareNotes, Kindling, HeavyRock });
        // Chopping a stump takes the hatchet, and wears it far more than its everyday use.
        ChoppingTools = Kit.Data<EquipmentItemBundle>("Chopping Tools", "items", new List<EquipmentItem> { Hatchet });
        // While chopping, the override sets the hatchet's active decay to 0.6, against 0.25 from
        // its own decayRateInUseOutside. That is 2.4 times as much.
        ChoppingWear = Kit.Data<EquipmentItemDecayOverrideBundle>("Chopping Wear", "decayOverrides", new List<EquipmentItemDecayOverride>
        {
            new EquipmentItemDecayOverride { equipmentItem = Hatchet, overrideDecayActive = true, decayActive = 0.6f },
        });

        // Rows are id, English, German. AddTable later reads column 2 for locales whose identifier
        // starts with "de" and column 1 for all others. The table is only queued here; it reaches
        // a schema when AddStrings runs afterwards.
        AddStringTable("inventory", new string[,]
        {
            { "item_drink_soda", "Soda", "Limonade" },
            { "item_can_empty", "Empty can", "Leere Dose" },
            { "item_fish_raw", "Cooked fish", "Gebratener Fisch" },
            { "item_fish_raw_raw", "Raw fish", "Roher Fisch" },
            { "item_fish_raw_spoiled", "Spoiled fish", "Verdorbener Fisch" },
            { "item_mushroom_red", "Red mushroom", "Roter Pilz" },
            { "item_hatchet", "Hatchet", "Beil" },
            { "item_parka", "Parka", "Parka" },
            { "item_hat_wool", "Wool hat", "Wollmütze" },
            { "item_blueprint_snare", "Snare blueprint", "Bauplan: Schlinge" },
            { "item_notes_snare", "Trapper's notes", "Notizen des Fallenstellers" },
            { "affliction_risk_foodpoisoning", "Food poisoning risk", "Risiko: Lebensmittelvergiftung" },
            { "affliction_risk_foodpoisoning_description", "Something eaten may have been bad: it can turn into food poisoning.",
                "Etwas Gegessenes war vielleicht schlecht: daraus kann eine Lebensmittelvergiftung werden." },
            { "ui_hud_notification_consumed", "{0} consumed", "{0} verzehrt" },
            { "ui_hud_notification_used", "{0} used", "{0} benutzt" },
            { "Inventory Full", "Inventory full", "Inventar voll" },
            { "ui_inventory_tool", "Tools", "Werkzeuge" },
            { "ui_inventory_food", "Food", "Essen" },
            { "ui_inventory_firstaid", "First aid", "Erste Hilfe" },
            { "ui_inventory_craft", "Materials", "Material" },
            { "ui_inventory_tool_hint", "Knives, hatchets and what else is held in hand", "Messer, Beile und was sonst in der Hand gehalten wird" },
            { "ui_inventory_food_hint", "What is eaten and drunk", "Was gegessen und getrunken wird" },
            { "ui_inventory_firstaid_hint", "Bandages and medicine", "Verbände und Arznei" },
            { "ui_inventory_craft_hint", "What fires, crafts and mending take", "Was Feuer, Handwerk und Flicken brauchen" },
            { "ui_inventory_drop", "Drop here", "Hier ablegen" },
            { "ui_context_eat", "Consume", "Verzehren" },
            { "ui_context_harvest", "Salvage", "Zerlegen" },
            { "ui_context_destroy", "Destroy", "Zerstören" },
            { "ui_context_cancel", "Cancel", "Abbrechen" },
            { "ui_context_effects_decay_format", "Spoils in {0}d {1}h {2}m", "Verdirbt in {0}T {1}h {2}m" },
            { "ui_cloth_shred", "Shred", "Zerreißen" },
            { "ui_cloth_drop", "Drop", "Ablegen" },
            { "ui_cloth_destroy", "Destroy", "Zerstören" },
            { "ui_hud_item_hints", "[LMB] Use", "[LMT] Benutzen" },
            { "ui_hud_item_worn", "Worn out", "Abgenutzt" },
            { "ui_hud_carryformat", "Carrying a log: {0} to drop it", "Trägt ein Holzscheit: {0} zum Ablegen" },
            { "ui_ping_freezing", "Freezing", "Frierend" },
            { "ui_ping_fever", "Fever", "Fieber" },
            { "ui_ping_affliction", "Afflicted", "Leidend" },
            { "entity_busyhands", "Hands busy", "Hände belegt" },
            { "item_kindling", "Kindling", "Anzündholz" },
            { "item_rock_heavy", "Heavy rock", "Schwerer Stein" },
            { "entity_stump", "Stump", "Baumstumpf" },
            { "entity_chop", "Chop", "Hacken" },
            { "entity_needs_hatchet", "Needs a hatchet in hand", "Braucht ein Beil in der Hand" },
            { "entity_take", "Take", "Nehmen" },
            { "entity_wear", "Wear", "Anziehen" },
        });
        CreateToolsPart();
    }
}
