using System.Collections.Generic;
using MelleLio.Engine;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Journal;
using ItemType = MelleLio.Game.Survivor.Equipment.EquipmentItem.ItemType;
using Category = MelleLio.Game.Survivor.Equipment.EquipmentItem.BackpackCategory;

// The data of the parts placed where the game's scenes hold them (example/GameplayPlaced.cs): the journal's collection of keepsakes
// with the session stat it counts when complete, the lamp oil a fuel drum holds, and the strings of the boathouse and the loadout.
public static partial class GameData
{
    public const string StatKeepsakes = "collect_keepsakes_all";

    public static EquipmentItem LampOil { get; private set; }
    public static List<SurvivorJournalCollectible> Collectibles { get; private set; }

    static partial void CreatePlacedPart()
    {
        SessionStats.TrackedStatsList.Add(Kit.Set(new SessionTrackerProp(StatKeepsakes), "statType", SessionTrackerProp.PlaythroughStatType.toggle, "targetStat", ""));
        Collectibles = new List<SurvivorJournalCollectible>
        {
            Kit.Set(new SurvivorJournalCollectible(), "itemInstance", new List<EquipmentItem> { Keepsake }, "collectibleCollectionId", "keepsakes",
                "collectibleCollectionString", "journal_keepsakes", "onCollectedAllTrackingStat", StatKeepsakes),
        };
        LampOil = Own("fuel_lamp_oil", ItemType.Crafting, Category.Craft, "itemCraftingClass", EquipmentItem.CraftingSubType.Material,
            "weight", 0.1f, "stackable", true, "hasCondition", false);

        AddStringTable("placed", new string[,]
        {
            { "entity_boathouse_door", "Boathouse door", "Bootshaustür" }, { "entity_fuel_drum", "Fuel drum", "Treibstofffass" },
            { "item_fuel_lamp_oil", "Lamp oil", "Lampenöl" }, { "journal_keepsakes", "Keepsakes", "Andenken" },
            { "build_wall", "Boathouse wall", "Bootshauswand" }, { "ui_loadout_drop", "Drop", "Ablegen" },
            { "ui_loadout_drop_all", "Drop all", "Alle ablegen" }, { "ui_loadout_equip", "Equip", "Ausrüsten" },
            { "ui_affliction_cure", "Cure", "Heilen" },
        });
    }
}
