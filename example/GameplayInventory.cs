using System.Collections.Generic;
using Doozy.Engine.UI;
using MelleLio.Game.Mechanics;
using MelleLio.Game.Mechanics.Interactables;
using MelleLio.Game.Mechanics.Loot;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.UI.Character;
using MelleLio.UI.HUD;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Category = MelleLio.Game.Survivor.Equipment.EquipmentItem.BackpackCategory;

// The inventory: items lying on the island ("Loot": soda, raw fish, a mushroom, a hatchet, trapper's notes, a wood log, a heavy rock,
// a parka, two stumps to chop), what the survivor drops, the equipment slots' objects and logic, the HUD's notices, carried log,
// handheld item, pings and worn-out clothes, and the inventory page of the character screen (grids by category, context menu,
// weight, drop zone, clothing worn).
public static partial class Gameplay
{
    public const string AnimAttackSpeed = "AttackSpeed";
    public const string AnimThrowEnable = "ThrowEnable";
    public const string AnimThrowTrigger = "ThrowTrigger";
    public const string AnimWoodCarry = "WoodCarry";
    private static readonly (Category category, string name, int x, int y)[] InventoryGrids =
    {
        (Category.Tool, "tool", 4, 1), (Category.Food, "food", 4, 3), (Category.FirstAid, "firstaid", 4, 2), (Category.Craft, "craft", 4, 3),
    };
    static partial void BuildInventoryPart(GameObject player)
    {
        // Every item has a look to lie in the world with, those the other parts add too.
        foreach (EquipmentItem item in GameData.Items.Items)
        {
            if (item.PrefabWorldspace == null || item.PrefabWorldspace.Count == 0)
            {
                Kit.SetMember(item, "prefabWorldspace", new List<GameObject> { GameData.ItemVisual });
            }
        }
        GameObject loot = Kit.Obj("Loot");
        Place(loot, new Vector3(20f, 0f, -10f), 0f);
        Loot("Soda", loot.transform, new Vector3(0f, 0f, 0f), GameData.Soda);
        Loot("Fish", loot.transform, new Vector3(3f, 0f, 0f), GameData.FishRaw);
        Loot("Mushroom", loot.transform, new Vector3(6f, 0f, 0f), GameData.Mushroom);
        Loot("Hatchet", loot.transform, new Vector3(9f, 0f, 0f), GameData.Hatchet);
        Loot("Notes", loot.transform, new Vector3(12f, 0f, 0f), GameData.SnareNotes);
        Loot("Log", loot.transform, new Vector3(24f, 0f, 0f), GameData.WoodLog);
        Loot("Rock", loot.transform, new Vector3(27f, 0f, 0f), GameData.HeavyRock);
        Loot("Parka", loot.transform, new Vector3(15f, 0f, 0f), GameData.Parka);
        for (int i = 0; i < 2; i++)
        {
            Stump("Stump" + (i + 1), loot.transform, new Vector3(18f + 3f * i, 0f, 0f));
        }

        Kit.Set(player.GetComponent<SurvivorEquipment>(), "dropPrefab", EngineHost.Prefab("DroppedItem", x => WorldItem<Pickable>(x, "entity_take")),
            "dropPrefabClothing", EngineHost.Prefab("DroppedClothing", x => WorldItem<Clothing>(x, "entity_wear")));

        BuildEquipmentSlots(player);
        Transform hud = subtitle.transform.parent;
        BuildNotifications(hud);
        UIView carry = Kit.View("Carry", hud);
        Kit.Text("Label", carry.transform);
        carry.gameObject.AddComponent<UIHUDCarry>();
        BuildHandheldPanel(hud);
        BuildPings(hud);
        foreach (string bar in new[] { "Condition", "Warmth", "Protection", "Sprint" })
        {
            ProgressBar(hud.Find("Interaction/" + bar).gameObject);
        }
        BuildInventoryPage(characterView.transform.Find("Inventory"));
        BuildToolsPart(player);
    }

