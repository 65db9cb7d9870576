/*
 * Builds the interactables' data in CreateInteractablesPart: a fire prop, items, a tea cooking
 * recipe, dialogue clips, a shelter volume profile, wellbeing actions, three skills and a
 * feather-stick recipe, then the string table. Items go through Own, which returns an item already
 * in the database under the same id and builds and adds one only when none is found. This part
 * also changes items it does not create: Jacket, Knife and Matches get fields set on them
 * directly, so they must exist before it runs.
 */
using System.Collections.Generic;
using MelleLio.Engine.Environment;
using MelleLio.Game.Mechanics.Interactables;
using UnityEngine;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Health;
using MelleLio.Game.Survivor.Skills;
using ItemType = MelleLio.Game.Survivor.Equipment.EquipmentItem.ItemType;
using Category = MelleLio.Game.Survivor.Equipment.EquipmentItem.BackpackCategory;

// The world interactables' data: water and its bottle, fuel, tinder, a key, berries, a keepsake, a throwing stone, the camp's
// shelter volume profile and the toy's wellbeing effect.
public static partial class GameData
{
    /// <summary>
    /// Setters are private, so only GameData assigns these; each stays null until
    /// CreateInteractablesPart has run.
    /// </summary>
    public static EquipmentItem Water { get; private set; }
    public static EquipmentItem Bottle { get; private set; }
    public static EquipmentItem WoodLog { get; private set; }
    public static EquipmentItem Sticks { get; private set; }
    public static EquipmentItem Tinder { get; private set; }
    public static EquipmentItem ShedKey { get; private set; }
    public static EquipmentItem Berries { get; private set; }
    public static EquipmentItem Keepsake { get; private set; }
    public static EquipmentItem ThrowingStone { get; private set; }
    public static EquipmentItem Pot { get; private set; }
    public static EquipmentItem Hide { get; private set; }
    public static EquipmentItem Whetstone { get; private set; }
    public static EquipmentItem Torch { get; private set; }
    public static EquipmentItem MeatRaw { get; private set; }
    public static EquipmentItem TeaHerb { get; private set; }
    public static EquipmentItem Tea { get; private set; }
    public static List<CookingSpotRecipe> CookingRecipes { get; private set; }
    public static DialogueClip Mutter { get; private set; }
    public static DialogueClip LockedLine { get; private set; }
    public static Skill SkillCooking { get; private set; }
    public static Skill SkillCarpentry { get; private set; }
    public static MelleLio.Game.Survivor.Crafting.CraftingRecipe RecipeFeatherSticks { get; private set; }
    /// <summary>
    /// Effect ids shared by value between the skills below and any code that reads their effect
    /// values.
    /// </summary>
    public const string SkillCookTime = "cook_time";
    public const string SkillBurnTime = "burn_time";
    public static EnvironmentTempVolumeProfile ShelterVolume { get; private set; }
    public static WellbeingAction ToyJoy { get; private set; }
    public static WellbeingAction GoodSleep { get; private set; }
    public static Skill SkillFirestarting { get; private set; }
    public const string SkillFireWear = "fire_starter_wear";
    public const string SkillFireStamina = "fire_stamina";
    public const string PropFireInstantHeat = "fire_instant_heat";

