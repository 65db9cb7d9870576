using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelleLio.Engine;
using MelleLio.Engine.Environment;
using MelleLio.Engine.Saves;
using MelleLio.Game.Mechanics;
using MelleLio.Game.Mechanics.Doors;
using MelleLio.Game.Mechanics.Interactables;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Interaction;
using MelleLio.UI.Character;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

// The world's interactables around the shelter, used as the player would from a new game on easy without the tutorial:
// look at one, press interaction_use, put items into its slots, wait.
[Collection("Engine")]
public class InteractablesTests : GameTest
{
    private const string Camp = "Island/Camp/";

    public InteractablesTests() : base("interactables")
    {
        // Each test starts from a fresh new game with the tutorial turned off. The twelve seconds
        // let the world finish loading.
        Do("click Globals/Modal/Buttons/Ok", "click Canvas/MainMenu/Buttons/New", "click Canvas/NewGame/Tutorial/Previous", "click Canvas/NewGame/Start",
            "wait 12");
    }

    private static SurvivorEquipment Equipment => SurvivorCore.InstanceEquipmentModule;

    private static float Stat(string id) => SurvivorCore.InstanceHealthModule.StatGetValue(id);

    private static int Count(EquipmentItem item) => Equipment.CountItem(item);

    private static T Logic<T>(string name) where T : Component => PlayerConsole.Find(Camp + name, false).GetComponent<T>();

    private static object Get(object target, string member) => Kit.Get(target, member);

    private Dictionary<string, SaveContainer> LatestSave()
    {
        // The newest .sav by write time is the one the last sleep wrote. ToDictionary throws if
        // two containers share an Id, so ids in a save must be unique.
        string path = Directory.GetFiles(Path.Combine(dataRoot, GameStart.ProductName, "Saves"), "*.sav").OrderBy(File.GetLastWriteTimeUtc).Last();
        return JsonConvert.DeserializeObject<List<SaveContainer>>(File.ReadAllText(path)).ToDictionary(x => x.Id);
    }

    // Birch bark into the campfire's tinder slot and a match into its starter: the fire catches after the match's three seconds.
    private void LightTheCampfire()
    {
        EquipmentItemRuntime tinder = Equipment.CreateAndAddItem(GameData.Tinder);
        Do("look " + Camp + "LeanTo/Campfire", "press interaction_use", "wait 1");
        Put("tinder", tinder);
        Put("starter", Equipment.FindItem(GameData.Matches));
        // Four seconds cover the match's three second animation before the fire catches.
        Do("wait 4");
    }

    /// <summary>
    /// This reads the descriptors the inventory last displayed, so it is current only after the
    /// panel has refreshed.
    /// </summary>
    private static List<string> Slots => UIInventory.instance.LastOutputDescriptors.Select(x => x.identifier).ToList();

    /// <summary>
    /// The load goes through the pause menu, so the escape press must open it first.
    /// </summary>
    private void LoadLatest() => Do("press ui_escape", "wait 1", "click Pause/Buttons/LoadLatest", "wait 1");

    [Fact]
    public void SleepingOnTheCotPassesTimeRestoresEnergyWearsTheCotSavesAndTheLoadBringsItsWearBack()
    {
        Do("look " + Camp + "Cot");
        Assert.Contains("HUD/Interaction/Main/Label: Cot", Screen);
        Assert.Contains("HUD/Interaction/Main/Command: [E] Sleep", Screen);
        // A tired, chilled survivor: the cot restores 0.1 energy an hour against the 0.04 an hour spent, and warmth beyond the cold's loss.
        SurvivorCore.InstanceHealthModule.StatAddValue("energy", -0.6f);
        SurvivorCore.InstanceHealthModule.StatAddValue("warmth", -0.3f);
        float energy = Stat("energy");
        float warmth = Stat("warmth");
        int minutes = EnvironmentCore.Instance.GameplayMinutes;

        Do("press interaction_use", "wait 1");
        var cot = Logic<SleepingSpot>("Cot");
        Assert.Equal(SleepingSpot.SleepingMode.sleeping, cot.SleepingState);
        Assert.Contains("HUD/Sleeping/Title: Sleeping", Screen);
        Assert.True(SurvivorCore.InstanceHealthModule.IsResting);

        Do("wait 6");
        Assert.Equal(SleepingSpot.SleepingMode.none, cot.SleepingState);
        Assert.DoesNotContain("HUD/Sleeping/Title: Sleeping", Screen);
        int slept = EnvironmentCore.Instance.GameplayMinutes - minutes;
        // Six game hours, give or take 15 minutes: 345 to 375.
        Assert.InRange(slept, 6 * 60 - 15, 6 * 60 + 15);
        // The net gain is 0.1 - 0.04 = 0.06 an hour, so six hours give about 0.36, inside 0.3 to
        // 0.6.
        Assert.InRange(Stat("energy") - energy, 0.3f, 0.6f);
        Assert.True(Stat("warmth") > warmth + 0.1f);
        // Easy halves the shelter decay: 0.05 an hour asleep, 0.01 an hour awake.
        float condition = (float)Get(cot, "Condition");
        // With slept at 360 minutes the expected condition is 1 - 0.025 * 6 = 0.85, and the
        // accepted window is 0.84 to 0.855. The wider lower margin leaves room for wear before and
        // after the sleep.
        Assert.InRange(condition, 1f - 0.025f * slept / 60f - 0.01f, 1f - 0.025f * slept / 60f + 0.005f);
        Assert.Contains(Screen, x => x.EndsWith("/Category: Slept well"));

        // The save on waking holds the wear; a few minutes awake since wore it a little more, which the load takes back.
        float saved = LatestSave().Values.Single(x => x.Id.StartsWith("sleepingSpot_") && x.GetEntry<float>("c") < 1f).GetEntry<float>("c");
        Assert.InRange(saved - condition, 0f, 0.001f);
        LoadLatest();
        // A load builds the scene objects again. References taken before it are stale, so every
        // check after a load fetches its component anew through Logic.
        Assert.NotSame(cot, Logic<SleepingSpot>("Cot"));
        // The load must not add wear. It may only take back the small awake wear, at most 0.0005
        // below the saved value.
        Assert.InRange((float)Get(Logic<SleepingSpot>("Cot"), "Condition"), saved - 0.0005f, saved);
        AssertClean();
    }