    // What each equipment slot shows and runs: the knife and hatchet in the right hand with their melee logic, the clothes on the body,
    // the matches the left hand shows while a fire is being started.
    private static void BuildEquipmentSlots(GameObject player)
    {
        var equipment = player.GetComponent<SurvivorEquipment>();
        var animator = player.GetComponent<MelleLio.Game.Survivor.Animation.SurvivorAnimator>();
        animator.AnimatorProperties.AddRange(new[]
        {
            AnimProperty(AnimAttackSpeed, AnimatorControllerParameterType.Float), AnimProperty(AnimThrowEnable, AnimatorControllerParameterType.Bool),
            AnimProperty(AnimThrowTrigger, AnimatorControllerParameterType.Trigger),
        });
        Transform right = player.GetComponent<MelleLio.Game.Survivor.SurvivorCore>().GetRightHand();
        Transform body = animator.GetComponentInChildren<Animator>().transform;
        foreach (EquipmentSlot slot in equipment.EquipmentSlots)
        {
            bool handheld = slot.Id.StartsWith("slot_tool");
            GameObject container = Kit.Obj(slot.Id, handheld ? right : body);
            var objects = new List<EquipmentSlotObjectInstance>();
            foreach (EquipmentItem item in handheld ? new[] { GameData.Knife, GameData.Hatchet } : new[] { GameData.Jacket, GameData.Parka, GameData.HatWool })
            {
                if (!handheld && item.EquipmentSlotId != slot.Id)
                {
                    continue;
                }
                GameObject go = Kit.Obj(item.Id, container);
                objects.Add(Kit.Add<EquipmentSlotObjectInstance>(go, "equipmentItemDescriptor", item));
                if (handheld)
                {
                    Kit.Add<MelleLio.Game.Mechanics.Equipables.ItemMelee>(go, "damageCheckRadius", 1.5f, "healthStatHandling", GameData.Energy,
                        "animatorAttackSpeedProperty", AnimAttackSpeed, "animatorAttackMotion", "a_attack", "animationThrowEnableProperty", AnimThrowEnable,
                        "animationThrowTriggerProperty", AnimThrowTrigger, "controlsAttack1", "interaction_item_action_1", "controlsAim", "interaction_item_action_2");
                }
                else
                {
                    Kit.Add<MelleLio.Game.Mechanics.Equipables.ItemClothing>(go, "materialsWetnessProp", "_Wetness");
                }
            }
            Kit.SetMember(slot, "objectContainer", Kit.Add<EquipmentSlotObjectContainer>(container, "slotObjects", objects,
                "visibilityOverrideInstances", new List<EquipmentSlotObjectContainer>(), "alwaysHidden", !handheld));
        }
        Kit.Add<HandheldOverride>(Kit.Obj("Matches", player.GetComponent<MelleLio.Game.Survivor.SurvivorCore>().GetLeftHand()), "referenceAsItem", GameData.Matches);
        // A wood log is carried in both arms: the hands are busy, the HUD says how to drop it.
        animator.AnimatorProperties.Add(AnimProperty(AnimWoodCarry, AnimatorControllerParameterType.Bool));
        GameObject log = Kit.Obj("WoodLog", right);
        Kit.Add<MelleLio.Game.Mechanics.Equipables.ItemWoodLog>(log, "renderObject", Kit.Obj("Log", log, false), "itemRef", GameData.WoodLog,
            "controlDropItem", "interaction_item_action_2", "woodCarryAnimationProperty", AnimWoodCarry, "hudFormatLocaleId", "ui_hud_carryformat");
    }

    // An item lying in the world: the trigger the survivor's interaction finds, and the slot its look goes in; the startup item
    // (if any) is the scene's own, gone once taken.
    public static Pickable WorldPickable(string name, Transform parent, Vector3 position, EquipmentItem item, int count)
    {
        Pickable pickable = WorldItem<Pickable>(name, parent, position, "entity_take");
        return Kit.Set(pickable, "startupItem", item, "startupItemNum", count);
    }

    // Loot lying on the island: its spawn point puts the item there in a new game; it ages where it lies, and once taken stays taken
    // through saves and loads.
    private static void Loot(string name, Transform parent, Vector3 position, EquipmentItem item)
    {
        bool clothing = item.IsClass(EquipmentItem.ItemType.Equipable, EquipmentItem.EquipableType.Clothing);
        InteractionLogic logic = clothing ? WorldItem<Clothing>(name, parent, position, "entity_wear")
            : Kit.Set(WorldItem<Pickable>(name, parent, position, "entity_take"), "dontDestroyOnTake", true);
        var pool = new List<LootVolumeEquipmentItem> { Kit.Set(new LootVolumeEquipmentItem(), "item", item, "spawnRarity", LootVolumeEquipmentItem.Rarity.Common) };
        Kit.Add<LootSpawnPoint>(logic.gameObject, "itemPool", clothing ? new List<LootVolumeEquipmentItem>() : pool, "clothingPool", clothing ? pool : new List<LootVolumeEquipmentItem>(),
            "spawnAlways", true, "pickableComponent", logic as Pickable, "clothingComponent", logic as Clothing);
    }

