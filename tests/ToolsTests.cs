using System.Collections.Generic;
using System.Linq;
using MelleLio.Engine;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.UI.Character;
using UnityEngine;
using Xunit;

// The handheld tools and the water bottle, used as the player would from a new game on easy without the tutorial.
[Collection("Engine")]
public class ToolsTests : GameTest
{
    public ToolsTests() : base("tools")
    {
        // Every test starts from a new game with tutorials off, so no tutorial pauses time during
        // the waits.
        Do("click Globals/Modal/Buttons/Ok", "click Canvas/MainMenu/Buttons/New", "click Canvas/NewGame/Tutorial/Previous", "click Canvas/NewGame/Start",
            "wait 12");
    }

    private static SurvivorEquipment Equipment => SurvivorCore.InstanceEquipmentModule;

    [Fact]
    public void TheRiverOpensTheContainersTabFillsTheBottleDraggedOntoItsSlotAndTheWaterIsDrunkGivingTheBottleBack()
    {
        Do("look Tools/Bottle", "press interaction_use", "wait 1", "look Island/Camp/River", "press interaction_use", "wait 1");
        // Left before it is full, the river gives the bottle back.
        Do("drag Character/Inventory/Backpack/Containers/Slot_0_0 Character/Inventory/Outputs/OutputSlot(Clone)", "wait 1.5", "press ui_escape", "wait 3");
        Assert.NotNull(Equipment.FindItem(GameData.Bottle));
        Assert.Null(Equipment.FindItem(GameData.Water));
        Do("look Island/Camp/River", "press interaction_use", "wait 1");
        Assert.Contains("Character/Inventory/Categories/Containers [button, disabled]", Screen);
        Assert.Contains("Character/Inventory/Backpack/Containers/Slot_0_0 [button]", Screen);
        Assert.Contains("Character/Inventory/Outputs/OutputSlot(Clone)/Label: Container", Screen);
        // Laid out as the other grids: the tab's hint under the pointer, a left click opens no context menu, and a cell to move the bottle to.
        Do("click Character/Inventory/Backpack/Containers/Slot_0_0", "hover Character/Inventory/Categories/Containers");
        Assert.Contains("Character/Inventory/Categories/Hover: Bottles and what else holds a liquid", Screen);
        Assert.DoesNotContain("Character/Inventory/Context/Expanded/Cancel [button]", Screen);
        // Dropping on a cell moves the slot there, so it is then named Slot_2_0.
        Do("drag Character/Inventory/Backpack/Containers/Slot_0_0 Character/Inventory/Backpack/Containers/Cell_2_0");
        Assert.Contains("Character/Inventory/Backpack/Containers/Slot_2_0 [button]", Screen);
        // The bottle dragged onto the river's slot: it fills in three seconds.
        EquipmentItemRuntime bottle = Equipment.FindItem(GameData.Bottle);
        Do("drag Character/Inventory/Backpack/Containers/Slot_2_0 Character/Inventory/Outputs/OutputSlot(Clone)");
        // While the river fills it, the bottle is not among the survivor's items.
        Assert.False(Equipment.ContainsItem(bottle));
        Do("wait 4");
        EquipmentItemRuntime water = Equipment.FindItem(GameData.Water);
        // The water keeps the same bottle runtime, and that bottle comes back once the water is
        // drunk.
        Assert.Same(bottle, water.containerItem);
        // A river's water is safe to drink as it is (the interaction marks water from a collider named River so).
        Assert.False(water.FoodIsRaw());
        Assert.Contains("Character/Inventory/Categories/Liquids [button, disabled]", Screen);
        // Thirst is first lowered by 0.4 so there is room for the drink to raise it by more than
        // 0.15.
        SurvivorCore.InstanceHealthModule.StatAddValue("thirst", -0.4f);
        float thirst = SurvivorCore.InstanceHealthModule.StatGetValue("thirst");
        Do("click Character/Inventory/Backpack/Liquids/Slot_0_0 right", "click Character/Inventory/Context/Expanded/Consume", "wait 1");
        Assert.True(SurvivorCore.InstanceHealthModule.StatGetValue("thirst") > thirst + 0.15f);
        Assert.False(Equipment.ContainsItem(water));
        Assert.True(Equipment.ContainsItem(bottle));
        AssertClean();
    }

    [Fact]
    public void StandingInTheRiverWetsTheWornJacketWhoseSleevesInViewTakeItsWetness()
    {
        EquipmentItemRuntime jacket = Equipment.GetItemInEquipmentSlot("slot_torso");
        // The worn jacket starts dry.
        Assert.Equal(0f, jacket.ActualWetness);
        Do("look Island/Camp/River", "wait 6");
        Assert.True(jacket.ActualWetness > 0.1f, "wetness " + jacket.ActualWetness);
        Renderer sleeves = PlayerConsole.Find("Survivor", false).GetComponentsInChildren<MelleLio.Game.Mechanics.Equipables.ItemClothing>(true)
            .Single(x => x.name == GameData.Jacket.Id).MaterialsRenderer;
        // The sleeves' shader wetness matches the item's wetness to three decimals.
        Assert.Equal(jacket.ActualWetness, sleeves.materials[0].GetFloat("_Wetness"), 3);
        AssertClean();
    }