    [Fact]
    public void TinderThenMatchesLightTheFireWhichHeatsTheLeanToTakesFuelIsPutOutByWaterAndBurnsOut()
    {
        // Birch bark lies by the lean-to.
        Do("look " + Camp + "BirchBark", "press interaction_use", "wait 1");
        EquipmentItemRuntime tinder = Equipment.FindItem(GameData.Tinder);
        EquipmentItemRuntime sticks = Equipment.CreateAndAddItem(GameData.Sticks);
        EquipmentItemRuntime beans = Equipment.FindItem(GameData.Beans);
        var fire = Logic<Fire>("LeanTo/Campfire");
        var leanTo = Logic<EnvironmentTempVolume>("LeanTo/Volume");
        Do("look " + Camp + "LeanTo/Campfire");
        Assert.Contains("HUD/Interaction/Main/Label: Campfire", Screen);

        Do("press interaction_use", "wait 1");
        Assert.True(UIInventory.instance.doozyView.IsVisible);
        Assert.Equal(new[] { "tinder" }, Slots);
        // Beans are no tinder: the slot refuses them and they stay in the backpack.
        Assert.False(Put("tinder", beans));
        Assert.True(Equipment.ContainsItem(beans));
        Assert.True(Put("tinder", tinder));
        Assert.Equal(2, Count(GameData.Tinder));
        Assert.Equal(new[] { "tinder", "starter" }, Slots);
        SurvivorCore.InstanceHealthModule.StatAddValue("stamina", -0.5f);
        float stamina = Stat("stamina");
        Assert.True(Put("starter", Equipment.FindItem(GameData.Matches)));
        // Striking costs the match's 0.02 and the starter's 0.05 stamina (a novice pays in full).
        Assert.Equal(stamina - 0.07f, Stat("stamina"), 3);
        // The matches' animation runs its three seconds with the hands busy, then the fire catches.
        Assert.Equal(FireState.IDLE, fire.State);
        Assert.True(Equipment.HandheldOverrided);
        Do("wait 2");
        Assert.Equal(FireState.IDLE, fire.State);
        // At 2 seconds the fire is still idle. At 3.5 it has passed the match's three seconds.
        Do("wait 1.5");
        Assert.Equal(FireState.BURNING, fire.State);
        Assert.False(Equipment.HandheldOverrided);
        Assert.Equal(1, fire.FireStartsLeft);
        Assert.True(((Light)Get(fire, "lightInstance")).enabled);
        Assert.True(((SurvivorDamageVolume)Get(fire, "fireDamageVolume")).IsActive);
        Assert.True(((List<SurvivorStatsRestoreVolume>)Get(fire, "statRestoreVolume")).Single().IsActive);
        Assert.Contains(fire, leanTo.HeaterInstances);
        Assert.Equal(1, Count(GameData.Matches));

        // It burns for 30 minutes: ten minutes on, sticks add a quarter of that.
        Do("wait 10", "look " + Camp + "LeanTo/Campfire", "press interaction_use", "wait 1");
        Assert.Equal(new[] { "fuel", "base" }, Slots);
        float left = fire.FireTimeLeft;
        // About eleven minutes have gone from the 30, leaving roughly 18.
        Assert.InRange(left, 16f, 20f);
        Assert.True(Put("fuel", sticks));
        // A quarter of the 30 minute burn is 7.5. Float equality holds only if the fuel adds
        // exactly that.
        Assert.Equal(left + 7.5f, fire.FireTimeLeft);

        // Water from a bottle puts it out without using up a start, and gives the bottle back.
        EquipmentItemRuntime water = new EquipmentItemRuntime(GameData.Water) { containerItem = new EquipmentItemRuntime(GameData.Bottle) };
        Equipment.AddItem(water);
        Assert.True(Put("fuel", water));
        Assert.Equal(FireState.IDLE, fire.State);
        // Lighting had taken the starts to 1. Putting the fire out with water gives that start
        // back, so the count is 2 again, not 1.
        Assert.Equal(2, fire.FireStartsLeft);
        Assert.DoesNotContain(fire, leanTo.HeaterInstances);
        Assert.Equal(1, Count(GameData.Bottle));
        Assert.False(((Light)Get(fire, "lightInstance")).enabled);

        // The fire's slots come again with the food shown, which closes the character screen and with it the interaction.
        Do("wait 1");
        Assert.DoesNotContain("Character/Inventory/Title: Inventory", Screen);
        Assert.Null(fire.SurvivorCoreInstance);

        // Lit again with the last match, it burns out after its half hour: back to idle, one start left.
        Do("press interaction_use", "wait 1");
        Assert.Equal(new[] { "tinder" }, Slots);
        Assert.True(Put("tinder", Equipment.FindItem(GameData.Tinder)));
        Assert.True(Put("starter", Equipment.FindItem(GameData.Matches)));
        Do("wait 4");
        Assert.Equal(FireState.BURNING, fire.State);
        Assert.Equal(0, Count(GameData.Matches));
        // 31 minutes is past the 30 minute burn.
        Do("wait 31");
        Assert.Equal(FireState.IDLE, fire.State);
        Assert.Equal(1, fire.FireStartsLeft);
        Assert.False(((SurvivorDamageVolume)Get(fire, "fireDamageVolume")).IsActive);
        AssertClean();
    }