    private static T WorldItem<T>(string name, Transform parent, Vector3 position, string verb) where T : InteractionLogic
    {
        GameObject go = Kit.Obj(name, parent, false);
        go.transform.localPosition = position;
        T logic = WorldItem<T>(go, verb);
        go.SetActive(true);
        return logic;
    }

    private static T WorldItem<T>(GameObject go, string verb) where T : InteractionLogic
    {
        go.layer = LayerMask.NameToLayer("Interactable");
        Kit.Add<BoxCollider>(go, "size", new Vector3(0.4f, 0.3f, 0.4f), "center", new Vector3(0f, 0.15f, 0f));
        InteractionEntity entity = Kit.Add<InteractionEntity>(go, "hoverDescriptionLocaleId", verb);
        Kit.Add<InteractionTrigger>(go, "interactableTarget", entity);
        Transform preview = Kit.Obj("Preview", go).transform;
        if (typeof(T) == typeof(Pickable))
        {
            return Kit.Add<Pickable>(go, "previewSlot", preview, "onTakeDialogueClips", new List<DialogueClip>(), "onTakeEvent", new UnityEvent(),
                "interactionUseCharacterPause", false) as T;
        }
        return Kit.Add<Clothing>(go, "previewContainer", preview, "interactionUseCharacterPause", false) as T;
    }

    // A stump to chop kindling from with the hatchet in hand, wearing it by the chopping's decay override.
    private static void Stump(string name, Transform parent, Vector3 position)
    {
        GameObject stump = Kit.Obj(name, parent, false);
        stump.transform.localPosition = position;
        stump.layer = LayerMask.NameToLayer("Interactable");
        Kit.Add<BoxCollider>(stump, "size", new Vector3(0.6f, 0.5f, 0.6f), "center", new Vector3(0f, 0.25f, 0f));
        InteractionEntity entity = Kit.Add<InteractionEntity>(stump, "hoverTitleLocaleId", "entity_stump", "hoverDescriptionLocaleId", "entity_chop");
        Kit.Add<InteractionTrigger>(stump, "interactableTarget", entity);
        Kit.Add<HarvestableSimple>(stump, "resultingItems", new List<EquipmentItemStack> { new EquipmentItemStack(GameData.Kindling, 2) },
            "energyStat", GameData.Energy, "energyUsed", -0.03f, "harvestableAudio", stump.AddComponent<AudioSource>(), "baseObjectGraphics", Kit.Obj("Wood", stump),
            "onHarvestedEvent", new UnityEvent(), "salvagingToolsRequired", true, "salvagingToolsWhitelist", GameData.ChoppingTools,
            "salvagingDecayOverrides", GameData.ChoppingWear, "missingItemLocaleId", "entity_needs_hatchet");
        stump.SetActive(true);
    }

    // The notices of what was taken, eaten or used, stacked at the bottom of the HUD (one queue for every part that makes it).
    private static void BuildNotifications(Transform hud)
    {
        if (Object.FindObjectOfType<UIHUDNotificationQueue>() != null)
        {
            return;
        }
        GameObject template = EngineHost.Prefab("Notice", root =>
        {
            root.AddComponent<RectTransform>().sizeDelta = new Vector2(400f, 40f);
            root.AddComponent<UIView>();
            Kit.Add<UIHUDNotificationInstance>(root, "uiImage", Kit.Obj("Icon", root).AddComponent<Image>(),
                "uiLabel", Kit.Text("Label", root.transform), "uiCategoryLabel", Kit.Text("Category", root.transform));
        });
        Kit.Add<UIHUDNotificationQueue>(Panel("Notices", Panel("NoticeArea", hud).transform), "notificationTemplate", template, "notificationDuration", 4f,
            "hudCanvas", hud.GetComponent<Canvas>(), "hudOffset", 60f);
    }

