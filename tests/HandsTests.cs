/*
 * Exercises console commands other than plain clicks: hover, right-click, drag, and key presses
 * while a binding listens. Each test starts on the base's freshly booted main menu. Tests either
 * start an easy game or stay in the menus, and most end with AssertClean. The exception test
 * instead checks that EngineHost and the log recorded the handler's exception and that play
 * continues afterward.
 */
using System;
using System.Linq;
using MelleLio.Game.Mechanics.Interactables;
using MelleLio.Game.Survivor;
using UnityEngine;
using Xunit;

// The player's hands beyond the click: the pointer over tabs and slots, a modal window covering the menu, a handler's exception,
// and a row of several same-named ones.
[Collection("Engine")]
public class HandsTests : GameTest
{
    /// <summary>
    /// "hands" prefixes this class's temporary data folder.
    /// </summary>
    public HandsTests() : base("hands")
    {
    }

    [Fact]
    public void HoveringATabShowsItsHintOnTheBackpackPanelAndASlotItsContextMenuWhichARightClickExpands()
    {
        // Easy is used because its kit includes the hunting knife, which fills Tool slot 0_0.
        NewGame(0);
        Do("press ui_inventory", "wait 1", "hover Character/Inventory/Categories/Food");
        Assert.Contains("Character/Inventory/Categories/Hover: What is eaten and drunk", Screen);
        Do("hover Character/Inventory/Categories/Tool");
        Assert.Contains("Character/Inventory/Categories/Hover: Knives, hatchets and what else is held in hand", Screen);
        Do("hover Character/Inventory/Backpack/Tool/Slot_0_0", "wait 0.5");
        // Hovering a backpack slot replaces the category hint, and after half a second the compact
        // context menu for the slot's item appears.
        Assert.DoesNotContain(Screen, x => x.StartsWith("Character/Inventory/Categories/Hover"));
        Assert.Contains("Character/Inventory/Context/Title: Hunting knife", Screen);
        Assert.Contains("Character/Inventory/Context/Compact/More: More", Screen);
        Do("click Character/Inventory/Backpack/Tool/Slot_0_0 right");
        Assert.Contains("Character/Inventory/Context/Expanded/Cancel [button]", Screen);
        AssertClean();
    }

    [Fact]
    public void TheFirstStartsNoticeCoversTheMenuUntilItIsClosed()
    {
        Do("click Canvas/MainMenu/Buttons/New");
        // Before Ok dismisses the notice, clicking New does not bring up the new-game page's Start
        // button.
        Assert.DoesNotContain("Canvas/NewGame/Start [button]", Screen);
        Do("click Globals/Modal/Buttons/Ok", "click Canvas/MainMenu/Buttons/New");
        Assert.Contains("Canvas/NewGame/Start [button]", Screen);
        AssertClean();
    }

    [Fact]
    public void AHandlersExceptionIsLoggedAndThePlayGoesOn()
    {
        NewGame(0);
        // Using the birch bark picks up tinder, and using the campfire opens the fire's output
        // slots on the inventory page that Put and OutputSlot use.
        Do("look Island/Camp/BirchBark", "press interaction_use", "look Island/Camp/LeanTo/Campfire", "press interaction_use", "wait 1");
        // The fire's tinder slot shows with no item in it: the game's own drag of it fails on the missing item.
        Do("drag Character/Inventory/Outputs/OutputSlot(Clone)/Slot Character/Inventory/Backpack/Craft/Cell_3_2");
        // The exception is recorded in EngineHost.Exceptions and written to the log. The test has
        // no AssertClean, because that would fail on the recorded exception.
        Assert.IsType<ArgumentOutOfRangeException>(EngineHost.Exceptions.First());
        Assert.Contains("Exception: System.ArgumentOutOfRangeException", log.ToString());
        // Put returns true only if the backpack count of that item dropped, so these show the game
        // still takes items after the exception.
        Assert.True(Put("tinder", SurvivorCore.InstanceEquipmentModule.FindItem(GameData.Tinder)));
        Assert.True(Put("starter", SurvivorCore.InstanceEquipmentModule.FindItem(GameData.Matches)));
        Do("wait 4");
        Assert.Equal(FireState.BURNING, PlayerConsole.Find("Island/Camp/LeanTo/Campfire", false).GetComponent<Fire>().State);
    }

    [Fact]
    public void TheSecondRowOfTheBindingsIsRebound()
    {
        // Clicking the second row's key starts listening. The short waits give the listener time
        // before and after DownArrow is pressed.
        Do("click Globals/Modal/Buttons/Ok", "click Canvas/MainMenu/Buttons/Settings", "click Canvas/Settings/Tabs/Controls",
            "click Canvas/Settings/Controls/List/Binding(Clone)#2/Key", "wait 0.2", "press DownArrow", "wait 0.1");
        Assert.Contains("Canvas/Settings/Controls/List/Binding(Clone)#2/Key/Label: Down Arrow", Screen);
        // The first row keeps W, so only the clicked row was rebound.
        Assert.Contains("Canvas/Settings/Controls/List/Binding(Clone)/Key/Label: W", Screen);
        // Scroll's two rows (up and down) are bound to the mouse wheel.
        Assert.Equal(2, Screen.Count(x => x.EndsWith("/Key/Label: Mouse Wheel")));
        Assert.DoesNotContain(Screen, x => x.EndsWith("MISSING BINDING"));
        Do("click Canvas/Settings/Controls/Buttons/Apply", "press DownArrow");
        // After Apply, pressing DownArrow reads as -1 on movement_y.
        Assert.Equal(-1f, Control.ListenAxis("movement_y"));
        AssertClean();
    }
}
