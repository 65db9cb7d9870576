/*
 * Builds the crafting area's data in CreateCraftingPart, in dependency order: items first, then
 * the recipes that name them, the lean-to build, the crafting skill, the camp and signal quests,
 * and last the string table. Each object is registered in a GameData collection (Items, Crafts,
 * Builds, Quests) as it is made. Later objects hold references to earlier ones: Rope's salvage
 * holds Rag, the recipes hold the items, the rope objective holds RecipeRope, and the signal quest
 * depends on QuestCamp. The private Recipe, Level and Quest helpers turn short argument lists into
 * the field-name and value pairs passed to Kit.
 */
using System.Collections.Generic;
using MelleLio.Game.Survivor.Building;
using MelleLio.Game.Survivor.Crafting;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Skills;
using UnityEngine;
using ItemType = MelleLio.Game.Survivor.Equipment.EquipmentItem.ItemType;
using Category = MelleLio.Game.Survivor.Equipment.EquipmentItem.BackpackCategory;
using Kind = QuestObjective.ObjectiveType;

// Crafting's data: materials, a rope recipe (and a snare one for crafting level 2), the crafting skill, and the camp quest
// with its follow-up that ends the game.
public static partial class GameData
{
    /// <summary>
    /// Ids shared by value: SkillDurability names the durability effect both in the skill's effect
    /// list and in each level's effect, and the trigger, event and location strings are the ones
    /// the objectives below are given, so any code matching them should use these constants.
    /// </summary>
    public const string SkillDurability = "durability";
    public const string TriggerSupplies = "camp_supplies";
    public const string TriggerLighthouse = "lighthouse_found";
    public const string TriggerSignal = "signal_fire";
    public const string EventFlare = "flare";
    public const string LocationLighthouse = "lighthouse";

    /// <summary>
    /// Setters are private, so only GameData assigns these; each stays null until
    /// CreateCraftingPart has run.
    /// </summary>
    public static EquipmentItem Rag { get; private set; }
    public static EquipmentItem Stick { get; private set; }
    public static EquipmentItem Rope { get; private set; }
    public static EquipmentItem Snare { get; private set; }
    public static EquipmentItem Pushpin { get; private set; }
    public static EquipmentItem Rosehip { get; private set; }
    public static EquipmentItem Binoculars { get; private set; }
    public static EquipmentItem BlueprintBandage { get; private set; }
    public static EquipmentItem BlueprintTorch { get; private set; }
    public static CraftingRecipe RecipeBandage { get; private set; }
    public static CraftingRecipe RecipeTorch { get; private set; }
    public static CraftingRecipe RecipeRope { get; private set; }
    public static CraftingRecipe RecipeSnare { get; private set; }
    public static BuildingRecipe BuildLeanTo { get; private set; }
    public static Skill SkillCrafting { get; private set; }
    public static Quest QuestCamp { get; private set; }
    public static Quest QuestSignal { get; private set; }

