/*
 * Plays the survivor's inventory end to end, the way a player would. Each test sends console
 * commands that look, press, click, drag and wait, then checks the result two ways: in the
 * equipment and health modules, and in the lines the screen shows. Every test starts from NewGame,
 * so the survivor begins with the same kit and at the same spot. Find, Taken and Stat are the
 * shared probes for what is carried, what is left in the world and what the body's stats read. The
 * save test reads the sleep's save back as JSON and compares it with what the load restores.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelleLio.Engine.Saves;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

// The inventory's jobs, driven as the player would: picking things up, eating and drinking, the inventory screen, equipment, saves.
[Collection("Engine")]
public class InventoryTests : GameTest
{
    public InventoryTests() : base("inventory")
    {
    }

    // A new game on easy without the tutorial, the intro cutscene run out: the survivor has the jacket on, the knife in hand,
    // three cans of beans and two boxes of matches.
    private void NewGame()
    {
        // The first click closes the start-up modal and Previous turns the tutorial off from its
        // ON default. The four-second wait lets the intro cutscene finish before a test acts.
        Do("click Globals/Modal/Buttons/Ok", "click Canvas/MainMenu/Buttons/New", "click Canvas/NewGame/Tutorial/Previous", "click Canvas/NewGame/Start", "wait 4");
    }

    private static SurvivorEquipment Equipment => SurvivorCore.InstanceEquipmentModule;

    private static float Stat(string id) => SurvivorCore.InstanceHealthModule.StatGetValue(id);

    /// <summary>
    /// Tests use a null result to mean the item is no longer carried, and Assert.Same on the result
    /// to check that one runtime instance moved between places.
    /// </summary>
    private static EquipmentItemRuntime Find(EquipmentItem item) => Equipment.ItemContainer.Find(x => x.Reference == item);

    // Loot taken (or eaten, or destroyed) where it lay: nothing left there to take.
    private static bool Taken(string path)
    {
        // The loot spots are looked up by their scene path under the Loot root, the same paths the
        // look commands aim at.
        var pickable = PlayerConsole.Find(path).GetComponent<MelleLio.Game.Mechanics.Interactables.Pickable>();
        // All three conditions must hold, so a spot that still has an override item or is still
        // interactable counts as not taken. The save test relies on this to tell the soda left
        // behind from the fish and hatchet that were taken.
        return !pickable.ItemAvailable && pickable.ItemRuntimeOverride == null && !pickable.InteractionEntity.IsInteractable;
    }

    [Fact]
    public void LookingAtAnItemShowsItsPromptAndUseTakesItIntoTheBackpackWhileMoreEatsOrDestroysIt()
    {
        NewGame();
        // This is the carried weight before the pickup, so the expected total after it is this
        // baseline plus the fish's own ActualWeight.
        float weight = Equipment.ItemsGetWeight();

        Do("look Loot/Fish");
        Assert.Contains("HUD/Interaction/Main/Label: Raw fish", Screen);
        Assert.Contains("HUD/Interaction/Main/Command: [E] Take", Screen);
        Assert.Contains("HUD/Interaction/Main/More/Label: More", Screen);
        // The wait lets the pickup finish before the container, the spot and the HUD are checked.
        Do("press interaction_use", "wait 1");

        EquipmentItemRuntime fish = Find(GameData.FishRaw);
        Assert.NotNull(fish);
        Assert.True(Taken("Loot/Fish"));
        // Once the spot stops being interactable, no HUD/Interaction line is left on the screen.
        Assert.DoesNotContain(Screen, x => x.StartsWith("HUD/Interaction/"));
        // In the food grid next to the beans, weighed and smelled.
        Assert.Equal((1, 0), (fish.inventoryGridPositionX, fish.inventoryGridPositionY));
        // The comparison is to three decimals, so float error from adding weights does not fail
        // it.
        Assert.Equal(weight + fish.ActualWeight, Equipment.ItemsGetWeight(), 3);
        Assert.False(Equipment.OverWeight);
        // With the fish in the pack the total scent is 0.4, and the Scent child's x scale is
        // expected to be 5 × 2 × 0.4 = 4.
        Assert.Equal(0.4f, Equipment.ItemsGetScent(), 3);
        Assert.Equal(5f * 2f * 0.4f, SurvivorCore.Instance.transform.Find("Scent").localScale.x, 3);

        // More: the expanded panel eats the mushroom where it lies; its poison brings the food poisoning risk.
        Do("look Loot/Mushroom", "press ui_more");
        // ui_more swaps the single command for the expanded panel, which offers Take, Eat and
        // Destroy.
        Assert.Contains("HUD/Interaction/Expanded/Take [button]", Screen);
        Assert.Contains("HUD/Interaction/Expanded/Eat [button]", Screen);
        Assert.Contains("HUD/Interaction/Expanded/Destroy [button]", Screen);
        // Hunger rises when the survivor eats, so it is read before eating and expected to be
        // higher afterwards.
        float hunger = Stat("hunger");
        Do("click HUD/Interaction/Expanded/Eat", "wait 0.5");
        Assert.Null(Find(GameData.Mushroom));
        Assert.True(Taken("Loot/Mushroom"));
        Assert.True(Stat("hunger") > hunger);
        Assert.Contains(SurvivorCore.InstanceHealthModule.EnabledAfflictions(), x => x.Data == GameData.FoodPoisoningRisk);
        // Eating from the world leaves the survivor unpaused, unlike a menu.
        Assert.False(SurvivorCore.Instance.Paused);
        // The journal describes it.
        Do("press ui_journal", "click Character/Journal/Sections/Afflictions", "wait 1");
        // The description's lines are joined with " | ", so the blank line between Effects and
        // Treatments shows up as " |  | ".
        Assert.Contains(Screen, x => x.EndsWith("risk_foodpoisoning/Description: Effects: | Something eaten may have been bad: it can turn into food poisoning. |  | Treatments: | None. | "));
        Do("press ui_journal", "wait 1");

        // Destroy leaves the spot empty; Take then the hatchet, which goes to the next handheld slot.
        Do("look Loot/Soda", "press ui_more", "click HUD/Interaction/Expanded/Destroy", "wait 1");
        Assert.Null(Find(GameData.Soda));
        // Looking at the emptied spot again brings up no prompt at all.
        Do("look Loot/Soda");
        Assert.DoesNotContain(Screen, x => x.StartsWith("HUD/Interaction/"));
        Do("look Loot/Hatchet", "press ui_more", "click HUD/Interaction/Expanded/Take", "wait 0.5");
        // The knife already holds slot_tool_1, so the hatchet fills slot_tool_2. Assert.Same
        // checks that the slot holds the very runtime instance found in the container.
        Assert.Same(Find(GameData.Hatchet), Equipment.GetItemInEquipmentSlot("slot_tool_2"));

        // The trapper's notes teach the snare's blueprint.
        Do("look Loot/Notes", "press interaction_use", "wait 1");
        Assert.NotNull(Find(GameData.SnareNotes));
        Assert.NotNull(Find(GameData.BlueprintSnare));
        AssertClean();
    }

    [Fact]
    public void EatingAndDrinkingFromTheInventoryChangesTheStatsByTheFoodsStateLeavesTheResidueAndRawFoodBringsItsRisk()
    {
        NewGame();
        // The soda is taken before the fish, so the food row reads beans (0,0), soda (1,0) and
        // fish (2,0).
        Do("look Loot/Soda", "press interaction_use", "look Loot/Fish", "press interaction_use", "wait 1");
        Do("press ui_inventory", "click Character/Inventory/Categories/Food", "wait 1");
        Assert.Contains("Character/Inventory/Backpack/Food/Slot_2_0 [button]", Screen);
        float thirst = Stat("thirst");
        float hunger = Stat("hunger");

        // A right click on a slot opens its context menu, titled with the item's name.
        Do("click Character/Inventory/Backpack/Food/Slot_1_0 right");
        Assert.Contains("Character/Inventory/Context/Title: Soda", Screen);
        Do("click Character/Inventory/Context/Expanded/Consume", "wait 0.5");
        // Thirst is capped at 1. For example, starting at 0.9 the soda gives 1, not 1.15.
        Assert.Equal(Math.Min(1f, thirst + 0.25f), Stat("thirst"), 2);
        // The soda also adds 0.05 hunger.
        Assert.Equal(hunger + 0.05f, Stat("hunger"), 2);
        Assert.Null(Find(GameData.Soda));
        // Drinking replaces the soda with its residue, an empty can, in the container.
        Assert.NotNull(Find(GameData.CanEmpty));
        // Two notices appear, one for the consumption and one for the residue gained.
        Assert.Contains(Screen, x => x.EndsWith("/Label: Soda consumed"));
        Assert.Contains(Screen, x => x.EndsWith("/Label: Empty can"));
        // Consuming the soda marks its Default food state as revealed.
        Assert.True(Equipment.RevealItemRevealedCheck(GameData.Soda, EquipmentItemRuntime.FoodState.Default));

        // Raw fish feeds less than cooked and brings the food poisoning risk.
        EquipmentItemRuntime fish = Find(GameData.FishRaw);
        // The fish is picked up in the Raw state, which decides both the smaller hunger gain and
        // the poisoning risk.
        Assert.Equal(EquipmentItemRuntime.FoodState.Raw, fish.GetFoodState());
        hunger = Stat("hunger");
        Do("click Character/Inventory/Backpack/Food/Slot_2_0 right");
        Assert.Contains("Character/Inventory/Context/Title: Raw fish", Screen);
        Do("click Character/Inventory/Context/Expanded/Consume", "wait 0.5");
        // Raw fish adds 0.1 hunger, checked to two decimals.
        Assert.Equal(hunger + 0.1f, Stat("hunger"), 2);
        Assert.Null(Find(GameData.FishRaw));
        Assert.Contains(SurvivorCore.InstanceHealthModule.EnabledAfflictions(), x => x.Data == GameData.FoodPoisoningRisk);
        AssertClean();
    }

    [Fact]
    public void TheInventoryScreenShowsTheGridsByCategoryTheWeightInThePlayersUnitsSortsAndItsContextMenuConsumesSalvagesAndDestroys()
    {
        // Units/Next switches the game's units before the new game starts, so the inventory shows
        // the weight in pounds.
        Do("click Globals/Modal/Buttons/Ok", "click Canvas/MainMenu/Buttons/Settings", "click Canvas/Settings/Game/Units/Next",
            "click Canvas/Settings/Game/Buttons/Apply", "click Canvas/Settings/Tabs/Back", "wait 1");
        NewGame();
        Do("look Loot/Soda", "press interaction_use", "look Loot/Fish", "press interaction_use", "look Loot/Hatchet", "press interaction_use", "wait 1");

        Do("press ui_inventory", "wait 1");
        // The screen opens on the Tool category: its category button is disabled and its grid is
        // shown. The knife is at Slot_0_0 and the hatchet at Slot_1_0.
        Assert.Contains("Character/Inventory/Categories/Tool [button, disabled]", Screen);
        Assert.Contains("Character/Inventory/Backpack/Tool/Slot_1_0 [button]", Screen);
        Assert.Contains("Character/Inventory/Categories/Food/Ping/Count: 5", Screen);
        // Only the current category's grid is on screen, so no food slot lines are present yet.
        Assert.DoesNotContain(Screen, x => x.StartsWith("Character/Inventory/Backpack/Food/"));
        // The factor converts kilograms to pounds and the label keeps one decimal. The 20 kg
        // maximum shows as 20 × 2.20462 = 44.09, printed as 44.1.
        string weight = (Equipment.ItemsGetWeight() * 2.20462f).ToString("0.0");
        Assert.Contains($"Character/Inventory/Weight: {weight}/44.1 lb", Screen);

        Do("click Character/Inventory/Categories/Food", "wait 1");
        // The food ping clears once its category has been opened.
        Assert.DoesNotContain(Screen, x => x.StartsWith("Character/Inventory/Categories/Food/Ping"));
        Assert.Equal(new[] { "Slot_0_0", "Slot_1_0", "Slot_2_0" }, Slots("Food"));

        // Drinking the soda leaves a gap that sorting closes.
        Do("click Character/Inventory/Backpack/Food/Slot_1_0 right", "click Character/Inventory/Context/Expanded/Consume", "wait 1");
        // The soda leaves an empty cell at (1,0), and the fish stays at (2,0) until sorting.
        Assert.Equal(new[] { "Slot_0_0", "Slot_2_0" }, Slots("Food"));
        Do("press ui_sort", "wait 0.5");
        // Sorting packs the grid: the fish moves from (2,0) into the freed (1,0).
        Assert.Equal(new[] { "Slot_0_0", "Slot_1_0" }, Slots("Food"));
        Assert.Equal((1, 0), (Find(GameData.FishRaw).inventoryGridPositionX, Find(GameData.FishRaw).inventoryGridPositionY));

        // Destroying takes one can of beans from the stack of three.
        Do("click Character/Inventory/Backpack/Food/Slot_0_0 right");
        // The three cans of beans show as one slot titled with the count.
        Assert.Contains("Character/Inventory/Context/Title: Canned beans x3", Screen);
        Do("click Character/Inventory/Context/Expanded/Destroy", "wait 1");
        // Destroy removes one from the stack, so the count goes from 3 to 2.
        Assert.Equal(2, Equipment.CountItem(GameData.Beans));

        // Salvaging the hatchet gives an empty can; the knife has no salvage.
        Do("click Character/Inventory/Categories/Tool", "wait 1", "click Character/Inventory/Backpack/Tool/Slot_0_0 right");
        Assert.DoesNotContain("Character/Inventory/Context/Expanded/Salvage [button]", Screen);
        Do("click Character/Inventory/Context/Expanded/Cancel", "wait 1", "click Character/Inventory/Backpack/Tool/Slot_1_0 right");
        Assert.Contains("Character/Inventory/Context/Title: Hatchet", Screen);
        // The empty cans are counted before the salvage, so the check does not depend on cans
        // already carried.
        int cans = Equipment.CountItem(GameData.CanEmpty);
        Do("click Character/Inventory/Context/Expanded/Salvage", "wait 1");
        Assert.Null(Find(GameData.Hatchet));
        Assert.Equal(cans + 1, Equipment.CountItem(GameData.CanEmpty));
        // Salvaging a tool also empties the equipment slot it was held in.
        Assert.Null(Equipment.GetItemInEquipmentSlot("slot_tool_2"));
        AssertClean();
    }

    // The slots of a grid that hold something, as the screen shows them.
    private static string[] Slots(string category)
    {
        // An example of a line this reads: "Character/Inventory/Backpack/Food/Slot_1_0 [button]".
        string prefix = "Character/Inventory/Backpack/" + category + "/";
        // The slot name is what lies between the prefix and the 9-character " [button]" suffix,
        // such as Slot_1_0. Lines marked "[button, disabled]" do not end with that suffix and are
        // not counted.
        return Screen.Where(x => x.StartsWith(prefix) && x.EndsWith(" [button]")).Select(x => x.Substring(prefix.Length, x.Length - prefix.Length - 9)).ToArray();
    }

    [Fact]
    public void ASaveAndALoadGiveTheSameItemsGridPlacesEquippedSlotsAndConditionsBack()
    {
        NewGame();
        Do("look Loot/Fish", "press interaction_use", "look Loot/Hatchet", "press interaction_use", "wait 1");
        // Sleeping at the bedroll writes the save. The six-second wait covers the sleep, and
        // afterwards the test expects exactly one .sav file.
        Do("look Island/Shelter/Bedroll", "press interaction_use", "wait 6");
        // What the sleep's save holds: the items, their places and conditions, and the index of what each slot has on.
        string path = Directory.GetFiles(Path.Combine(dataRoot, GameStart.ProductName, "Saves"), "*.sav").Single();
        // The file is a JSON list of containers, and the equipment is the one whose Id is
        // "survivorEquipment".
        var save = JsonConvert.DeserializeObject<List<SaveContainer>>(File.ReadAllText(path)).Single(x => x.Id == "survivorEquipment");
        var items = save.GetEntry<List<EquipmentItemRuntime.Saveable>>("equipment_contents");
        // Describe turns each item into one string, and the list is sorted, so the saved and
        // loaded sets compare without regard to container order.
        var saved = items.Select(x => Describe(x.referenceId, x.inventoryGridPositionX, x.inventoryGridPositionY, x.actualWeight)).OrderBy(x => x).ToList();
        Assert.Contains(saved, x => x.StartsWith("fish_raw at 1,0"));
        // Each slot's entry is an index into the saved item list, and that index is what the slot
        // has on.
        Assert.Equal("hatchet", items[save.GetEntry<int>("slot_tool_2")].referenceId);
        Assert.Equal("jacket_wool", items[save.GetEntry<int>("slot_torso")].referenceId);

        // The load comes from the pause menu's LoadLatest, so it reads the file that sleeping
        // wrote.
        Do("press ui_escape", "wait 1", "click Pause/Buttons/LoadLatest", "wait 1");
        Assert.Equal(saved, Equipment.ItemContainer.Select(x => Describe(x.ReferenceId, x.inventoryGridPositionX, x.inventoryGridPositionY,
            x.ActualWeight)).OrderBy(x => x).ToList());
        // The conditions as saved, less the minute of play since the load.
        foreach (EquipmentItemRuntime.Saveable item in items)
        {
            // A 0.002 tolerance lets decay go on briefly after the load without failing the match.
            Assert.Contains(Equipment.ItemContainer, x => x.ReferenceId == item.referenceId && Math.Abs(x.ActualDecayLevel - item.actualDecayLevel) < 0.002f);
        }
        foreach (EquipmentSlot slot in Equipment.EquipmentSlots)
        {
            int index = save.GetEntry<int>(slot.Id);
            // A negative index stands for an empty slot, so it is compared with a null
            // ReferenceId.
            Assert.Equal(index < 0 ? null : items[index].referenceId, slot.ItemInstance?.ReferenceId);
        }
        Assert.Same(Find(GameData.Hatchet), Equipment.GetItemInEquipmentSlot("slot_tool_2"));
        // What was taken stays taken; what was left is still there.
        Assert.True(Taken("Loot/Fish"));
        Assert.True(Taken("Loot/Hatchet"));
        Assert.False(Taken("Loot/Soda"));
        AssertClean();
    }

    /// <summary>
    /// The weight is rounded to three decimals, so float noise below that cannot break the equality
    /// between the saved and loaded lists.
    /// </summary>
    private static string Describe(string id, int x, int y, float weight) => $"{id} at {x},{y} weighing {weight:0.000}";

    [Fact]
    public void TheHandheldSlotSwitchesWithTheSlotKeysSettingUpTheItemsLogicButNotWhileTheHandsAreBusy()
    {
        NewGame();
        Do("look Loot/Hatchet", "press interaction_use", "wait 1");
        // Each slot has one object per item it can hold. Only the logic of the item in hand is
        // enabled.
        var knife = Logic("slot_tool_1", GameData.Knife);
        var hatchet = Logic("slot_tool_2", GameData.Hatchet);
        // Index 0 is slot_tool_1, so at the start the knife's logic runs and the hatchet's does
        // not.
        Assert.Equal(0, Equipment.EquipmentHandheldIdx);
        Assert.True(knife.enabled);
        Assert.False(hatchet.enabled);

        Do("press interaction_item_slot_2", "wait 1");
        Assert.Equal(1, Equipment.EquipmentHandheldIdx);
        // The animator's item-class integer is 2 with the hatchet in hand and 0 with bare hands.
        Assert.Equal(2, AnimatorInt(Gameplay.AnimItemClass));
        Assert.True(hatchet.enabled);
        Assert.False(knife.enabled);
        Assert.Same(Find(GameData.Hatchet), Equipment.EquipmentHandheldInstance.ItemInstance);
        Assert.Contains(Screen, x => x.StartsWith("HUD/Handheld/"));

        // The next slot is empty: bare hands, and the handheld panel goes.
        Do("press interaction_item_slot_next", "wait 1");
        // Index 2 is an empty slot: nothing is in hand and no handheld panel shows.
        Assert.Equal(2, Equipment.EquipmentHandheldIdx);
        Assert.Equal(0, AnimatorInt(Gameplay.AnimItemClass));
        Assert.False(hatchet.enabled);
        Assert.DoesNotContain(Screen, x => x.StartsWith("HUD/Handheld/"));
        Do("press interaction_item_slot_prev", "wait 1");
        Assert.Equal(1, Equipment.EquipmentHandheldIdx);

        // Busy hands (a log carried in both arms, climbing, starting a fire...): the slot keys do nothing, and nothing can be taken,
        // the prompt says why.
        Do("look Loot/Log", "press interaction_use", "wait 1");
        // While the log is carried the slot key is ignored, so the index stays 1 and the hatchet's
        // logic stays off.
        Do("press interaction_item_slot_1", "wait 1");
        Assert.Equal(1, Equipment.EquipmentHandheldIdx);
        Assert.False(hatchet.enabled);
        Do("look Loot/Soda");
        Assert.Contains("HUD/Interaction/Main/Info: Hands busy", Screen);
        Assert.DoesNotContain(Screen, x => x.StartsWith("HUD/Interaction/Main/Command"));
        // Use with busy hands takes nothing, so the soda is not added.
        Do("press interaction_use", "wait 1");
        Assert.Null(Find(GameData.Soda));
        // interaction_item_action_2 drops the log; the carry label names it as the drop key. Once
        // the log is down, the hatchet's logic comes back on.
        Do("press interaction_item_action_2", "wait 1", "look Loot/Soda");
        Assert.True(hatchet.enabled);
        // With the hands free, Use takes the soda and the slot 1 key returns the knife at index 0.
        Do("press interaction_use", "press interaction_item_slot_1", "wait 1");
        Assert.NotNull(Find(GameData.Soda));
        Assert.Equal(0, Equipment.EquipmentHandheldIdx);
        Assert.True(knife.enabled);
        AssertClean();
    }

    /// <summary>
    /// The slot is found by Id, then its slot object whose descriptor is the item. The method
    /// returns that object's ItemLogicBase, which the test reads through enabled.
    /// </summary>
    private static MelleLio.Game.Mechanics.Equipables.ItemLogicBase Logic(string slot, EquipmentItem item) =>
        Equipment.EquipmentSlots.Find(x => x.Id == slot).ObjectContainer.SlotObjects.Find(x => x.EquipmentItemDescriptor == item)
            .GetComponent<MelleLio.Game.Mechanics.Equipables.ItemLogicBase>();

    /// <summary>
    /// The value is read from the SurvivorAnimator's property list by Id, not from the Unity
    /// Animator.
    /// </summary>
    private static int AnimatorInt(string id) =>
        SurvivorCore.Instance.GetComponent<MelleLio.Game.Survivor.Animation.SurvivorAnimator>().AnimatorProperties.Find(x => x.Id == id).IntValue;

    [Fact]
    public void UsingClothingLyingOnTheGroundSwapsItForWhatIsWornThere()
    {
        NewGame();
        Do("look Loot/Parka");
        Assert.Contains("HUD/Interaction/Main/Label: Parka", Screen);
        Assert.Contains("HUD/Interaction/Main/Command: [E] Wear", Screen);
        // The bars compare the parka with the jacket worn: warmer (5 against 3).
        var warmth = PlayerConsole.Find("HUD/Interaction/Warmth").GetComponent<UIProgressBar>();
        // The bar holds the two warmths over 6: the parka's as Value and the jacket's as MinCap.
        Assert.Equal(5f / 6f, warmth.Value, 3);
        Assert.Equal(3f / 6f, warmth.MinCap, 3);
        // The jacket instance is kept so that after the swap the test can find it lying at the
        // parka's spot.
        EquipmentItemRuntime jacket = Equipment.GetItemInEquipmentSlot("slot_torso");

        Do("press interaction_use", "wait 1");
        EquipmentItemRuntime parka = Equipment.GetItemInEquipmentSlot("slot_torso");
        Assert.Same(GameData.Parka, parka.Reference);
        // The parka keeps the 0.2 decay it had on the ground.
        Assert.Equal(0.2f, parka.ActualDecayLevel, 2);
        Assert.Null(Find(GameData.Jacket));
        Assert.Contains("HUD/NoticeArea/Notices/Notice(Clone)/Label: Parka", Screen);
        // The jacket now lies at the spot as its CurrentItem, the same runtime instance that was
        // worn.
        Assert.Same(jacket, PlayerConsole.Find("Loot/Parka").GetComponent<MelleLio.Game.Mechanics.Interactables.Clothing>().CurrentItem);
        // With only the parka on, cold-proofness equals its 5.
        Assert.Equal(5f, Equipment.ClothingGetColdProofness(), 3);

        // And back.
        Do("look Loot/Parka");
        // The spot now offers the jacket, so Use swaps the two back.
        Assert.Contains("HUD/Interaction/Main/Label: Wool jacket", Screen);
        Do("press interaction_use", "wait 1");
        Assert.Same(jacket, Equipment.GetItemInEquipmentSlot("slot_torso"));
        Assert.Null(Find(GameData.Parka));
        AssertClean();
    }

    [Fact]
    public void ToolsWearWithUseAndBreakWhileWornClothesAgeAndFoodSpoilsWithTime()
    {
        NewGame();
        Do("look Loot/Fish", "press interaction_use", "look Loot/Hatchet", "press interaction_use", "look Loot/Parka", "press interaction_use", "wait 1");
        EquipmentItemRuntime hatchet = Find(GameData.Hatchet);
        EquipmentItemRuntime parka = Find(GameData.Parka);
        EquipmentItemRuntime beans = Find(GameData.Beans);
        EquipmentItemRuntime fish = Find(GameData.FishRaw);
        // The hatchet is picked up at 0.1 decay.
        Assert.Equal(0.1f, hatchet.ActualDecayLevel, 3);

        // Chopping takes the hatchet in hand, and wears it by the chopping's override: the second stump breaks it.
        Do("look Loot/Stump1");
        Assert.Contains("HUD/Interaction/Main/Info: Needs a hatchet in hand", Screen);
        Do("press interaction_item_slot_2", "wait 1", "look Loot/Stump1", "press interaction_use", "wait 3");
        // One stump takes the hatchet from 0.1 to 0.7, so each chop adds 0.6. The second would
        // reach 1.3 and breaks it.
        Assert.Equal(0.7f, hatchet.ActualDecayLevel, 3);
        // Each stump yields two kindling, so there are 2 after the first stump and 4 after the
        // second.
        Assert.Equal(2, Equipment.CountItem(GameData.Kindling));
        Do("look Loot/Stump2", "press interaction_use", "wait 3");
        Assert.True(hatchet.ActualDecayBroken);
        // A broken tool leaves both the container and its slot.
        Assert.Null(Find(GameData.Hatchet));
        Assert.Null(Equipment.GetItemInEquipmentSlot("slot_tool_2"));
        Assert.Equal(4, Equipment.CountItem(GameData.Kindling));

        // A day: the parka worn ages by half its life, the beans by a day of their 720 hours, the raw fish spoils.
        float parkaDecay = parka.ActualDecayLevel;
        float beansDecay = beans.ActualDecayLevel;
        Do("click Debug/GodMode", "click Debug/PassDay", "wait 1");
        // A day of wear adds 0.5 to the worn parka. The beans gain 24/720 ≈ 0.033.
        Assert.Equal(parkaDecay + 0.5f, parka.ActualDecayLevel, 2);
        Assert.Equal(beansDecay + 24f / 720f, beans.ActualDecayLevel, 2);
        Assert.Equal(EquipmentItemRuntime.FoodState.Spoiled, fish.GetFoodState());
        // Without the soda, the fish sits at (1,0) next to the beans.
        Do("press ui_inventory", "click Character/Inventory/Categories/Food", "wait 1", "click Character/Inventory/Backpack/Food/Slot_1_0 right");
        Assert.Contains("Character/Inventory/Context/Title: Spoiled fish", Screen);
        Do("click Character/Inventory/Context/Expanded/Consume", "wait 1");
        Assert.Contains(SurvivorCore.InstanceHealthModule.EnabledAfflictions(), x => x.Data == GameData.FoodPoisoningRisk);
        AssertClean();
    }

    [Fact]
    public void TheHudShowsTheCarriedLogTheHandheldItemThePingsAndWornOutClothes()
    {
        NewGame();
        // At the start the knife is in hand, and the handheld panel shows its controls.
        Assert.Contains("HUD/Handheld/Controls: [LMB] Use |  | <size=120%></size>", Screen);

        // A log is carried in both arms: the hands are busy until it is dropped, where it can be taken again.
        Do("look Loot/Log", "press interaction_use", "wait 1");
        Assert.Contains("HUD/Carry/Label: Carrying a log: RMB to drop it", Screen);
        // HandheldOverrided is true while the log fills both arms, and false once it is dropped.
        Assert.True(Equipment.HandheldOverrided);
        Do("press interaction_item_action_2", "wait 1");
        Assert.Null(Find(GameData.WoodLog));
        Assert.False(Equipment.HandheldOverrided);
        Assert.DoesNotContain(Screen, x => x.StartsWith("HUD/Carry/"));
        GameObject dropped = PlayerConsole.Find("DroppedItem(Clone)");
        // The dropped item is spawned within two units of the survivor.
        Assert.True(Vector3.Distance(dropped.transform.position, SurvivorCore.Instance.transform.position) < 2f);
        Do("look DroppedItem(Clone)");
        Assert.Contains("HUD/Interaction/Main/Label: Wood log", Screen);
        Do("press interaction_use", "wait 1");
        Assert.NotNull(Find(GameData.WoodLog));
        Assert.Contains("HUD/Carry/Label: Carrying a log: RMB to drop it", Screen);

        // Cold: the freezing ping.
        Assert.DoesNotContain(Screen, x => x.StartsWith("HUD/Pings/"));
        // Taking 0.7 from warmth brings the freezing ping within half a second.
        SurvivorCore.InstanceHealthModule.StatAddValue("warmth", -0.7f);
        Do("wait 0.5");
        Assert.Contains("HUD/Pings/Freezing/Blink/Label: Freezing", Screen);

        // A parka worn for a day and more (the log put down first) is worn out: the HUD shows it.
        Do("press interaction_item_action_2", "wait 1", "look Loot/Parka", "press interaction_use", "click Debug/GodMode", "click Debug/PassDay");
        Assert.DoesNotContain(Screen, x => x.StartsWith("HUD/Clothing/"));
        for (int i = 0; i < 5; i++)
        {
            // Each hour adds about 0.5/24 ≈ 0.021, so five hours take the parka from about 0.7 to
            // about 0.804, past 0.8.
            Do("click Debug/PassHour");
        }
        Do("wait 0.5");
        Assert.True(Equipment.GetItemInEquipmentSlot("slot_torso").ActualDecayLevel >= 0.8f);
        Assert.Contains("HUD/Clothing/slot_torso/Label: Worn out", Screen);
        AssertClean();
    }

    [Fact]
    public void DraggingASlotMovesTheItemInTheGridOrDropsItOnTheGroundWhereItCanBeTakenAgain()
    {
        NewGame();
        Do("look Loot/Soda", "press interaction_use", "look Loot/Fish", "press interaction_use", "wait 1");
        Do("press ui_inventory", "click Character/Inventory/Categories/Food", "wait 1");

        // The fish, dragged onto the last cell of the second row.
        Do("drag Character/Inventory/Backpack/Food/Slot_2_0 Character/Inventory/Backpack/Food/Cell_3_1");
        EquipmentItemRuntime fish = Find(GameData.FishRaw);
        Assert.Equal((3, 1), (fish.inventoryGridPositionX, fish.inventoryGridPositionY));
        Assert.Contains("Character/Inventory/Backpack/Food/Slot_3_1 [button]", Screen);
        Assert.DoesNotContain("Character/Inventory/Backpack/Food/Slot_2_0 [button]", Screen);

        // The soda, dragged out to the drop zone: it lies at the survivor's feet.
        float weight = Equipment.ItemsGetWeight();
        // Dropping on the Drop zone takes the soda out of the container, so the carried weight
        // goes down.
        Do("drag Character/Inventory/Backpack/Food/Slot_1_0 Character/Inventory/Drop");
        Assert.Null(Find(GameData.Soda));
        Assert.True(Equipment.ItemsGetWeight() < weight);
        // Pressing ui_inventory again closes the screen before looking at the dropped soda in the
        // world.
        Do("press ui_inventory", "wait 1", "look DroppedItem(Clone)");
        Assert.Contains("HUD/Interaction/Main/Label: Soda", Screen);
        Do("press interaction_use", "wait 1");
        Assert.NotNull(Find(GameData.Soda));
        AssertClean();
    }

    [Fact]
    public void CarryingMoreThanTheMaximumWeightIsOverWeightUntilTheLoadIsLightened()
    {
        NewGame();
        float energy = Stat("energy");
        Do("look Loot/Rock", "press interaction_use", "wait 1");
        EquipmentItemRuntime rock = Find(GameData.HeavyRock);
        // The rock on its own takes the load over MaxWeight.
        Assert.True(Equipment.ItemsGetWeight() > Equipment.MaxWeight);
        Assert.True(Equipment.OverWeight);
        Do("wait 3");
        // MinutesOverWeight starts counting once the load is over.
        Assert.True(Equipment.MinutesOverWeight > 0);
        // Its first minute, and each hour after, tires the survivor.
        Assert.True(energy - Stat("energy") > 0.05f);

        // The two-by-two rock goes beside the jacket worn and the matches in the materials grid; the weight shows over.
        Do("press ui_inventory", "click Character/Inventory/Categories/Craft", "wait 1");
        Assert.Equal((2, 0), (rock.inventoryGridPositionX, rock.inventoryGridPositionY));
        // The default units show kilograms with one decimal against the maximum of 20.
        Assert.Contains($"Character/Inventory/Weight: {Equipment.ItemsGetWeight():0.0}/20 kg", Screen);
        var inventory = MelleLio.UI.Character.UIInventory.instance;
        // The weight label's colour switches between labelWeightOver and labelWeightOkay as the
        // load crosses the maximum.
        Assert.Equal(inventory.labelWeightOver, inventory.labelWeight.color);
        Do("click Character/Inventory/Backpack/Craft/Slot_2_0 right");
        Assert.Contains("Character/Inventory/Context/Title: Heavy rock", Screen);
        Do("click Character/Inventory/Context/Expanded/Destroy", "wait 1");
        Assert.False(Equipment.OverWeight);
        Assert.Equal(inventory.labelWeightOkay, inventory.labelWeight.color);
        Do("wait 2");
        // Once the load is light enough the counter goes back to 0.
        Assert.Equal(0, Equipment.MinutesOverWeight);
        AssertClean();
    }

    [Fact]
    public void TheClothingPanelsDetailsDropWhatIsWornToLieOnTheGroundWhereItCanBeWornAgain()
    {
        NewGame();
        // Hovering a clothing slot shows its details panel, and the pointer moving away hides it.
        Do("press ui_inventory", "wait 1", "hover Character/Inventory/Clothing/slot_torso", "wait 1");
        Assert.Contains("Character/Inventory/Clothing/slot_torso/Details/Title: Wool jacket", Screen);
        // The pointer leaving the slot hides its details; coming back shows them again.
        Do("hover Character/Inventory/Weight", "wait 1");
        Assert.DoesNotContain(Screen, x => x.StartsWith("Character/Inventory/Clothing/slot_torso/Details/"));
        Do("hover Character/Inventory/Clothing/slot_torso", "wait 1");
        Assert.Contains("Character/Inventory/Clothing/slot_torso/Details/Drop [button]", Screen);
        // The jacket's details offer Drop but no Shred.
        Assert.DoesNotContain("Character/Inventory/Clothing/slot_torso/Details/Shred [button]", Screen);
        EquipmentItemRuntime jacket = Equipment.GetItemInEquipmentSlot("slot_torso");

        Do("click Character/Inventory/Clothing/slot_torso/Details/Drop", "wait 1");
        Assert.Null(Equipment.GetItemInEquipmentSlot("slot_torso"));
        Assert.DoesNotContain(Screen, x => x.StartsWith("Character/Inventory/Clothing/slot_torso/Details/"));
        // With nothing on the torso, cold-proofness is 0.
        Assert.Equal(0f, Equipment.ClothingGetColdProofness());
        // Closing the inventory first lets the look command reach the dropped jacket in the world.
        Do("press ui_inventory", "wait 1", "look DroppedClothing(Clone)");
        Assert.Contains("HUD/Interaction/Main/Label: Wool jacket", Screen);
        Do("press interaction_use", "wait 1");
        // The jacket worn again is the same runtime instance that was dropped.
        Assert.Same(jacket, Equipment.GetItemInEquipmentSlot("slot_torso"));
        Assert.Contains("HUD/NoticeArea/Notices/Notice(Clone)/Label: Wool jacket", Screen);
        AssertClean();
    }
}