    // The compass and the watch are put on like clothes into their own slots; held up, the needle points against the heading and the
    // watch shows the island's time and the survivor's needs.
    [Fact]
    public void TheCompassNeedleTurnsAgainstTheHeadingAndTheWatchShowsTheTimeAndNeeds()
    {
        Do("look Tools/Compass", "press interaction_use", "wait 1", "look Tools/Watch", "press interaction_use", "wait 1");
        Assert.Same(GameData.Compass, Equipment.GetItemInEquipmentSlot(GameData.SlotCompass).Reference);
        Assert.Same(GameData.Watch, Equipment.GetItemInEquipmentSlot(GameData.SlotWatch).Reference);
        var compass = PlayerConsole.Find("Survivor", false).GetComponentInChildren<MelleLio.Game.Mechanics.Equipables.ItemCompass>(true);
        var needles = new List<float>();
        foreach (string target in new[] { "Tools/Watch", "Island/Camp/River" })
        {
            Do("look " + target, "press ui_context_b 2");
            // The needle should point at minus the heading minus 180. A heading of 90 gives -270,
            // the same as 90. DeltaAngle handles the wrap, and up to 6 degrees of difference is
            // allowed.
            float expected = -SurvivorCore.Instance.transform.localRotation.eulerAngles.y - 180f;
            Assert.True(Mathf.Abs(Mathf.DeltaAngle(expected, compass.Needle.transform.localRotation.eulerAngles.y)) < 6f,
                target + ": heading " + SurvivorCore.Instance.transform.localRotation.eulerAngles.y + ", needle " + compass.Needle.transform.localRotation.eulerAngles.y);
            needles.Add(compass.Needle.transform.localRotation.eulerAngles.y);
        }
        // The two headings must differ by more than 20 degrees, so the needle has to turn and
        // cannot pass by matching one angle by chance.
        Assert.True(Mathf.Abs(Mathf.DeltaAngle(needles[0], needles[1])) > 20f, "needles " + needles[0] + ", " + needles[1]);
        Assert.False(compass.IsVisible);
        Assert.False(Equipment.HandheldOverrided);

        var watch = PlayerConsole.Find("Survivor", false).GetComponentInChildren<MelleLio.Game.Mechanics.Equipables.ItemWatch>(true);
        Do("press ui_map_pushpin 1");
        var time = MelleLio.Engine.Environment.EnvironmentCore.Instance;
        int minutes = time.CurrentHour * 60 + time.CurrentMinute;
        // Either the current minute or the one before is accepted, because the island's clock may
        // tick after the watch last updated. For example, 7:05 is 425 minutes, which allows
        // "07:05" or "07:04".
        Assert.Contains(watch.TextMeshHours.text, new[] { minutes, minutes - 1 }.Select(x => (x / 60).ToString("00") + ":" + (x % 60).ToString("00")));
        // The hunger bar shows one character per thirteenth of hunger, so a hunger of 0.6 gives
        // 0.6 × 13 = 7.8, rounded to 8 characters.
        Assert.Equal(Mathf.RoundToInt(SurvivorCore.InstanceHealthModule.StatGetValue("hunger") * 13), watch.HungerBar.text.Length);
        Assert.False(watch.IsVisible);

        // Both stay on through a sleep's save and its load.
        Do("look Island/Camp/Cot", "press interaction_use", "wait 7", "press ui_escape", "wait 1", "click Pause/Buttons/LoadLatest", "wait 1");
        Assert.Same(GameData.Compass, Equipment.GetItemInEquipmentSlot(GameData.SlotCompass).Reference);
        Assert.Same(GameData.Watch, Equipment.GetItemInEquipmentSlot(GameData.SlotWatch).Reference);
        AssertClean();
    }

    // A lightstick hooked on glows and burns down with the island's minutes (two hours), then is gone and the light goes out.
    [Fact]
    public void TheLightstickHookedOnGlowsAndBurnsDownUntilItIsGone()
    {
        GameObject glow = PlayerConsole.Find("Survivor", false).GetComponentInChildren<MelleLio.Game.Mechanics.Equipables.ItemLightstick>().RenderObject;
        // The glow stays off until a lightstick is hooked on.
        Assert.False(glow.activeSelf);
        Do("look Tools/Lightstick", "press interaction_use", "wait 1");
        EquipmentItemRuntime stick = Equipment.GetItemInEquipmentSlot(GameData.SlotLightstick);
        Assert.Same(GameData.Lightstick, stick.Reference);
        Assert.True(glow.activeSelf);
        float decay = stick.ActualDecayLevel;
        Do("click Debug/PassHour", "wait 0.5");
        // One passed hour uses up about half the stick (between 0.45 and 0.55), so the second hour
        // burns it out.
        Assert.InRange(stick.ActualDecayLevel - decay, 0.45f, 0.55f);
        Assert.True(glow.activeSelf);
        Do("click Debug/PassHour", "wait 0.5");
        // A burnt-out stick leaves both its slot and the survivor's items.
        Assert.Null(Equipment.GetItemInEquipmentSlot(GameData.SlotLightstick));
        Assert.False(Equipment.ContainsItem(stick));
        Assert.False(glow.activeSelf);
        AssertClean();
    }
}