    static partial void CreateCraftingPart()
    {
        // Rag has to be made before Rope, because Rope's salvaging results hold a stack of Rags.
        Rag = Item("cloth_rag", ItemType.Crafting, Category.Craft, "itemCraftingClass", EquipmentItem.CraftingSubType.Material,
            "weight", 0.1f, "stackable", true, "hasCondition", false);
        Stick = Item("wood_stick", ItemType.Crafting, Category.Craft, "itemCraftingClass", EquipmentItem.CraftingSubType.Material,
            "weight", 0.3f, "stackable", true, "hasCondition", false);
        // Salvaging a rope gives back 2 Rags, the same count its recipe below takes; the recipe's
        // 1 Stick is not part of the salvage.
        Rope = Item("rope", ItemType.Crafting, Category.Craft, "itemCraftingClass", EquipmentItem.CraftingSubType.Material, "weight", 0.2f,
            "salvagingPossible", true, "salvagingResults", new List<EquipmentItemStack> { new EquipmentItemStack(Rag, 2) });
        Snare = Item("snare", ItemType.Crafting, Category.Craft, "itemCraftingClass", EquipmentItem.CraftingSubType.Material, "weight", 0.3f);
        Pushpin = Item("pushpin", ItemType.Generic, Category.Hidden, "hasCondition", false, "stackable", true);
        BlueprintBandage = Item("blueprint_bandage", ItemType.Crafting, Category.Hidden, "itemCraftingClass", EquipmentItem.CraftingSubType.Blueprint, "hasCondition", false);
        BlueprintTorch = Item("blueprint_torch", ItemType.Crafting, Category.Hidden, "itemCraftingClass", EquipmentItem.CraftingSubType.Blueprint, "hasCondition", false);
        // Kept in locals rather than properties; they stay reachable through the Items list below
        // and as the result items of RecipeBandage and RecipeTorch.
        EquipmentItem bandage = Item("bandage", ItemType.Crafting, Category.Craft, "itemCraftingClass", EquipmentItem.CraftingSubType.Material, "weight", 0.1f);
        EquipmentItem torch = Item("torch", ItemType.Crafting, Category.Craft, "itemCraftingClass", EquipmentItem.CraftingSubType.Material, "weight", 0.4f);
        // uiNameUnrevealedLocaleId points at item_rosehip_unknown ("Red berry"), which the table
        // gives alongside the revealed name item_rosehip ("Rose hip").
        Rosehip = Item("rosehip", ItemType.Consumable, Category.Food, "itemConsumableClass", EquipmentItem.ConsumableSubType.Food, "weight", 0.05f,
            "caloriesRestore", 0.02f, "useJournalEntry", true, "useDescriptionRevealing", true, "uiNameUnrevealedLocaleId", "item_rosehip_unknown");
        Binoculars = Item("binoculars", ItemType.Equipable, Category.Tool, "itemEquipableClass", EquipmentItem.EquipableType.Tool,
            "canEquip", true, "equipmentSlotId", "slot_tool", "weight", 0.6f, "animatorClass", 3);
        // Every item made above, the two locals included, goes into the item database in one call.
        Items.Items.AddRange(new[] { Rag, Stick, Rope, Snare, Pushpin, BlueprintBandage, BlueprintTorch, bandage, torch, Rosehip, Binoculars });

        // Rope needs crafting level 0 and takes 2 Rags and 1 Stick; the snare needs level 2 and
        // consumes 1 Rope plus 1 Stick, so a snare costs 2 Rags and 2 Sticks in all.
        RecipeRope = Recipe("recipe_rope", Rope, 0, new EquipmentItemStack(Rag, 2), new EquipmentItemStack(Stick, 1));
        RecipeSnare = Recipe("recipe_snare", Snare, 2, new EquipmentItemStack(Rope, 1), new EquipmentItemStack(Stick, 1));
        // Recipes known from blueprints: the bandage's lies in the cabin, the torch's is learnt by studying the manual.
        RecipeBandage = Kit.Set(Recipe("recipe_bandage", bandage, 0, new EquipmentItemStack(Rag, 1)), "requiresBlueprint", true, "requiredBlueprint", BlueprintBandage);
        RecipeTorch = Kit.Set(Recipe("recipe_torch", torch, 0, new EquipmentItemStack(Stick, 1), new EquipmentItemStack(Rag, 1)),
            "requiresBlueprint", true, "requiredBlueprint", BlueprintTorch);
        // All four recipes are registered here, including the two that need blueprints.
        Crafts.Crafts.AddRange(new[] { RecipeRope, RecipeSnare, RecipeBandage, RecipeTorch });

        // A lean-to: three sticks and a rag, brought to its site one at a time. Its site and the finished lean-to are made with the scene.
        BuildLeanTo = Kit.Data<BuildingRecipe>("build_leanto", "buildNameStringId", "build_leanto", "buildDescriptionStringId", "build_leanto_description",
            "requiredItems", new List<EquipmentItemStack> { new EquipmentItemStack(Stick, 3), new EquipmentItemStack(Rag, 1) },
            "placementCheckingRadius", 0.5f, "onPlaceQuestTrigger", "leanto_placed", "onBuiltQuestTrigger", "leanto_built");
        // The build takes 3 Sticks and 1 Rag; leanto_placed and leanto_built are the quest trigger
        // strings set for placing and for finishing it.
        Builds.Builds.Add(BuildLeanTo);

        // Level 1 needs 2 points to level up, level 2 needs 3; a level-2 crafter mends 10% more durability in what it crafts.
        SkillCrafting = Kit.Data<Skill>("skill_crafting", "skillId", "skill_crafting", "skillName", "Crafting",
            "skillNameLocaleId", "skill_crafting", "skillDescriptionLocaleId", "skill_crafting_description",
            "skillEffectsList", new List<SkillEffect> { Kit.Set(new SkillEffect(), "effectId", SkillDurability) },
            "skillLevelsList", new List<SkillLevelRange> { Level(1, 2, 0f), Level(2, 3, 0.1f) });

        // The camp: pick the supplies up, craft a rope, gather three sticks, find the lighthouse, wait an hour. Then the signal
        // quest starts by itself: light the beacon (its start fires the flare event) and the game ends with the credits.
        QuestObjective supplies = Objective("q_camp_supplies", Kind.ActionTrigger, "triggerId", TriggerSupplies);
        // The objective holds the RecipeRope instance itself, so RecipeRope must already be
        // assigned when this line runs.
        QuestObjective craft = Objective("q_camp_rope", Kind.Craft, "craftRequirement", RecipeRope);
        QuestObjective loot = Objective("q_camp_sticks", Kind.GetLoot, "lootShowInUI", true);
        // The requirement is 3 of Stick (wood_stick), which is a different item from the
        // fuel_sticks item made in the interactables area.
        Kit.Set(loot, "lootRequirement", new List<EquipmentItemStack> { new EquipmentItemStack(Stick, 3) });
        QuestObjective find = Objective("q_camp_lighthouse", Kind.ActionTrigger, "triggerId", TriggerLighthouse);
        // The ping marks the world point (60, 5, 60); completing the objective reveals the
        // location named by LocationLighthouse.
        Kit.Set(find, "objectivePings", new List<QuestObjective.QuestObjectivePing> { new QuestObjective.QuestObjectivePing { targetWorldPosition = new Vector3(60f, 5f, 60f) } },
            "onCompleteRevealLocation", true, "onCompleteLocation", LocationLighthouse);
        QuestObjective rest = Objective("q_camp_rest", Kind.WaitTime, "waitHours", 1);
        // Objectives are kept in argument order, from supplies first to rest last.
        QuestCamp = Quest("q_camp", supplies, craft, loot, find, rest);
        QuestObjective signal = Objective("q_signal_beacon", Kind.ActionTrigger, "triggerId", TriggerSignal);
        Kit.Set(signal, "onStartEvents", new List<string> { EventFlare }, "objectiveUseEndingCutscene", true, "isGameEnding", true,
            "endingDialogTitleLocaleId", "q_signal_end_title", "endingDialogContentLocaleId", "q_signal_end_content");
        QuestSignal = Quest("q_signal", signal);
        // The dependency list holds the QuestCamp instance, not its id, so QuestCamp must be built
        // before this line.
        Kit.Set(QuestSignal, "startAutomatically", true, "questsDependency", new List<Quest> { QuestCamp });
        // Both new quests are added before the loop below, so their objectives are checked for
        // null trigger ids as well.
        Quests.AddRange(new[] { QuestCamp, QuestSignal });
        // A scene's string fields are never null: the objectives made elsewhere get empty trigger ids.
        foreach (Quest quest in Quests)
        {
            // Only null ids are replaced; the triggerId values set above (camp_supplies,
            // lighthouse_found, signal_fire) are kept.
            quest.objectives.ForEach(x => { if (x.TriggerId == null) { Kit.SetMember(x, "triggerId", ""); } });
        }

        // Each row is a locale id followed by its English and German text; the {0}, {1} and {2}
        // format slots appear in both languages.
        AddStringTable("crafting", new string[,]
        {
            { "item_cloth_rag", "Rag", "Lappen" }, { "item_wood_stick", "Stick", "Stock" }, { "item_rope", "Rope", "Seil" },
            { "item_snare", "Snare", "Schlinge" }, { "item_pushpin", "Pushpin", "Stecknadel" },
            { "skill_crafting", "Crafting", "Handwerk" }, { "skill_crafting_description", "Making things by hand.", "Dinge von Hand herstellen." },
            { "journal_skill_level", "Level {0}", "Stufe {0}" }, { "journal_craft", "Craft", "Herstellen" },
            { "journal_missing", "Missing materials", "Material fehlt" }, { "journal_crafting", "Crafting...", "Wird hergestellt..." },
            { "journal_unknown", "Unknown", "Unbekannt" }, { "journal_level", "Lvl. {0}", "Stufe {0}" },
            { "journal_new_blueprint", "New blueprint", "Neue Bauanleitung" },
            { "journal_track", "Track", "Verfolgen" }, { "journal_tracked", "Tracked", "Verfolgt" },
            { "journal_tab_crafting", "Crafting", "Handwerk" }, { "journal_tab_skills", "Skills", "Fähigkeiten" },
            { "journal_tab_quests", "Quests", "Aufgaben" },
            { "q_camp_name", "Make camp", "Ein Lager" }, { "q_camp_description", "Get ready to stay.", "Mach dich bereit zu bleiben." },
            { "q_camp_supplies", "Pick up the supplies", "Nimm die Vorräte" }, { "q_camp_rope", "Craft a rope", "Stelle ein Seil her" },
            { "q_camp_sticks", "Gather three sticks", "Sammle drei Stöcke" }, { "q_camp_lighthouse", "Find the lighthouse", "Finde den Leuchtturm" },
            { "q_camp_rest", "Rest for an hour", "Ruhe eine Stunde" },
            { "q_signal_name", "Signal", "Signal" }, { "q_signal_description", "Call for help.", "Rufe um Hilfe." },
            { "q_signal_beacon", "Light the beacon", "Entzünde das Leuchtfeuer" },
            { "q_signal_end_title", "Rescued", "Gerettet" }, { "q_signal_end_content", "A ship answers the signal.", "Ein Schiff antwortet." },
            { "location_lighthouse", "Lighthouse", "Leuchtturm" }, { "map_discovered", "Location discovered {0}", "Ort entdeckt {0}" },
            { "map_revealed", "Location revealed: {0}", "Ort aufgedeckt: {0}" }, { "map_pins", "Pins used {0}", "Nadeln {0}" },
            { "entity_supplies", "Supplies", "Vorräte" }, { "entity_woodpile", "Woodpile", "Holzstapel" }, { "entity_radio", "Radio", "Funkgerät" },
            { "entity_beacon", "Beacon", "Leuchtfeuer" }, { "entity_take", "Take", "Nehmen" }, { "entity_use", "Use", "Benutzen" },
            { "build_leanto", "Lean-to", "Unterstand" }, { "build_leanto_description", "A roof of sticks.", "Ein Dach aus Stöcken." },
            { "build_controls", "[{0}] Place [{1}] Rotate [{2}] Cancel", "[{0}] Setzen [{1}] Drehen [{2}] Abbrechen" },
            { "build_required", "{0} required", "{0} benötigt" },
            { "item_blueprint_bandage", "Bandage blueprint", "Bauplan Verband" }, { "item_blueprint_torch", "Torch blueprint", "Bauplan Fackel" },
            { "item_bandage", "Bandage", "Verband" }, { "item_torch", "Torch", "Fackel" }, { "note_bandage", "Tear a rag into strips.", "Reiße einen Lappen in Streifen." },
            { "journal_tab_notes", "Notes", "Notizen" }, { "entity_manual", "Manual", "Handbuch" }, { "entity_study", "Study", "Studieren" },
            { "research_manual", "Studying the manual", "Handbuch studieren" }, { "entity_researched", "Already studied", "Schon studiert" },
            { "item_rosehip", "Rose hip", "Hagebutte" }, { "item_rosehip_unknown", "Red berry", "Rote Beere" },
            { "flora_rosehip", "Eases hunger a little.", "Lindert etwas den Hunger." }, { "flora_unknown", "Not yet known.", "Noch unbekannt." },
            { "flora_na", "None.", "Keine." }, { "journal_tab_flora", "Flora", "Pflanzen" }, { "journal_tab_afflictions", "Afflictions", "Leiden" },
            { "journal_effects", "Effects:", "Wirkung:" }, { "journal_treatments", "Treatments:", "Behandlung:" },
            { "ui_hud_notification_newflora", "New plant", "Neue Pflanze" },
            { "item_binoculars", "Binoculars", "Fernglas" }, { "location_peak", "Peak", "Gipfel" },
            { "credits_thanks", "Thank you for playing", "Danke fürs Spielen" },
        });
    }