    // The handheld item: its icon, condition and the hints for using it.
    private static void BuildHandheldPanel(Transform hud)
    {
        UIView view = Kit.View("Handheld", hud);
        Image Bubble(string name) => Kit.Obj(name, view.transform).AddComponent<Image>();
        Kit.Add<UIFirstPersonItems>(Kit.Obj("Items", hud), "uiViewCurrentItem", view, "progressSprite", Bubble("Condition"), "iconSprite", Bubble("Icon"),
            "bubbleNoBullet", Bubble("NoBullet"), "bubbleNoArrow", Bubble("NoArrow"), "bubbleAmmoLoaded", Bubble("AmmoLoaded"), "bubbleAmmoMissing", Bubble("AmmoMissing"),
            "labelWarning", Label("Warning", view.transform, "ui_hud_item_worn"), "labelBullets", Kit.Text("Bullets", view.transform),
            "labelControls", Kit.Text("Controls", view.transform), "itemGeneralHintsLocaleId", "ui_hud_item_hints", "itemMeleeHintsLocaleId", "ui_hud_melee_hints",
            "itemBowHintsLocaleId", "ui_hud_bow_hints", "itemRifleHintsLocaleId", "ui_hud_rifle_hints", "holdBreathHintLocaleId", "ui_hud_hold_breath",
            "itemRodHintsLocaleId", "ui_hud_rod_hints", "itemTorchHintsLocaleId", "ui_hud_torch_hints");
    }

    // The pings over the first-person view: freezing, fever, any serious affliction; and the clothes worn out.
    private static void BuildPings(Transform hud)
    {
        GameObject pings = Panel("Pings", hud);
        GameObject Ping(string name)
        {
            GameObject ping = Panel(name, pings.transform);
            Label("Label", Kit.View("Blink", ping.transform, true).transform, "ui_ping_" + name.ToLowerInvariant());
            ping.SetActive(false);
            return ping;
        }
        Kit.Add<UIFirstPersonPings>(pings, "afflictionPing", Ping("Affliction"), "afflictionSeverityMin", 1, "feverPing", Ping("Fever"),
            "feverAfflictionRef", GameData.Hypothermia, "freezingPing", Ping("Freezing"), "freezingStatRef", GameData.Warmth);
        GameObject worn = Panel("Clothing", hud);
        var descriptors = new List<HUDClothing.UIClothingDescriptor>();
        foreach (string id in ClothingSlots)
        {
            GameObject slot = Panel(id, worn.transform);
            Label("Label", slot.transform, "ui_hud_item_worn");
            descriptors.Add(new HUDClothing.UIClothingDescriptor { slotId = id, slotObject = slot, slotImage = slot.AddComponent<Image>() });
        }
        Kit.Add<HUDClothing>(worn, "descriptors", descriptors);
    }

    // The inventory page: a tab and a grid of slots for each backpack category, the context menu the slots open, the weight,
    // the drop zone, and the clothing worn (ui_sort sorts the grid shown).
    private static void BuildInventoryPage(Transform page)
    {
        page.gameObject.AddComponent<CanvasScaler>();
        GameObject tabs = Panel("Categories", page);
        GameObject grids = Panel("Backpack", page);
        var categories = new List<UIInventory.InventoryCategoryDescriptor>();
        TMPro.TextMeshProUGUI hover = Kit.Text("Hover", tabs.transform);
        hover.gameObject.SetActive(false);
        Kit.Add<BackpackPanel>(tabs, "hoverLabel", hover);
        foreach (var grid in InventoryGrids)
        {
            categories.Add(CategoryPage(tabs.transform, grids.transform, grid));
        }
        Kit.Add<UIInventoryTabs>(tabs, "tabButtons", categories.ConvertAll(x => x.categoryButton));
        UIInventoryContextualMenu menu = ContextMenu(page);
        GameObject drop = Panel("Drop", page);
        Kit.Set(drop.GetComponent<RectTransform>(), "sizeDelta", new Vector2(300f, 600f), "pivot", Vector2.zero);
        Label("Label", drop.transform, "ui_inventory_drop");
        UIInventory inventory = Kit.Add<UIInventory>(page.gameObject, "categories", categories, "contextualMenu", menu, "tabsMenu", tabs,
            "doozyView", page.GetComponent<UIView>(), "labelWeight", Kit.Text("Weight", page), "outputSlotTemplate", EngineHost.Prefab("OutputSlot", OutputSlot),
            "outputSlotContainer", Panel("Outputs", page).GetComponent<RectTransform>(), "dropSlotContainer", drop.GetComponent<RectTransform>(),
            "notificationPingGlobal", Ping(page, "Ping"));
        for (int i = 0; i < categories.Count; i++)
        {
            int category = (int)categories[i].category;
            categories[i].categoryButton.onClick.AddListener(() => inventory.OnRefresh(category));
        }
        UIInventoryClothing clothing = BuildClothingPanel(page);
        // The page refreshes as it shows, and as the character screen shows with the page already up.
        UIView view = page.GetComponent<UIView>();
        UnityAction refresh = () =>
        {
            inventory.OnRefresh();
            clothing.OnPanelShow();
        };
        view.ShowBehavior.OnStart.Event.AddListener(refresh);
        characterView.ShowBehavior.OnStart.Event.AddListener(() => { if (view.IsVisible) { refresh(); } });
        // The backpack's close callback (an interactable's end) runs as the character screen hides, wired on its hide event as a scene
        // wires it: the page's own hide, which UIInventory hooks itself, does not come while the page stays up under the screen.
        characterView.HideBehavior.OnStart.Event.AddListener(inventory.OnInventoryDisappear);
    }

