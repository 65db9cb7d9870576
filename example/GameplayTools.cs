using System.Collections.Generic;
using Doozy.Engine.UI;
using MelleLio.Game.Mechanics.Equipables;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Mechanics.Interactables;
using MelleLio.UI.Character;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Category = MelleLio.Game.Survivor.Equipment.EquipmentItem.BackpackCategory;

// The accessories, the clothes' wetness and the water bottle. A compass, a watch and a lightstick lie by the loot and are put on like
// clothes, each into a slot of its own: hold G (ui_context_b) to read the compass, whose needle turns against the heading; hold P
// (ui_map_pushpin) to look at the watch, its faces showing the time, temperature and needs (ui_tab_next/prev turn them); the lightstick
// glows as it burns down. The jacket's sleeves show in view, their material taking its wetness (the river wets the clothes of a survivor
// standing in it). A metal bottle lies by the loot: the backpack gets Containers and Liquids grids (the bottle in the first, what it
// holds in the second) and their tabs on the inventory page, which the river opens to fill the bottle.
public static partial class Gameplay
{
    private static void BuildToolsPart(GameObject player)
    {
        Kit.Set(GameData.Bottle, "backpackDisplayCategory", Category.Containers);
        Kit.Set(GameData.Water, "backpackDisplayCategory", Category.Liquids);
        GameObject tools = Kit.Obj("Tools");
        Place(tools, new Vector3(20f, 0f, -14f), 0f);
        Loot("Bottle", tools.transform, new Vector3(0f, 0f, 0f), GameData.Bottle);
        var equipment = player.GetComponent<SurvivorEquipment>();
        Transform hand = player.GetComponent<MelleLio.Game.Survivor.SurvivorCore>().GetRightHand();
        var animator = player.GetComponent<MelleLio.Game.Survivor.Animation.SurvivorAnimator>();
        animator.AnimatorProperties.AddRange(new[] { AnimProperty("CompassEnable", AnimatorControllerParameterType.Bool), AnimProperty("WatchEnable", AnimatorControllerParameterType.Bool) });
        GameObject compass = Accessory(equipment, hand, GameData.Compass, GameData.SlotCompass);
        Kit.Add<ItemCompass>(compass, "rotationAxe", ItemCompass.Axe.y, "renderObject", Kit.Obj("Case", compass), "needle", Kit.Obj("Needle", compass),
            "survivor", player, "controlCompass", "ui_context_b", "compassEnableAnimationProp", "CompassEnable", "dampSpeed", 2000f, "dampSmooth", 0.1f,
            "jitter", 0.5f, "maxJitter", 3f).enabled = false;
        GameObject watch = Accessory(equipment, hand, GameData.Watch, GameData.SlotWatch);
        var faces = new List<GameObject> { Kit.Obj("Time", watch), Kit.Obj("Weather", watch), Kit.Obj("Needs", watch) };
        TextMeshPro Face(int face, string name) => Kit.Obj(name, faces[face]).AddComponent<TextMeshPro>();
        Kit.Add<ItemWatch>(watch, "watchEnableAnimationProp", "WatchEnable", "controlWatchLook", "ui_map_pushpin", "controlWatchNext", "ui_tab_next",
            "controlWatchPrev", "ui_tab_prev", "renderObject", Kit.Obj("Dial", watch), "watchFaces", faces, "textMeshHours", Face(0, "Hours"),
            "textMeshTemperature", Face(1, "Temperature"), "textMeshFeelslike", Face(1, "FeelsLike"), "hungerBar", Face(2, "Hunger"),
            "thirstBar", Face(2, "Thirst"), "warmthBar", Face(2, "Warmth"), "beepingAudio", watch.AddComponent<AudioSource>()).enabled = false;
        compass.SetActive(true);
        watch.SetActive(true);
        // The lightstick's logic runs all along (it ticks with the island's minutes): it lights and burns the one in its slot.
        Accessory(equipment, hand, GameData.Lightstick, GameData.SlotLightstick).SetActive(true);
        GameObject glow = Kit.Obj("Glow", Kit.Obj("Lightstick", hand), false);
        glow.AddComponent<Light>();
        Kit.Add<ItemLightstick>(glow.transform.parent.gameObject, "renderObject", glow, "lightstickSlot", GameData.SlotLightstick);
        foreach (var (name, item, x) in new[] { ("Compass", GameData.Compass, 3f), ("Watch", GameData.Watch, 6f), ("Lightstick", GameData.Lightstick, 9f) })
        {
            // Lying there to put on (its look set here rather than by InputRuntimeItem, whose random turn would shift the island's dice).
            Clothing worn = WorldItem<Clothing>(name, tools.transform, new Vector3(x, 0f, 0f), "entity_wear");
            Kit.SetMember(worn, "CurrentItem", new EquipmentItemRuntime(item));
            Object.Instantiate(GameData.ItemVisual, worn.previewContainer);
        }
        Kit.Set(equipment, "waterCheckValueToAdd", 0.5f);
        // The sleeves show in the first-person view: each jacket's material takes its wetness.
        var torso = (EquipmentSlotObjectContainer)Kit.Get(equipment.EquipmentSlots.Find(x => x.Id == "slot_torso"), "objectContainer");
        Kit.Set(torso, "alwaysHidden", false);
        foreach (ItemClothing clothing in torso.GetComponentsInChildren<ItemClothing>(true))
        {
            MeshRenderer renderer = clothing.gameObject.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = new Material((Shader)null);
            Kit.Set(clothing, "materialsRenderer", renderer);
        }
        var backpack = (List<SurvivorEquipment.CategoryDescriptor>)Kit.Get(equipment, "categories");
        Transform page = characterView.transform.Find("Inventory");
        UIInventory inventory = page.GetComponent<UIInventory>();
        foreach (var grid in new[] { (Category.Liquids, "liquids", 4, 2), (Category.Containers, "containers", 4, 1) })
        {
            // The equipment's grid for the category (its own grids were laid out as it woke).
            var descriptor = Grid(grid.Item1, grid.Item3, grid.Item4, 1);
            descriptor.grid = new List<List<List<EquipmentItemRuntime>>>();
            for (int y = 0; y < grid.Item4; y++)
            {
                descriptor.grid.Add(new List<List<EquipmentItemRuntime>>());
                for (int x = 0; x < grid.Item3; x++)
                {
                    descriptor.grid[y].Add(new List<EquipmentItemRuntime>());
                }
            }
            backpack.Add(descriptor);
            // The page's tab and grid of slots, laid out as the others.
            UIInventory.InventoryCategoryDescriptor pageCategory = CategoryPage(page.Find("Categories"), page.Find("Backpack"), grid);
            ((List<Button>)Kit.Get(page.GetComponentInChildren<UIInventoryTabs>(), "tabButtons")).Add(pageCategory.categoryButton);
            int category = (int)grid.Item1;
            pageCategory.categoryButton.onClick.AddListener(() => inventory.OnRefresh(category));
            inventory.categories.Add(pageCategory);
        }
    }

    // An accessory's own equipment slot, and the object its container shows (and whose logic it runs) while the item is in it.
    private static GameObject Accessory(SurvivorEquipment equipment, Transform hand, EquipmentItem item, string slotId)
    {
        GameObject container = Kit.Obj(slotId, hand);
        GameObject go = Kit.Obj(item.Id, container, false);
        var objects = new List<EquipmentSlotObjectInstance> { Kit.Add<EquipmentSlotObjectInstance>(go, "equipmentItemDescriptor", item) };
        EquipmentSlot slot = Kit.Set(new EquipmentSlot(), "id", slotId);
        Kit.SetMember(slot, "objectContainer", Kit.Add<EquipmentSlotObjectContainer>(container, "slotObjects", objects,
            "visibilityOverrideInstances", new List<EquipmentSlotObjectContainer>()));
        equipment.EquipmentSlots.Add(slot);
        return go;
    }
}