    /// <summary>
    /// Builds a recipe under the given id: a list copy of the materials array as its required
    /// items, one unit of result, and level as the required skill level. For example,
    /// Recipe("recipe_rope", Rope, 0, 2 Rags, 1 Stick) gives a level-0 recipe that yields 1 Rope.
    /// </summary>
    private static CraftingRecipe Recipe(string id, EquipmentItem result, int level, params EquipmentItemStack[] materials)
    {
        return Kit.Data<CraftingRecipe>(id, "requiredItems", new List<EquipmentItemStack>(materials), "resultItem", new EquipmentItemStack(result, 1),
            "requiresSkillLevel", level);
    }

    /// <summary>
    /// Builds one level entry with a single durability effect: start is the level number, points
    /// goes into skillPointsToLevelUp and durability is the effect's value. For example, Level(2,
    /// 3, 0.1f) gives level 2, 3 points and an effect value of 0.1.
    /// </summary>
    private static SkillLevelRange Level(int start, int points, float durability)
    {
        return Kit.Set(new SkillLevelRange(), "skillStartingLevel", start, "skillPointsToLevelUp", points, "skillLevelEffects",
            new List<SkillEffect> { Kit.Set(new SkillEffect(), "effectId", SkillDurability, "effectValue", durability) });
    }

    /// <summary>
    /// Needs at least one objective, because an empty array throws IndexOutOfRangeException at
    /// objectives[0]. The first objective starts the quest through the Quest call on it alone;
    /// every later one is appended in argument order.
    /// </summary>
    private static Quest Quest(string id, params QuestObjective[] objectives)
    {
        Quest quest = Quest(id, objectives[0]);
        // Starts at 1 because index 0 already went in through the call above; with a single
        // objective the loop does nothing.
        for (int i = 1; i < objectives.Length; i++)
        {
            quest.objectives.Add(objectives[i]);
            // Each appended objective gets this quest as its parentQuest, matching the quest whose
            // list now holds it.
            Kit.SetMember(objectives[i], "parentQuest", quest);
        }
        return quest;
    }
}