    static partial void CreateInteractablesPart()
    {
        // A lit fire brings a shelter's volume to its full heat at once on easy, gradually on hard.
        AddProp(PropFireInstantHeat, true, 1f, 0f);
        // Bottle is made first so that Water's allowedContainers can hold it.
        Bottle = Own("bottle_metal", ItemType.Generic, Category.Craft, "weight", 0.3f, "decayRateInUseOutside", 0.01f);
        // Water is raw (unsafe) until boiled over a fire; a pot over the fire melts snow into it.
        Water = Own("water", ItemType.Consumable, Category.Food, "itemConsumableClass", EquipmentItem.ConsumableSubType.Drink,
            "weight", 0.5f, "weightRandomMax", 0.5f, "hydrationRestore", 0.25f, "hasCondition", false,
            "allowCooking", true, "foodAllowRawStats", true, "foodRawCookingTreshold", 0.5f, "foodRawHydration", 0.2f, "cookingTimePerSub", 4);
        Pot = Own("cooking_pot_tin", ItemType.Generic, Category.Craft, "weight", 0.6f, "hasCondition", false, "prefabWorldspace", new List<GameObject> { null });
        // Assigned directly, so it takes effect both when Own built Water here and when Own
        // returned an existing Water whose fields it leaves untouched.
        Water.allowedContainers = new List<EquipmentItem> { Bottle };
        // Raw stats and burned stats are both allowed here, with thresholds of 0.5 and 0.95 on the
        // cooking value.
        MeatRaw = Own("meat_rabbit", ItemType.Consumable, Category.Food, "itemConsumableClass", EquipmentItem.ConsumableSubType.Food,
            "weight", 0.3f, "weightRandomMax", 0.3f, "caloriesRestore", 0.2f, "hasCondition", false, "prefabWorldspace", new List<GameObject> { null },
            "allowCooking", true, "foodAllowRawStats", true, "foodRawCookingTreshold", 0.5f, "foodRawCalorieRestore", 0.05f, "cookingTimePerSub", 6,
            "foodAllowBurnedStats", true, "foodBurnedCookingTreshold", 0.95f, "hasTemperature", true, "temperatureDropSpeed", 0.5f, "saltingAllowed", true);
        TeaHerb = Own("herb_teaberry", ItemType.Consumable, Category.Food, "itemConsumableClass", EquipmentItem.ConsumableSubType.Herb,
            "weight", 0.05f, "weightRandomMax", 0.05f, "hasCondition", false);
        // Tea uses the same raw threshold (0.5) and cooking time per sub (4) as Water, and it is
        // also the result of the pot recipe below.
        Tea = Own("drink_tea_teaberry", ItemType.Consumable, Category.Food, "itemConsumableClass", EquipmentItem.ConsumableSubType.Drink,
            "weight", 0.3f, "weightRandomMax", 0.3f, "hydrationRestore", 0.2f, "hasCondition", false, "prefabWorldspace", new List<GameObject> { null },
            "allowCooking", true, "foodAllowRawStats", true, "foodRawCookingTreshold", 0.5f, "cookingTimePerSub", 4);
        // A rabbit hide cures in an hour on a rack (twice as fast by a fire); a jacket dries on it too.
        Hide = Own("hide_rabbit", ItemType.Crafting, Category.Craft, "itemCraftingClass", EquipmentItem.CraftingSubType.Skin,
            "weight", 0.2f, "hasCondition", false, "curingSpeed", 24f);
        // Jacket is changed here, not created, so it must already exist; only drySpeedRack is set
        // on it.
        Kit.Set(Jacket, "drySpeedRack", 1.2f);
        // A knife is mended at the workbench with a whetstone: a third of its condition back.
        Whetstone = Own("whetstone", ItemType.Crafting, Category.Craft, "itemCraftingClass", EquipmentItem.CraftingSubType.Material,
            "weight", 0.2f, "hasCondition", false);
        // Knife must already exist as well; mending it takes one Whetstone, which is why Whetstone
        // is made just above.
        Kit.Set(Knife, "mendingPossible", true, "mendingValue", 0.3f, "mendingMaterials", new List<EquipmentItemStack> { new EquipmentItemStack(Whetstone, 1) });
        // A pine torch, carried in a hand slot: lit from a burning fire (or with a match), it wears while it burns.
        Torch = Own("torch_pine", ItemType.Equipable, Category.Tool, "itemEquipableClass", EquipmentItem.EquipableType.Tool, "canEquip", true,
            "equipmentSlotId", "slot_tool", "weight", 0.5f, "animatorClass", 2, "decayRateInUseOutside", 0.005f);
        // A single recipe: a Pot with TeaHerb as its sub item gives Tea, with allowTaking on. Pot,
        // TeaHerb and Tea must be assigned before this list is built.
        CookingRecipes = new List<CookingSpotRecipe> { new CookingSpotRecipe { baseItem = Pot, subItem = TeaHerb, allowTaking = true, resultItem = Tea } };
        // Mutter is made with no subtitle lines, while LockedLine goes through Line and uses
        // voice_door_locked as both its id and its text key.
        Mutter = Kit.Data<DialogueClip>("dlg_mutter");
        LockedLine = Line("voice_door_locked");
        // A log restores 0.5 of burning time and a stack of sticks 0.25, so two sticks give the
        // same amount as one log.
        WoodLog = Own("wood_log", ItemType.Crafting, Category.Craft, "itemCraftingClass", EquipmentItem.CraftingSubType.Material,
            "weight", 3f, "burningTimeRestored", 0.5f, "hasCondition", false);
        Sticks = Own("fuel_sticks", ItemType.Crafting, Category.Craft, "itemCraftingClass", EquipmentItem.CraftingSubType.Material,
            "weight", 0.2f, "stackable", true, "burningTimeRestored", 0.25f, "hasCondition", false);
        Tinder = Own("tinder_birch", ItemType.Crafting, Category.Craft, "itemCraftingClass", EquipmentItem.CraftingSubType.Tinder,
            "weight", 0.05f, "stackable", true, "hasCondition", false);
        // A match lights one fire: starting one wears it out (the fire's starter takes its use-wear), and costs a little stamina.
        Kit.Set(Matches, "hasCondition", true, "decayRateInUseOutside", 1f, "fireStartingStamina", -0.02f);
        ShedKey = Own("key_shed", ItemType.Generic, Category.Craft, "weight", 0.05f, "hasCondition", false);
        Berries = Own("food_berries", ItemType.Consumable, Category.Food, "itemConsumableClass", EquipmentItem.ConsumableSubType.Food,
            "weight", 0.1f, "weightRandomMax", 0.1f, "stackable", true, "caloriesRestore", 0.05f, "hasCondition", false);
        Keepsake = Own("collect_photo", ItemType.Generic, Category.Hidden, "weight", 0.01f, "hasCondition", false);
        ThrowingStone = Own("stone_throwing", ItemType.Crafting, Category.Craft, "itemCraftingClass", EquipmentItem.CraftingSubType.Material,
            "weight", 0.4f, "hasCondition", false);

        ShelterVolume = Kit.Data<EnvironmentTempVolumeProfile>("Lean-to Volume", "baselineOffset", 4f, "perFireBaselineOffsetGain", 8f,
            "maxFireBaselineOffsetGain", 8f);
        // Each wellbeing action uses its id as its name's locale id too, so wb_toy and wb_sleep
        // have rows in the table below.
        ToyJoy = Kit.Data<WellbeingAction>("wb_toy", "id", "wb_toy", "nameLocaleStringId", "wb_toy", "value", 0.05f);
        GoodSleep = Kit.Data<WellbeingAction>("wb_sleep", "id", "wb_sleep", "nameLocaleStringId", "wb_sleep", "value", 0.1f);

        // Fire starting: a novice wears the starter fully and spends the full stamina; a practised one less of both.
        var novice = new List<SkillEffect> { Kit.Set(new SkillEffect(), "effectId", SkillFireWear, "effectValue", 1f), Kit.Set(new SkillEffect(), "effectId", SkillFireStamina, "effectValue", 1f) };
        // Level 2 halves both effect values, from 1 to 0.5.
        var practised = new List<SkillEffect> { Kit.Set(new SkillEffect(), "effectId", SkillFireWear, "effectValue", 0.5f), Kit.Set(new SkillEffect(), "effectId", SkillFireStamina, "effectValue", 0.5f) };
        // The skill's effect list is the same novice list instance given to level 1, so a change
        // to one list shows in both. Level 1 needs 3 points and level 2 needs 5.
        SkillFirestarting = Kit.Data<Skill>("skill_firestarting", "skillId", "skill_firestarting", "skillName", "Fire starting",
            "skillNameLocaleId", "skill_firestarting", "skillDescriptionLocaleId", "skill_firestarting", "skillEffectsList", novice,
            "skillLevelsList", new List<SkillLevelRange>
            {
                Kit.Set(new SkillLevelRange(), "skillStartingLevel", 1, "skillPointsToLevelUp", 3, "skillLevelEffects", novice),
                Kit.Set(new SkillLevelRange(), "skillStartingLevel", 2, "skillPointsToLevelUp", 5, "skillLevelEffects", practised),
            });

        // Cooking has one level, whose effects are the same list instance as the skill's own list,
        // with both values at 1.
        var cookNovice = new List<SkillEffect> { Kit.Set(new SkillEffect(), "effectId", SkillCookTime, "effectValue", 1f), Kit.Set(new SkillEffect(), "effectId", SkillBurnTime, "effectValue", 1f) };
        SkillCooking = Kit.Data<Skill>("skill_cooking", "skillId", "skill_cooking", "skillName", "Cooking", "skillNameLocaleId", "skill_cooking",
            "skillDescriptionLocaleId", "skill_cooking", "skillEffectsList", cookNovice,
            "skillLevelsList", new List<SkillLevelRange> { Kit.Set(new SkillLevelRange(), "skillStartingLevel", 1, "skillPointsToLevelUp", 3, "skillLevelEffects", cookNovice) });

        // At the workbench a knife shaves two sticks into tinder.
        SkillCarpentry = Kit.Data<Skill>("skill_carpentry", "skillId", "skill_carpentry", "skillName", "Carpentry", "skillNameLocaleId", "skill_carpentry",
            "skillDescriptionLocaleId", "skill_carpentry", "skillEffectsList", new List<SkillEffect>(),
            "skillLevelsList", new List<SkillLevelRange> { Kit.Set(new SkillLevelRange(), "skillStartingLevel", 1, "skillPointsToLevelUp", 3) });
        // Two fuel Sticks give one Tinder; unlike the recipes built by Recipe, no required skill
        // level is set here.
        RecipeFeatherSticks = Kit.Data<MelleLio.Game.Survivor.Crafting.CraftingRecipe>("recipe_feathersticks",
            "requiredItems", new List<EquipmentItemStack> { new EquipmentItemStack(Sticks, 2) }, "resultItem", new EquipmentItemStack(Tinder, 1));

        // Each row is a locale id followed by its English and German text.
        AddStringTable("interactables", new string[,]
        {
            { "entity_bed", "Cot", "Feldbett" }, { "entity_campfire", "Campfire", "Lagerfeuer" }, { "entity_use", "Use", "Benutzen" },
            { "entity_shed_door", "Shed door", "Schuppentür" }, { "voice_door_locked", "Locked. The key must be around here.", "Abgeschlossen. Der Schlüssel muss hier irgendwo sein." }, { "entity_open", "Open / close", "Öffnen / schließen" },
            { "entity_ladder", "Ladder", "Leiter" }, { "entity_climb", "Climb", "Klettern" }, { "entity_gap", "Fallen tree", "Umgestürzter Baum" },
            { "entity_pass", "Squeeze through", "Durchzwängen" }, { "entity_toy", "Wind chime", "Windspiel" }, { "entity_play", "Play", "Spielen" },
            { "entity_bush", "Berry bush", "Beerenstrauch" }, { "entity_photo", "Old photo", "Altes Foto" }, { "entity_take", "Take", "Nehmen" },
            { "entity_crate", "Wood crate", "Holzkiste" }, { "entity_icebox", "Ice box", "Kühlbox" }, { "entity_rack", "Drying rack", "Trockengestell" }, { "entity_workbench", "Workbench", "Werkbank" },
            { "entity_repair", "Repair", "Reparieren" }, { "item_whetstone", "Whetstone", "Wetzstein" }, { "item_torch_pine", "Pine torch", "Kienfackel" },
            { "ui_hud_torch_hints", "[$interaction_item_action_1$] Light it at a fire  [$interaction_item_action_2$] Put it out", "[$interaction_item_action_1$] Am Feuer anzünden  [$interaction_item_action_2$] Löschen" }, { "slot_tool", "Tool", "Werkzeug" },
            { "slot_material", "Material", "Material" }, { "skill_carpentry", "Carpentry", "Zimmern" },
            { "entity_craftbench", "Carving bench", "Schnitzbank" }, { "entity_salting", "Salting board", "Pökelbrett" },
            { "entity_salt", "Salt meat", "Fleisch pökeln" }, { "slot_meat", "Meat", "Fleisch" }, { "entity_craft", "Carve", "Schnitzen" },
            { "entity_hide", "Rabbit hide", "Kaninchenfell" }, { "item_hide_rabbit", "Rabbit hide", "Kaninchenfell" }, { "entity_open_storage", "Open", "Öffnen" },
            { "ui_hud_notification_missing_tool", "You need a cutting tool", "Du brauchst ein Schneidwerkzeug" },
            { "ui_hud_notification_notorchstarter", "A torch needs a fire or a match", "Eine Fackel braucht ein Feuer oder ein Streichholz" },
            { "slot_storage", "Slot {0}", "Fach {0}" }, { "slot_fuel", "Fuel", "Brennstoff" }, { "slot_tinder", "Tinder", "Zunder" },
            { "slot_starter", "Starter", "Anzünder" }, { "slot_container", "Container", "Behälter" },
            { "skill_firestarting", "Fire starting", "Feuermachen" }, { "wb_toy", "Played a little", "Ein wenig gespielt" }, { "wb_sleep", "Slept well", "Gut geschlafen" },
            { "item_water", "Water", "Wasser" }, { "item_bottle_metal", "Metal bottle", "Metallflasche" }, { "item_cooking_pot_tin", "Tin pot", "Blechtopf" },
            { "item_meat_rabbit", "Rabbit meat", "Kaninchenfleisch" }, { "item_herb_teaberry", "Teaberry leaves", "Teebeerenblätter" },
            { "item_drink_tea_teaberry", "Teaberry tea", "Teebeerentee" }, { "skill_cooking", "Cooking", "Kochen" },
            { "slot_pot", "Food / Container", "Essen / Behälter" }, { "slot_food", "Food", "Essen" }, { "slot_water", "Water", "Wasser" },
            { "item_wood_log", "Wood log", "Holzscheit" }, { "item_fuel_sticks", "Sticks", "Stöcke" }, { "item_tinder_birch", "Birch bark", "Birkenrinde" },
            { "item_key_shed", "Shed key", "Schuppenschlüssel" }, { "item_food_berries", "Berries", "Beeren" },
            { "item_collect_photo", "Old photo", "Altes Foto" }, { "item_stone_throwing", "Throwing stone", "Wurfstein" },
        });
    }

    // An item of the database by id: another area's if it made one already, else a new one added to the database.
    private static EquipmentItem Own(string id, ItemType type, Category category, params object[] fieldsAndValues)
    {
        // Works on the database list itself, so an item added below is found by every later
        // lookup, including later Own calls in this part.
        List<EquipmentItem> items = Items.Items;
        // Null slots are skipped, and the first item whose Id equals id is the one returned.
        EquipmentItem item = items.Find(x => x != null && x.Id == id);
        // Only a new item receives fieldsAndValues; for an existing item they are dropped, so a
        // weight passed here does not replace the weight set where that item was first made.
        if (item == null)
        {
            // The pairs are passed on to Item as its params array.
            item = Item(id, type, category, fieldsAndValues);
            items.Add(item);
        }
        // Returns the instance the list holds, so changes made through it, such as Water's
        // allowedContainers, show up in the database.
        return item;
    }
}
