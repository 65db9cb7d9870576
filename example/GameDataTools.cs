/*
 * Builds the three accessory items and their string table. CreateToolsPart creates each item
 * through Item from name-value pairs and keeps it in a static property. It then adds all three to
 * Items.Items and registers the table under "tools". Each item takes its equipmentSlotId from one
 * of the Slot constants, so slot ids and item data are defined side by side.
 */
using MelleLio.Game.Survivor.Equipment;
using ItemType = MelleLio.Game.Survivor.Equipment.EquipmentItem.ItemType;
using Category = MelleLio.Game.Survivor.Equipment.EquipmentItem.BackpackCategory;

// The accessories (a compass, a wrist watch and a lightstick, each worn in its own slot) and the strings of the backpack's liquids and containers tabs.
public static partial class GameData
{
    /// <summary>
    /// Each slot id is passed as an accessory's equipmentSlotId below, so every accessory has its
    /// own slot and shares it with no other item in these files.
    /// </summary>
    public const string SlotCompass = "slot_misc_accessory_compass";
    public const string SlotWatch = "slot_misc_accessory_watch";
    /// <summary>
    /// Compass, Watch and Lightstick stay null until CreateToolsPart has run, and their setters are
    /// private, so only this partial class assigns them.
    /// </summary>
    public static EquipmentItem Compass { get; private set; }
    public const string SlotLightstick = "slot_misc_accessory_lightstick";
    public static EquipmentItem Watch { get; private set; }
    public static EquipmentItem Lightstick { get; private set; }

    private static void CreateToolsPart()
    {
        // Compass and watch set hasCondition to false. The lightstick leaves hasCondition unset
        // and gives a decay rate for use outside instead.
        Compass = Item("compass", ItemType.Equipable, Category.Hidden, "itemEquipableClass", EquipmentItem.EquipableType.Tool,
            "canEquip", true, "equipmentSlotId", SlotCompass, "weight", 0.1f, "hasCondition", false);
        Watch = Item("watch", ItemType.Equipable, Category.Hidden, "itemEquipableClass", EquipmentItem.EquipableType.Tool,
            "canEquip", true, "equipmentSlotId", SlotWatch, "weight", 0.05f, "hasCondition", false);
        // A lightstick burns for two hours once hooked on.
        Lightstick = Item("lightstick", ItemType.Equipable, Category.Hidden, "itemEquipableClass", EquipmentItem.EquipableType.Tool,
            "canEquip", true, "equipmentSlotId", SlotLightstick, "weight", 0.1f, "decayRateInUseOutside", 12f);
        Items.Items.AddRange(new[] { Compass, Watch, Lightstick });
        // Each row is an id, its English text and its German text. Item rows use the item's id
        // with an item_ prefix, so compass becomes item_compass.
        AddStringTable("tools", new string[,]
        {
            { "ui_inventory_liquids", "Liquids", "Flüssigkeiten" },
            { "ui_inventory_containers", "Containers", "Behälter" },
            { "ui_inventory_liquids_hint", "Water and what else a container holds", "Wasser und was ein Behälter sonst fasst" },
            { "ui_inventory_containers_hint", "Bottles and what else holds a liquid", "Flaschen und was sonst Flüssiges fasst" },
            { "item_compass", "Compass", "Kompass" },
            { "item_watch", "Watch", "Armbanduhr" },
            { "item_lightstick", "Lightstick", "Leuchtstab" },
        });
    }
}