    [Fact]
    public void TheShedDoorStaysLockedWithoutItsKeyThenOpensAndClosesTheTreeIsPassedTheChimeCoolsDownAndTheLadderClimbs()
    {
        var door = Logic<SimpleDoor>("ShedDoor");
        Transform panel = door.TargetMesh.transform;
        Do("look " + Camp + "ShedDoor");
        Assert.Contains("HUD/Interaction/Main/Label: Shed door", Screen);
        Do("press interaction_use", "wait 1");
        Assert.True(door.LockedStatus);
        Assert.False(door.OpenStatus);
        Assert.Contains("HUD/Subtitle: Locked. The key must be around here.", Screen);
        // Walking straight at it (from the carving bench's side), the shut door stops the survivor.
        string[] walk = { "look " + Camp + "CarvingBench", "look " + Camp + "ShedDoor", "axis movement_y 1", "wait 2", "axis movement_y 0" };
        Do(walk);
        // This assumes the door lies across the z axis, with the survivor starting at the lower z.
        Assert.True(SurvivorCore.Instance.transform.position.z < door.transform.position.z);

        // Its key lies on the path to the shed; open, the door lets the survivor through.
        Do("look " + Camp + "ShedKey", "press interaction_use", "wait 1", "look " + Camp + "ShedDoor", "press interaction_use", "wait 2");
        Assert.False(door.LockedStatus);
        Assert.True(door.OpenStatus);
        // The open panel stands at 100 degrees, checked to whole degrees.
        Assert.Equal(100f, panel.localRotation.eulerAngles.y, 0);
        Do(walk);
        // The survivor has passed at least half a unit beyond the door.
        Assert.True(SurvivorCore.Instance.transform.position.z > door.transform.position.z + 0.5f);
        Do("look " + Camp + "ShedDoor", "press interaction_use", "wait 2");
        Assert.False(door.OpenStatus);
        Assert.Equal(0f, panel.localRotation.eulerAngles.y, 0);

        // The fallen tree: from the side the survivor stands on (coming from the door, the near one) to the other.
        var tree = Logic<Passable>("FallenTree");
        Do("look " + Camp + "FallenTree");
        Assert.True(SurvivorCore.Instance.transform.position.z < tree.transform.position.z);
        Do("press interaction_use", "wait 4");
        Assert.Null(tree.SurvivorCoreInstance);
        // The tree crossing ends within 0.05 of its exit point.
        Assert.True(Vector3.Distance(tree.ExitPoint.position, SurvivorCore.Instance.transform.position) < 0.05f);

        // The chime: its wellbeing once, then not again until its half hour has passed.
        var chime = Logic<Toy>("WindChime");
        Do("look " + Camp + "WindChime");
        Assert.Contains("HUD/Interaction/Main/Command: [E] Play", Screen);
        Do("press interaction_use", "wait 1");
        Assert.Contains(Screen, x => x.EndsWith("/Category: Played a little"));
        Assert.False(chime.InteractionEntity.IsInteractable);
        Assert.DoesNotContain("HUD/Interaction/Main/Label: Wind chime", Screen);
        // 31 minutes is past the chime's half hour cooldown.
        Do("wait 31");
        Assert.True(chime.InteractionEntity.IsInteractable);
        Assert.Contains("HUD/Interaction/Main/Label: Wind chime", Screen);
        // Last, the ladder (its top is out of reach of the rest): the survivor steps onto its foot, climbs with the forward axis and steps off at the top.
        var ladder = Logic<ClimbableCore>("Ladder");
        Do("look " + Camp + "Ladder", "press interaction_use", "wait 1");
        Assert.True(ladder.OnLadder);
        // The character controller is off while on the ladder and must be on again after stepping
        // off.
        Assert.False(SurvivorCore.Instance.GetComponent<CharacterController>().enabled);
        Do("axis movement_y 1", "wait 3", "axis movement_y 0", "wait 1");
        // ClimbProgress reaches exactly 1 at the top.
        Assert.Equal(1f, ladder.ClimbProgress);
        Assert.Null(ladder.SurvivorCoreInstance);
        Assert.True(Vector3.Distance(ladder.ExitPoint.position, SurvivorCore.Instance.transform.position) < 0.1f);
        Assert.True(SurvivorCore.Instance.GetComponent<CharacterController>().enabled);
        Assert.False(Equipment.HandheldOverrided);

        AssertClean();
    }