    // A backpack category's tab and grid of slots on the inventory page. The tab's hint (in the player's language) shows on the backpack
    // panel while the pointer is over it, wired through an event trigger as a scene wires it.
    private static UIInventory.InventoryCategoryDescriptor CategoryPage(Transform tabs, Transform grids, (Category category, string name, int x, int y) grid)
    {
        Button tab = LabelButton(grid.category.ToString(), tabs, "ui_inventory_" + grid.name);
        BackpackButton hint = Kit.Add<BackpackButton>(tab.gameObject, "backpackPanel", tabs.GetComponent<BackpackPanel>(),
            "description", MelleLio.Engine.Localization.LocalizationManager.GetString("ui_inventory_" + grid.name + "_hint"));
        HoverTrigger(tab.gameObject, hint.OnPointerEnter, hint.OnPointerExit);
        tab.gameObject.SetActive(false);
        Ping(tab.transform, "Ping");
        tab.gameObject.SetActive(true);
        UIView root = Kit.View(grid.category.ToString(), grids);
        var slots = new List<UIInventorySlot>();
        var images = new List<Image>();
        for (int y = 0; y < grid.y; y++)
        {
            for (int x = 0; x < grid.x; x++)
            {
                // The grid's cell under each slot, where a dragged item is let go.
                GameObject cell = Panel("Cell_" + x + "_" + y, root.transform);
                Kit.Set(cell.GetComponent<RectTransform>(), "pivot", new Vector2(0f, 1f), "anchoredPosition", new Vector2(x * 100f, -y * 100f));
                images.Add(cell.AddComponent<Image>());
                slots.Add(Slot("Slot_" + x + "_" + y, root.transform, new Vector2(x * 100f, -y * 100f)));
            }
        }
        return new UIInventory.InventoryCategoryDescriptor { category = grid.category, backpackCategoryRoot = root.gameObject, categoryButton = tab,
            backpackCategorySlots = slots, backpackCategoryImages = images };
    }

    // An event trigger wired as a scene wires one: its pointer enter and exit entries call these.
    private static void HoverTrigger(GameObject go, System.Action enter, System.Action exit)
    {
        var enterEntry = new EventTrigger.Entry { eventID = EventTriggerType.PointerEnter };
        enterEntry.callback.AddListener(x => enter());
        var exitEntry = new EventTrigger.Entry { eventID = EventTriggerType.PointerExit };
        exitEntry.callback.AddListener(x => exit());
        Kit.Add<EventTrigger>(go, "triggers", new List<EventTrigger.Entry> { enterEntry, exitEntry });
    }

    private static NotificationPing Ping(Transform parent, string name)
    {
        GameObject ping = Panel(name, parent);
        return Kit.Add<NotificationPing>(ping, "textLabel", Kit.Text("Count", ping.transform));
    }

    private static UIInventorySlot Slot(string name, Transform parent, Vector2 position)
    {
        GameObject go = Panel(name, parent);
        go.GetComponent<RectTransform>().anchoredPosition = position;
        go.GetComponent<RectTransform>().sizeDelta = new Vector2(100f, 100f);
        go.AddComponent<Button>();
        go.SetActive(false);
        return SlotParts(go);
    }

    // An interactable's slot on the inventory page: its name stays shown while the slot within is empty and hidden.
    private static void OutputSlot(GameObject go)
    {
        go.AddComponent<RectTransform>();
        SlotParts(Panel("Slot", go.transform), Kit.Text("Label", go.transform));
    }

