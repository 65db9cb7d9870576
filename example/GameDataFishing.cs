/*
 * Builds the fishing area's data in CreateFishingPart: the tackle and rod items made through Wild,
 * the fishing skill with its fish_chance effect, the clip for a frozen hole and the fishing string
 * table, each kept in a public property.
 */
using System.Collections.Generic;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Skills;
using ItemType = MelleLio.Game.Survivor.Equipment.EquipmentItem.ItemType;
using Category = MelleLio.Game.Survivor.Equipment.EquipmentItem.BackpackCategory;

// Fishing's data: the tackle that goes down an ice hole, the fishing skill (a bite's chance each other minute), the survivor's
// line at a frozen hole, and the strings of the hole and the reel.
public static partial class GameData
{
    /// <summary>
    /// Setters are private, so only GameData assigns these; each stays null until CreateFishingPart
    /// has run.
    /// </summary>
    public static EquipmentItem Tackle { get; private set; }
    public static EquipmentItem Rod { get; private set; }
    public static Skill SkillFishing { get; private set; }
    public static DialogueClip FrozenLine { get; private set; }

    private static void CreateFishingPart()
    {
        Tackle = Wild("tackle_fishing", ItemType.Crafting, Category.Craft, "itemCraftingClass", EquipmentItem.CraftingSubType.Material,
            "weight", 0.2f, "decayRateInUseOutside", 0.01f);
        // Its id starts with "fishing": the HUD shows a rod's hints for such a tool.
        Rod = Wild("fishing_rod", ItemType.Equipable, Category.Tool, "itemEquipableClass", EquipmentItem.EquipableType.Tool,
            "canEquip", true, "equipmentSlotId", "slot_tool", "weight", 0.8f);
        // There is a single level: level 1 needs 5 points and sets fish_chance to 1. The skill's
        // own effect list names fish_chance without setting a value.
        SkillFishing = Kit.Data<Skill>("skill_fishing", "skillId", "skill_fishing", "skillName", "Fishing", "skillNameLocaleId", "skill_fishing",
            "skillDescriptionLocaleId", "skill_fishing_description", "skillEffectsList", new List<SkillEffect> { Kit.Set(new SkillEffect(), "effectId", "fish_chance") },
            "skillLevelsList", new List<SkillLevelRange> { Kit.Set(new SkillLevelRange(), "skillStartingLevel", 1, "skillPointsToLevelUp", 5, "skillLevelEffects",
                new List<SkillEffect> { Kit.Set(new SkillEffect(), "effectId", "fish_chance", "effectValue", 1f) }) });
        // Made from its id alone with no subtitle lines, unlike the clips that the Line helper
        // builds.
        FrozenLine = Kit.Data<DialogueClip>("dialogue_hole_frozen");
        // The [$...$] tokens are kept identical in the English and German texts; only the words
        // around them are translated.
        AddStringTable("fishing", new string[,]
        {
            { "entity_icehole", "Ice hole", "Eisloch" }, { "entity_req_icehole", "Frozen over: break the ice", "Zugefroren: Eis aufbrechen" },
            { "slot_tackle", "Tackle", "Angelzeug" }, { "item_tackle_fishing", "Fishing tackle", "Angelzeug" },
            { "ui_fishing_controls", "{0} reel in, {1} stop", "{0} einholen, {1} aufhören" }, { "ui_fishing_inspect", "{0} keep, {1} let go", "{0} behalten, {1} freilassen" },
            { "item_fishing_rod", "Fishing rod", "Angelrute" }, { "ui_fishing_cast", "[$ui_skip$] to cast", "[$ui_skip$] zum Auswerfen" },
            { "ui_hud_rod_hints", "[$interaction_item_action_1$] Aim and cast, hold to reel in  [$interaction_item_action_2$] Take the line in",
                "[$interaction_item_action_1$] Zielen und auswerfen, halten zum Einholen  [$interaction_item_action_2$] Schnur zurücknehmen" },
            { "skill_fishing", "Fishing", "Angeln" }, { "skill_fishing_description", "Catching fish", "Fische fangen" },
        });
    }
}