    [Fact]
    public void TheRiverIsDrunkFromThroughTheExpandedPrompt()
    {
        SurvivorCore.InstanceHealthModule.StatAddValue("thirst", -0.4f);
        float thirst = Stat("thirst");
        Do("look " + Camp + "River", "wait 0.2");
        // Drinking is offered only in the expanded prompt. The short wait lets that prompt appear.
        Assert.Contains("HUD/Interaction/Expanded/Eat [button]", Screen);
        Do("press ui_more", "click HUD/Interaction/Expanded/Eat", "wait 1");
        Assert.True(Stat("thirst") > thirst + 0.15f);
        Assert.Contains(Screen, x => x.EndsWith("/Label: Water consumed"));
        AssertClean();
    }

    [Fact]
    public void TheBushWantsACuttingToolInHandThenGivesBerriesThePhotoIsKeptTheStoneTakenAndTheLoadKeepsThemGone()
    {
        var bush = Logic<HarvestableSimple>("BerryBush");
        // Empty hands: the prompt says what is missing and the use does nothing.
        Do("press interaction_item_slot_2", "wait 1", "look " + Camp + "BerryBush");
        Assert.Contains("HUD/Interaction/Main/Info: You need a cutting tool", Screen);
        Do("press interaction_use", "wait 2");
        Assert.Equal(0, Count(GameData.Berries));
        Assert.True(bush.InteractionEntity.IsInteractable);

        // The knife in hand: the harvest animation, then three berries and a little energy spent.
        Do("press interaction_item_slot_1", "wait 1", "look " + Camp + "BerryBush");
        Assert.DoesNotContain("HUD/Interaction/Main/Info: You need a cutting tool", Screen);
        float energy = Stat("energy");
        Do("press interaction_use", "wait 1");
        // One second in, the harvest animation is still running and no berries have been given.
        Assert.Equal(0, Count(GameData.Berries));
        Do("wait 1");
        Assert.Equal(3, Count(GameData.Berries));
        // The energy drop is 0.02, checked to 2 decimals.
        Assert.Equal(energy - 0.02f, Stat("energy"), 2);
        Assert.False(bush.gameObject.activeSelf);

        Do("look " + Camp + "OldPhoto", "press interaction_use", "wait 1");
        Assert.Equal(1, Count(GameData.Keepsake));
        Assert.Equal(0, PlayerConsole.Find(Camp + "OldPhoto/Preview", false).transform.childCount);
        Do("look ThrownStone(Clone)");
        Assert.Contains("HUD/Interaction/Main/Label: Throwing stone", Screen);
        Do("press interaction_use", "wait 1");
        Assert.Equal(1, Count(GameData.ThrowingStone));
        Assert.Null(PlayerConsole.Find("ThrownStone(Clone)", false));

        Do("look " + Camp + "Cot", "press interaction_use", "wait 7");
        Dictionary<string, SaveContainer> save = LatestSave();
        // These flags mark the bush as harvested and the photo as collected.
        Assert.Contains(save.Values, x => x.Id.StartsWith("hs_") && x.GetEntry<bool>("s"));
        Assert.Contains(save.Values, x => x.Id.StartsWith("collect_") && x.GetEntry<bool>("c"));
        LoadLatest();
        Assert.Null(PlayerConsole.Find(Camp + "BerryBush", false));
        Assert.False(Logic<Collectible>("OldPhoto").InteractionEntity.IsInteractable);
        Assert.Equal(0, PlayerConsole.Find(Camp + "OldPhoto/Preview", false).transform.childCount);
        Assert.Equal(3, Count(GameData.Berries));
        // The load must not bring back the thrown stone that was picked up.
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<ThrowableResult>(), x => x.ItemInstance?.Reference == GameData.ThrowingStone);
        Assert.Equal(1, Count(GameData.ThrowingStone));
        AssertClean();
    }

    [Fact]
    public void ACarriedLogGoesStraightIntoTheCrateWhichTakesOnlyLogsAndSticksOneKindASlotAndTheLoadRestoresItsSlots()
    {
        var crate = Logic<Storage>("WoodCrate");
        Equipment.CreateAndAddItem(GameData.WoodLog);
        Do("wait 1", "look " + Camp + "WoodCrate");
        Assert.Contains("HUD/Carry/Label: Carrying a log: RMB to drop it", Screen);
        Assert.Contains("HUD/Interaction/Main/Label: Wood crate", Screen);
        Do("press interaction_use", "wait 1");
        // A carried log goes straight into slot 0 on use, without opening the panel. The
        // interaction ends at once.
        Assert.Equal("wood_log", crate.Slots[0][0].ReferenceId);
        Assert.Equal(0, Count(GameData.WoodLog));
        Assert.Null(crate.SurvivorCoreInstance);
        Assert.False(Equipment.HandheldOverrided);

        Equipment.CreateAndAddItem(GameData.Sticks, 3);
        Do("press interaction_use", "wait 1");
        // The crate shows two slots, with ids "0" and "1".
        Assert.Equal(new[] { "0", "1" }, Slots);
        // The first slot holds the one log of a capacity of 5.
        Assert.Equal("Slot 1 / 5", UIInventory.instance.LastOutputDescriptors[0].label);
        Assert.False(Put("1", Equipment.FindItem(GameData.Beans)));
        // A slot holds one kind: sticks go into the second.
        Assert.False(Put("0", Equipment.FindItem(GameData.Sticks)));
        // A right drag takes one stick of the three; the rest of the stack goes at once.
        Do($"drag Character/Inventory/Backpack/Craft/Slot_{Equipment.FindItem(GameData.Sticks).inventoryGridPositionX}_0 {OutputSlot("1")} right");
        Assert.Equal(2, Count(GameData.Sticks));
        Assert.True(Put("1", Equipment.FindItem(GameData.Sticks)));
        Assert.Equal(0, Count(GameData.Sticks));
        // Slot 1 now holds the dragged stick and the two put after it: 3 of a capacity of 5.
        Assert.Equal("Slot 3 / 5", UIInventory.instance.LastOutputDescriptors[1].label);
        TakeOut("1");
        Assert.Equal(1, Count(GameData.Sticks));
        // One stick was taken back out, so the slots hold 1 log and 2 sticks.
        Assert.Equal(new[] { 1, 2 }, crate.Slots.Select(x => x.Count(y => y != null)));
        // Closing the backpack: the character screen goes, and its hide ends the crate's interaction.
        Do("press ui_escape", "wait 1");
        Assert.Null(crate.SurvivorCoreInstance);
        Assert.False(SurvivorCore.Instance.Paused);

        Do("look " + Camp + "Cot", "press interaction_use", "wait 7");
        SaveContainer saved = LatestSave().Values.Single(x => x.Id.StartsWith("str_"));
        // The save keeps the crate as one list per slot, in slot order, with the same counts as
        // the live crate.
        Assert.Equal(new[] { 1, 2 }, saved.GetEntry<List<List<EquipmentItemRuntime.Saveable>>>("i").Select(x => x.Count));
        LoadLatest();
        crate = Logic<Storage>("WoodCrate");
        Assert.Equal(new[] { "wood_log", "fuel_sticks", "fuel_sticks" }, crate.Slots.SelectMany(x => x).Where(x => x != null).Select(x => x.ReferenceId));
        AssertClean();
    }

    [Fact]
    public void OverTheLitFireMeatCooksAPotMeltsSnowWhichBoilsIntoTeaAndRiverWaterIsBoiledIntoTheBottle()
    {
        Do("look " + Camp + "TeaberryLeaves", "press interaction_use", "wait 1");
        EquipmentItemRuntime herb = Equipment.FindItem(GameData.TeaHerb);
        LightTheCampfire();
        var fire = Logic<Fire>("LeanTo/Campfire");
        Assert.Equal(FireState.BURNING, fire.State);
        var spot = Logic<CookingSpot>("LeanTo/Campfire/Cooking");
        Do("press interaction_use", "wait 1");
        Assert.Equal(new[] { "fuel", "base" }, Slots);

        // Rabbit meat: raw until half cooked, six minutes on the fire.
        EquipmentItemRuntime meat = Equipment.CreateAndAddItem(GameData.MeatRaw);
        Assert.False(Put("base", Equipment.FindItem(GameData.Beans)));
        Assert.True(Put("base", meat));
        // At two minutes the meat is still raw. After seven it is cooked but not yet burned, so it
        // is taken out there.
        Do("wait 2");
        Assert.True(meat.FoodIsRaw());
        Do("wait 5");
        Assert.False(meat.FoodIsRaw());
        Assert.False(meat.FoodIsBurned());
        TakeOut("base");
        Assert.True(Equipment.ContainsItem(meat));

        // The pot: the skip key fills it with snow, which melts into raw water and boils; tea leaves then brew into tea.
        Assert.True(Put("base", Equipment.CreateAndAddItem(GameData.Pot)));
        // The skip key fills the empty pot with snow, and the slot then becomes water.
        Do("press ui_skip");
        Assert.Equal(new[] { "fuel", "water" }, Slots);
        Do("wait 5");
        // The sub slot shows only once the melted water has boiled.
        Assert.Equal(new[] { "fuel", "water", "sub" }, Slots);
        Assert.True(Put("sub", herb));
        Assert.Equal(0, Count(GameData.TeaHerb));
        Do("wait 5");
        TakeOut("sub");
        EquipmentItemRuntime tea = Equipment.FindItem(GameData.Tea);
        Assert.NotNull(tea);
        Assert.True(spot.CurrentBaseItem.ReferenceId == "cooking_pot_tin");

        // Raw river water poured from the bottle boils in the pot; the bottle takes it back.
        EquipmentItemRuntime bottle = Equipment.CreateAndAddItem(GameData.Bottle);
        // FoodStatCooked at 0 makes the water raw. The bottle is only its container, so it leaves
        // the backpack before the water goes in.
        var water = new EquipmentItemRuntime(GameData.Water) { containerItem = bottle, FoodStatCooked = 0f };
        Equipment.RemoveItem(bottle);
        Equipment.AddItem(water);
        Assert.True(water.FoodIsRaw());
        Assert.True(Put("water", water));
        Assert.True(Equipment.ContainsItem(bottle));
        Do("wait 5");
        Assert.False(water.FoodIsRaw());
        // Putting the empty bottle into the water slot fills it. The same water instance comes
        // back with that same bottle as its container.
        Assert.True(Put("water", bottle));
        Assert.True(Equipment.ContainsItem(water));
        Assert.Same(bottle, water.containerItem);
        AssertClean();
    }

    [Fact]
    public void AfterASaveAndALoadTheFireKeepsItsStartsTheCookingSpotItsMeatAndTheDoorItsUnlocking()
    {
        LightTheCampfire();
        Do("press interaction_use", "wait 1");
        EquipmentItemRuntime meat = Equipment.CreateAndAddItem(GameData.MeatRaw);
        Assert.True(Put("base", meat));
        Do("press ui_escape", "wait 1");
        Do("look " + Camp + "ShedKey", "press interaction_use", "wait 1", "look " + Camp + "ShedDoor", "press interaction_use", "wait 1");
        Assert.False(Logic<SimpleDoor>("ShedDoor").LockedStatus);

        // Six hours asleep: the fire burns out meanwhile (one start of two left), the meat cooks on until then and stays on the rest.
        Do("look " + Camp + "Cot", "press interaction_use", "wait 7");
        Dictionary<string, SaveContainer> save = LatestSave();
        SaveContainer fireSave = save.Values.Single(x => x.Id.StartsWith("fire_"));
        // The state is saved as an int, so the enum is cast to compare.
        Assert.Equal((int)FireState.IDLE, fireSave.GetEntry<int>("burningState"));
        Assert.Equal(1, fireSave.GetEntry<int>("burningLeft"));
        EquipmentItemRuntime.Saveable meatSave = save.Values.Single(x => x.Id.StartsWith("cook_")).GetEntry<EquipmentItemRuntime.Saveable>("base");
        Assert.Equal("meat_rabbit", meatSave.referenceId);
        // The door's save id is "door_" followed by its transform's id, not a prefix match.
        Assert.False(save.Values.Single(x => x.Id == "door_" + Logic<SimpleDoor>("ShedDoor").transform.GetIdOfTransform()).GetEntry<bool>("locked"));

        LoadLatest();
        var fire = Logic<Fire>("LeanTo/Campfire");
        Assert.Equal(FireState.IDLE, fire.State);
        Assert.Equal(1, fire.FireStartsLeft);
        EquipmentItemRuntime loaded = Logic<CookingSpot>("LeanTo/Campfire/Cooking").CurrentBaseItem;
        Assert.Equal("meat_rabbit", loaded.ReferenceId);
        // The loaded meat must carry the cooked value the live instance held, to 3 decimals.
        Assert.Equal(meat.FoodStatCooked, loaded.FoodStatCooked, 3);
        Assert.False(loaded.FoodIsRaw());
        Assert.False(Logic<SimpleDoor>("ShedDoor").LockedStatus);
        AssertClean();
    }

    [Fact]
    public void TheIceBoxTakesMeatOnlyWhichTakesTheBoxsTemperatureAndIsThereAfterALoad()
    {
        EquipmentItemRuntime meat = Equipment.CreateAndAddItem(GameData.MeatRaw);
        EquipmentItemRuntime fish = Equipment.CreateAndAddItem(GameData.FishRaw);
        var box = Logic<IceBox>("IceBox");
        Do("look " + Camp + "IceBox");
        Assert.Contains("HUD/Interaction/Main/Label: Ice box", Screen);
        Do("press interaction_use", "wait 1");
        // The ice box slot is empty, with a capacity of 10.
        Assert.Contains("Character/Inventory/Outputs/OutputSlot(Clone)/Label: 0 / 10", Screen);
        // A fish is refused; the rabbit meat goes in.
        Assert.False(Put("", fish));
        // The meat is set to 10 before it goes in, as the start of the cooling check.
        meat.ActualTemperature = 10f;
        int minutes = EnvironmentCore.Instance.GameplayMinutes;
        Assert.True(Put("", meat));
        Assert.Contains("Character/Inventory/Outputs/OutputSlot(Clone)/Label: 1 / 10", Screen);
        Do("press ui_escape", "wait 1");
        Assert.Null(box.SurvivorCoreInstance);
        Do("wait 4");
        // Cooling runs at 0.5 a game minute. If 4 minutes pass, 10 becomes 8. The check is to 2
        // decimals.
        Assert.Equal(10f - 0.5f * (EnvironmentCore.Instance.GameplayMinutes - minutes), meat.ActualTemperature, 2);

        Do("look " + Camp + "Cot", "press interaction_use", "wait 7");
        // After six hours asleep the meat has settled to the box's ambient temperature, within
        // 0.5.
        Assert.InRange(meat.ActualTemperature - EnvironmentModuleTemperature.Instance.Evaluate(box.transform.position, true, false), -0.5f, 0.5f);
        EquipmentItemRuntime.Saveable saved = Assert.Single(LatestSave().Values.Single(x => x.Id.StartsWith("icebox_")).GetEntry<List<EquipmentItemRuntime.Saveable>>("contents"));
        LoadLatest();
        EquipmentItemRuntime stored = Assert.Single(Logic<IceBox>("IceBox").Slots);
        Assert.Equal("meat_rabbit", stored.ReferenceId);
        // Within one minute's step of the saved temperature: the clock runs on a minute after the load.
        Assert.InRange(stored.ActualTemperature - saved.actualTemperature, -0.5f, 0.5f);
        AssertClean();
    }

    [Fact]
    public void ByTheLitFireTheRackCuresAHideAndDriesTheWornJacketTwiceAsFastAndTheLaidHideCuresToo()
    {
        var laid = PlayerConsole.Find("LaidHide(Clone)").GetComponent<PlaceableInstance>();
        EquipmentItemRuntime hide = Equipment.CreateAndAddItem(GameData.Hide);
        EquipmentItemRuntime jacket = Equipment.GetItemInEquipmentSlot("slot_torso");
        jacket.ActualWetness = 1f;
        LightTheCampfire();
        var rack = Logic<DryingRack>("LeanTo/DryingRack");
        Do("look " + Camp + "LeanTo/DryingRack");
        Assert.Contains("HUD/Interaction/Main/Label: Drying rack", Screen);
        Do("press interaction_use", "wait 1");
        Assert.Equal(new[] { "0", "1" }, Slots);
        Assert.False(Put("0", Equipment.FindItem(GameData.Beans)));
        Assert.True(Put("1", hide));
        // The jacket worn lies among the materials: taken off onto the rack.
        Assert.True(Put("0", jacket));
        Assert.Null(Equipment.GetItemInEquipmentSlot("slot_torso"));
        int minutes = EnvironmentCore.Instance.GameplayMinutes;
        float laidCured = laid.ItemInstance.MaterialSkinCured;

        // With the fire heating the lean-to: 24/24 a day of curing, doubled.
        Do("wait 10");
        int passed = EnvironmentCore.Instance.GameplayMinutes - minutes;
        // This is 1/60 of a cure a minute, doubled by the fire. Ten minutes give 2 * 10 / 60 ≈
        // 0.333.
        Assert.Equal(1f / 60f * 2f * passed, hide.MaterialSkinCured, 3);
        // The wet jacket dries 1.2 an hour, doubled.
        Assert.Equal(1f - 1.2f / 60f * 2f * passed, jacket.ActualWetness, 3);
        Assert.True(laid.ItemInstance.MaterialSkinCured > laidCured);

        TakeOut("1");
        Assert.True(Equipment.ContainsItem(hide));
        TakeOut("0");
        Assert.True(Equipment.ContainsItem(jacket));
        // Taking out empties the slot back to null.
        Assert.Null(rack.Slots[1]);
        Do("press ui_escape", "wait 1");
        Do("look LaidHide(Clone)", "press interaction_use", "wait 1");
        Assert.Equal(2, Count(GameData.Hide));
        Assert.Null(PlayerConsole.Find("LaidHide(Clone)", false));

        // Made at run time, the taken hide is not laid out again by a load.
        Do("look " + Camp + "Cot", "press interaction_use", "wait 7");
        LoadLatest();
        // The hide taken up was made at run time, so no placeable exists after the load.
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<PlaceableInstance>());
        Assert.Equal(2, Count(GameData.Hide));
        AssertClean();
    }

    [Fact]
    public void AtTheWorkbenchAWornKnifeIsMendedWithAWhetstoneButNotWithBeans()
    {
        EquipmentItemRuntime knife = Equipment.FindItem(GameData.Knife);
        knife.ActualDecayLevel = 0.6f;
        EquipmentItemRuntime stone = Equipment.CreateAndAddItem(GameData.Whetstone);
        var bench = Logic<RepairStation>("Workbench");
        Do("look " + Camp + "Workbench");
        Assert.Contains("HUD/Interaction/Main/Command: [E] Repair", Screen);
        Do("press interaction_use", "wait 1");
        Assert.Equal(new[] { "tool" }, Slots);
        Assert.False(Put("tool", Equipment.FindItem(GameData.Beans)));
        // A knife put on another in the slot gives that one back.
        EquipmentItemRuntime spare = Equipment.CreateAndAddItem(GameData.Knife);
        Assert.True(Put("tool", spare));
        // Putting the worn knife on the spare swaps them, and the spare returns to the backpack.
        Put("tool", knife);
        Assert.True(Equipment.ContainsItem(spare));
        Assert.False(Equipment.ContainsItem(knife));
        // The requirement slot appears only once a tool lies in the tool slot.
        Assert.Equal(new[] { "tool", "requirement_0" }, Slots);
        Assert.False(Put("requirement_0", Equipment.FindItem(GameData.Beans)));
        Assert.True(Put("requirement_0", stone));
        // The whetstone takes the decay from 0.6 to 0.3. The knife goes back to the backpack, and
        // the stone is used up at once.
        Assert.Equal(0.3f, knife.ActualDecayLevel, 3);
        Assert.True(Equipment.ContainsItem(knife));
        Assert.False(Equipment.ContainsItem(stone));
        Do("wait 2");
        Assert.Null(bench.SurvivorCoreInstance);
        Assert.False(SurvivorCore.Instance.Paused);
        AssertClean();
    }

    [Fact]
    public void AtTheCarvingBenchTheKnifeShavesTwoSticksIntoTinderWhichWearsItAndCounts()
    {
        var bench = Logic<Craftbench>("CarvingBench");
        EquipmentItemRuntime knife = Equipment.FindItem(GameData.Knife);
        float wear = knife.ActualDecayLevel;
        Equipment.CreateAndAddItem(GameData.Sticks, 1);
        Do("look " + Camp + "CarvingBench", "press interaction_use", "wait 1");
        // The bench has no panel of its own in the game's UI: its calls are made as a panel would, then the interaction is ended.
        Assert.Same(SurvivorCore.Instance, bench.SurvivorCoreInstance);
        bench.InputTool(knife);
        // One stick is not enough for the recipe. A second one makes it craftable.
        Assert.False(bench.CanCraft(GameData.RecipeFeatherSticks));
        Equipment.CreateAndAddItem(GameData.Sticks, 1);
        Assert.True(bench.CanCraft(GameData.RecipeFeatherSticks));
        bench.Craft(GameData.RecipeFeatherSticks);
        // This ends the interaction as the panel's close would. Without it the survivor stays
        // paused at the bench.
        bench.InteractionEntity.InteractOver();
        Assert.Equal(0, Count(GameData.Sticks));
        Assert.Equal(1, Count(GameData.Tinder));
        // One craft adds the knife's outside decay rate exactly once.
        Assert.Equal(wear + GameData.Knife.DecayRateInUseOutside, knife.ActualDecayLevel, 4);
        // This counts from zero, since each test starts a new game.
        Assert.Equal(1, SessionManager.Instance.StatsGetValue(GameData.StatItemsCrafted));
        Assert.False(SurvivorCore.Instance.Paused);
        AssertClean();
    }

    [Fact]
    public void OnTheSaltingBoardMeatIsSaltedAfterItsSecondsKeptByTheLoadAndOnceSaltedIsNotTakenAgain()
    {
        EquipmentItemRuntime meat = Equipment.CreateAndAddItem(GameData.MeatRaw);
        Do("look " + Camp + "SaltingBoard", "press interaction_use", "wait 1");
        Assert.Equal(new[] { "" }, Slots);
        Assert.False(Put("", Equipment.FindItem(GameData.Beans)));
        Assert.True(Put("", meat));
        Assert.False(Equipment.ContainsItem(meat));
        // At 3 seconds the meat is not yet salted. At 5.5 it is.
        Do("wait 3");
        Assert.False(meat.FoodStatSalted);
        Do("wait 2.5");
        Assert.True(meat.FoodStatSalted);
        // Asleep on the cot (which saves) and loaded: the board keeps its meat, closed, without an exception.
        Do("press ui_escape", "wait 1", "look " + Camp + "Cot", "press interaction_use", "wait 7");
        LoadLatest();
        Do("look " + Camp + "SaltingBoard", "press interaction_use", "wait 1");
        TakeOut("");
        meat = Equipment.FindItem(GameData.MeatRaw);
        Assert.True(meat.FoodStatSalted);
        // Meat that is already salted is refused by the board.
        Assert.False(Put("", meat));
        AssertClean();
    }

    [Fact]
    public void ATorchInHandIsLitFromTheBurningFire()
    {
        LightTheCampfire();
        EquipmentItemRuntime torch = Equipment.CreateAndAddItem(GameData.Torch);
        Do("press interaction_item_slot_2", "wait 1");
        Assert.Same(torch, Equipment.EquipmentHandheldInstance.ItemInstance);
        var logic = Equipment.EquipmentHandheldInstance.ObjectContainer.CurrentSlotObject.GetComponent<MelleLio.Game.Mechanics.Equipables.ItemTorch>();
        // Away from the fire a match lights it, one match for two quick presses; put out, the last match lights it again; put out, with no
        // match left, it does not light again.
        Equipment.CreateAndAddItem(GameData.Matches);
        // Two quick presses use only one match, so one of the two is left.
        Do("look " + Camp + "Cot", "press interaction_item_action_1", "press interaction_item_action_1", "wait 1");
        Assert.True(logic.StatusLighted);
        Assert.Equal(1, Count(GameData.Matches));
        Do("press interaction_item_action_2", "wait 1", "press interaction_item_action_1", "wait 1");
        Assert.True(logic.StatusLighted);
        // With no match left and the fire not in view, the torch stays unlit and the notice shows.
        Do("press interaction_item_action_2", "wait 1", "press interaction_item_action_1", "wait 1");
        Assert.False(logic.StatusLighted);
        Assert.Contains("HUD/NoticeArea/Notices/Notice(Clone)/Label: A torch needs a fire or a match", Screen);
        // Looking at the burning fire lights the torch without a match.
        Do("look " + Camp + "LeanTo/Campfire", "press interaction_item_action_1", "wait 1");
        Assert.True(logic.StatusLighted);
        Assert.True(logic.LightComponent.enabled);
        Assert.Equal(1, torch.GunLoadedAmmo);
        AssertClean();
    }
}