    private static UIInventorySlot SlotParts(GameObject go, TMPro.TextMeshProUGUI label = null)
    {
        if (go.GetComponent<RectTransform>() == null)
        {
            go.AddComponent<RectTransform>();
        }
        go.AddComponent<Canvas>();
        UIInventorySlot slot = Kit.Add<UIInventorySlot>(go, "imageSprite", new[] { Panel("Icon", go.transform).AddComponent<Image>(), Panel("Icon2", go.transform).AddComponent<Image>() },
            "progressor", Panel("Condition", go.transform).AddComponent<Image>(), "label", label ?? Kit.Text("Count", go.transform));
        slot.rectTransform = go.GetComponent<RectTransform>();
        return slot;
    }

    // The slot's context menu: name, what eating it does, and (expanded) consume, salvage, destroy and cancel.
    private static UIInventoryContextualMenu ContextMenu(Transform page)
    {
        UIView view = Kit.View("Context", page);
        GameObject compact = Panel("Compact", view.transform);
        GameObject expanded = Panel("Expanded", view.transform);
        GameObject Stat(string name) => Kit.Text("Value", Panel(name, view.transform).transform).transform.parent.gameObject;
        return Kit.Add<UIInventoryContextualMenu>(view.gameObject, "imageSprite", Kit.Obj("Icon", view.gameObject).AddComponent<Image>(),
            "labelTitle", Kit.Text("Title", view.transform), "compactContainer", compact, "expandedContainer", expanded,
            "labelMore", Label("More", compact.transform, "ui_interaction_more"),
            "foodStatSalted", Stat("Salted"), "foodStatHunger", Stat("Hunger"), "foodStatThirst", Stat("Thirst"), "foodStatEnergy", Stat("Energy"),
            "foodStatWellbeing", Stat("Wellbeing"), "foodStatPoisonous", Stat("Poisonous"), "foodStatDecayLabel", Stat("DecayLabel"),
            "foodStatDecayValue", Kit.Text("Decay", view.transform).gameObject, "foodStatUnknown", Stat("Unknown"), "foodStatNoEffect", Stat("NoEffect"),
            "foodStatEffects", Stat("Effects"),
            "buttonEat", LabelButton("Consume", expanded.transform, "ui_context_eat"), "buttonHarvest", LabelButton("Salvage", expanded.transform, "ui_context_harvest"),
            "buttonDestroy", LabelButton("Destroy", expanded.transform, "ui_context_destroy"), "expandedCancel", LabelButton("Cancel", expanded.transform, "ui_context_cancel"));
    }

    // The clothing worn, a slot for each body part with its condition, and details to shred, drop or destroy it.
    private static UIInventoryClothing BuildClothingPanel(Transform page)
    {
        GameObject panel = Panel("Clothing", page);
        var descriptors = new List<UIInventoryClothing.UIClothingDescriptor>();
        foreach (string id in ClothingSlots)
        {
            GameObject slot = Panel(id, panel.transform);
            UIView details = Kit.View("Details", slot.transform);
            UIProgressBar Bar(string name) => ProgressBar(Panel(name, details.transform));
            var view = Kit.Add<UIInventoryClothingDetails>(details.gameObject, "labelTitle", Kit.Text("Title", details.transform),
                "iconTitle", Kit.Obj("Icon", details.gameObject).AddComponent<Image>(), "progressCondition", Bar("Condition"), "progressColdproof", Bar("Warmth"),
                "progressProtection", Bar("Protection"), "progressSprint", Bar("Sprint"),
                "buttonShred", LabelButton("Shred", details.transform, "ui_cloth_shred"), "buttonDestroy", LabelButton("Destroy", details.transform, "ui_cloth_destroy"),
                "buttonDrop", LabelButton("Drop", details.transform, "ui_cloth_drop"));
            Image image = slot.AddComponent<Image>();
            // The details show while the pointer is over the slot (the panel enables its trigger while the slot is worn).
            HoverTrigger(slot, () => details.Show(), () => details.Hide());
            descriptors.Add(new UIInventoryClothing.UIClothingDescriptor { slotId = id, slotImage = image,
                progressorImage = Kit.Obj("Condition", slot).AddComponent<Image>(), alertView = Kit.View("Worn", slot.transform), detailsView = view });
        }
        return Kit.Add<UIInventoryClothing>(panel, "descriptors", descriptors);
    }

    private static UIProgressBar ProgressBar(GameObject bar)
    {
        Image Part(string name) => Panel(name, bar.transform).AddComponent<Image>();
        return Kit.Add<UIProgressBar>(bar, "valueTarget", Part("Value"), "minCapTarget", Part("MinCap"), "maxCapTarget", Part("MaxCap"));
    }
}
