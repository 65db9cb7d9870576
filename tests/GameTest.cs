using System;
using System.Collections.Generic;
using System.IO;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.UI.Character;
using UnityEngine;
using Xunit;

// A test of the game as the player runs it: the start booted on a fresh data folder, the game's log captured, commands typed.
public abstract class GameTest : IDisposable
{
    protected readonly string dataRoot;
    /// <summary>
    /// The console's own output goes to a writer nothing reads; the game's output is the separate
    /// log.
    /// </summary>
    protected readonly PlayerConsole console = new PlayerConsole(new StringWriter());
    protected readonly StringWriter log = new StringWriter();
    /// <summary>
    /// Taken before the constructor redirects Console.Out, so that Dispose can put it back.
    /// </summary>
    private readonly TextWriter stdout = Console.Out;

    protected GameTest(string name)
    {
        // A new GUID folder for each test object, so no test sees another's saves or settings.
        dataRoot = Path.Combine(Path.GetTempPath(), name + "-tests-" + Guid.NewGuid().ToString("N"));
        // Redirected before Boot, so that what the boot itself logs is checked too.
        Console.SetOut(log);
        GameStart.Boot(dataRoot);
    }

    public void Dispose()
    {
        Console.SetOut(stdout);
        Directory.Delete(dataRoot, true);
    }

    protected static List<string> Screen => PlayerConsole.ScreenLines();

    // A new game (0 easy, 1 hard) without the tutorial, played on until the intro cutscene is over.
    protected void NewGame(int difficulty = 1)
    {
        Do("click Globals/Modal/Buttons/Ok", "click Canvas/MainMenu/Buttons/New");
        for (int i = 0; i < difficulty; i++)
        {
            Do("click Canvas/NewGame/Difficulty/Next");
        }
        Do("click Canvas/NewGame/Tutorial/Previous", "click Canvas/NewGame/Start", "wait 3");
    }

    // Nothing the game ran threw, and it logged no exception.
    protected void AssertClean()
    {
        Assert.Empty(EngineHost.Exceptions);
        Assert.DoesNotContain("Exception:", log.ToString());
    }

    // The player's drag of the item's backpack slot (its category's tab first) onto the interactable's slot of that name: true if the slot took it.
    protected bool Put(string slot, EquipmentItemRuntime item)
    {
        EquipmentItem.BackpackCategory category = item.Reference.backpackDisplayCategory;
        int count = SurvivorCore.InstanceEquipmentModule.CountItem(item.Reference);
        Do("click Character/Inventory/Categories/" + category,
            $"drag Character/Inventory/Backpack/{category}/Slot_{item.inventoryGridPositionX}_{item.inventoryGridPositionY} {OutputSlot(slot)}");
        // A drop in the count is the only sign that the slot took the item.
        return SurvivorCore.InstanceEquipmentModule.CountItem(item.Reference) < count;
    }

    // The interactable's slot of that name on the inventory page, as `screen` shows it.
    protected static string OutputSlot(string slot)
    {
        int index = UIInventory.instance.LastOutputDescriptors.FindIndex(x => x.identifier == slot);
        // The first clone has no suffix and the others "#n" with n one above the index; index 2
        // gives "#3". Index 0 and a missing slot (-1) both give the plain name.
        return "Character/Inventory/Outputs/OutputSlot(Clone)" + (index > 0 ? "#" + (index + 1) : "");
    }

    // The player's double click on the interactable's slot of that name: the item in it comes out into the backpack.
    protected void TakeOut(string slot) => Do($"click {OutputSlot(slot)}/Slot double");

    protected void Do(params string[] lines)
    {
        foreach (string line in lines)
        {
            console.Execute(line);
        }
    }
}
