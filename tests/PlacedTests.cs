using System.IO;
using System.Linq;
using MelleLio.Engine;
using MelleLio.Game.Environment;
using MelleLio.Game.Mechanics;
using MelleLio.Game.Mechanics.Doors;
using MelleLio.Game.Mechanics.Interactables;
using MelleLio.Game.Mechanics.Loot;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Animation;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Journal;
using MelleLio.Game.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The parts placed where the game's scenes hold them (example/GameplayPlaced.cs), from a new game on easy (a knife, three cans of
// beans) without the tutorial. Calls that nothing in the game makes are made here once, on the placed component.
[Collection("Engine")]
public class PlacedTests : GameTest
{
    /// <summary>
    /// Loadout rows are named by item id, as food_beans.
    /// </summary>
    private const string Loadout = "Character/Inventory/Loadout/Content/";

    public PlacedTests() : base("placed")
    {
        NewGame(0);
    }

    private static SurvivorEquipment Equipment => SurvivorCore.InstanceEquipmentModule;

    private static T Placed<T>(string path) where T : Component => PlayerConsole.Find(path, false).GetComponent<T>();

    [Fact]
    public void AHallucinationStruckWithTheKnifeVanishes()
    {
        // The hallucination is still there right after the press and gone 0.4 s later, so it
        // vanishes when the strike lands, not on the press.
        Do("look Boathouse/Hallucination", "press interaction_item_action_1");
        GameObject hallucination = PlayerConsole.Find("Boathouse/Hallucination");
        Assert.True(hallucination.activeSelf);
        Do("wait 0.4");
        Assert.False(hallucination.activeSelf);
        AssertClean();
    }

    [Fact]
    public void TheBoathousesSlidingDoorOpensAndClosesAsTheShedsDoes()
    {
        Do("look Boathouse/Door");
        Assert.Contains("HUD/Interaction/Main/Label: Boathouse door", Screen);
        SlidingDoor door = Placed<SlidingDoor>("Boathouse/Door");
        Animator panel = Placed<Animator>("Boathouse/Door/Panel");
        Do("press interaction_use", "wait 1");
        Assert.True(door.OpenStatus);
        // The panel's slide parameter follows the door's open state.
        Assert.True(panel.GetBool(Gameplay.AnimSlide));
        Do("press interaction_use", "wait 1");
        Assert.False(door.OpenStatus);
        Assert.False(panel.GetBool(Gameplay.AnimSlide));
        AssertClean();
    }

    // What runs by itself from the start: the first-person hands cast no shadow, the head discard follows the head, the body's right
    // hand follows the first-person one, the shelter's volume discards the snowfall, the fuel drum holds its oil, the vane spins.
    [Fact]
    public void ThePlacedPartsRunByThemselvesFromTheStart()
    {
        Do("look Boathouse/Door");
        SurvivorCore core = SurvivorCore.Instance;
        // With true, inactive renderers count too, so hands hidden just now must also cast no
        // shadow.
        Assert.All(core.CameraInstance.GetComponentsInChildren<MeshRenderer>(true), x => Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.Off, x.shadowCastingMode));
        // The cast adds w = 0, so the global must hold the head position with w 0.
        Assert.Equal((Vector4)core.CameraContainerInstance.position, Shader.GetGlobalVector("_HeadDiscardPos"));
        Animator body = core.GetComponent<Animator>();
        Assert.Equal(core.GetRightHand().rotation, body.GetIKRotation(AvatarIKGoal.RightHand));

        WeatherParticle snowfall = Placed<WeatherParticle>("Survivor/Snowfall");
        Assert.Contains(Placed<ParticleDiscarder>("Island/Shelter/SnowDiscard"), (System.Collections.Generic.List<ParticleDiscarder>)Kit.Get(snowfall, "DiscardVolumes"));

        Assert.InRange(Placed<FuelSource>("Boathouse/FuelDrum").ActualFuel, 2, 9);
        Transform vane = PlayerConsole.Find("Boathouse/Vane").transform;
        Quaternion facing = vane.rotation;
        Do("wait 0.1");
        // Six degrees in 0.1 s: the vane spins at 60 degrees a second.
        Assert.Equal(6f, Quaternion.Angle(facing, vane.rotation), 1);
        AssertClean();
    }

    // Within five metres the wall's panel is up with what it takes; a pressed item greys out; walked away from, the panel goes.
    [Fact]
    public void TheWallsPanelShowsNearbyAndAPressedItemGreysOut()
    {
        Assert.DoesNotContain("Boathouse/Site/Canvas/Panel/Title: Boathouse wall", Screen);
        Do("look Boathouse/Site", "wait 0.1");
        Assert.Contains("Boathouse/Site/Canvas/Panel/Title: Boathouse wall", Screen);
        Do("click Boathouse/Site/Canvas/Panel/Sticks");
        // A clicked item's button is disabled, not hidden.
        Assert.Contains("Boathouse/Site/Canvas/Panel/Sticks [button, disabled]", Screen);
        Do("look Boathouse/Door", "wait 0.1");
        Assert.DoesNotContain("Boathouse/Site/Canvas/Panel/Title: Boathouse wall", Screen);
        AssertClean();
    }

    // The loadout: a row selected shows its actions (beans can't be equipped); dropping one and then all; the knife equipped to the
    // second hand slot. Scrolled down by the wheel, the list is back at the
    // top when its page shows again. The afflictions' rows stand one below the other.
    [Fact]
    public void TheLoadoutDropsAndEquipsAndIsBackAtTheTopWhenShown()
    {
        Do("press ui_inventory", "wait 1", "click " + Loadout + "food_beans");
        Assert.Contains(Loadout + "food_beans/Drop [button]", Screen);
        Assert.Contains(Loadout + "food_beans/Equip [button, disabled]", Screen);
        // Actions show only for the selected row.
        Assert.DoesNotContain(Loadout + "knife_hunting/Drop [button]", Screen);
        Do("click " + Loadout + "food_beans/Drop");
        // Three cans less one leaves 2; after DropAll the row stays, showing 0.
        Assert.Equal(2, Equipment.CountItem(GameData.Beans));
        Assert.Contains(Loadout + "food_beans/Count: 2", Screen);
        Do("click " + Loadout + "food_beans/DropAll");
        Assert.Equal(0, Equipment.CountItem(GameData.Beans));
        Assert.Contains(Loadout + "food_beans/Count: 0", Screen);
        Do("click " + Loadout + "knife_hunting", "click " + Loadout + "knife_hunting/Equip");
        Assert.Same(GameData.Knife, Equipment.EquipmentSlots.Find(x => x.Id == "slot_tool_2").ItemInstance.Reference);

        UIScrollView scroll = Placed<UIScrollView>("Character/Inventory/Loadout");
        // Unity's scroll position runs from 1 at the top to 0 at the bottom; showing the page
        // again resets it to the top.
        Do("scroll Character/Inventory/Loadout -20", "press ui_map", "wait 1");
        Assert.Equal(0f, scroll.verticalNormalizedPosition);
        Do("press ui_inventory", "wait 1");
        Assert.Equal(1f, scroll.verticalNormalizedPosition);
        Assert.Equal(1f, scroll.verticalScrollbar.value);

        RectTransform first = Placed<RectTransform>("Character/Inventory/Afflictions/risk_frostbite");
        // Rows stand 8 apart: a first row 40 high puts hypothermia at -48.
        Assert.Equal(-(first.sizeDelta.y + 8f), Placed<RectTransform>("Character/Inventory/Afflictions/hypothermia").anchoredPosition.y);
        Do("click Character/Inventory/Afflictions/hypothermia/Cure");
        AssertClean();
    }

    // The calls below are made by nothing in the game: each is made once here, on the component the scene holds.
    [Fact]
    public void TheJournalCountsTheKeepsakesCarriedAndListsTheVisibleStats()
    {
        SurvivorJournal journal = SurvivorCore.Instance.GetComponent<SurvivorJournal>();
        Assert.Equal(0, journal.GetCollectibles().Single().Collected);
        Do("look Island/Camp/OldPhoto", "press interaction_use", "wait 1");
        SurvivorJournalCollectible keepsakes = journal.GetCollectibles().Single();
        // Picking up the photo gives one of one, and the session's stat counts it too.
        Assert.Equal((1, 1), (keepsakes.Collected, keepsakes.Total));
        Assert.Equal(1, SessionManager.Instance.StatsGetValue(GameData.StatKeepsakes));
        // Sequence equality, so the journal must keep the session's order as well.
        Assert.Equal(SessionManager.Instance.TrackingStatsRuntime.Where(x => x.StatIsVisible), journal.GetStatsList());
        // The keepsake stat is counted but not visible, so the journal leaves it out.
        Assert.DoesNotContain(journal.GetStatsList(), x => x.StatId == GameData.StatKeepsakes);
        AssertClean();
    }

    [Fact]
    public void TheStancesFollowTheEnergysStateAndTheirEffectsStopWhenDisabled()
    {
        Animator body = SurvivorCore.Instance.GetComponent<Animator>();
        SurvivorStances stances = SurvivorCore.Instance.GetComponent<SurvivorStances>();
        Transform eyes = SurvivorCore.Instance.CameraInstance.transform;
        ParticleSystem breath = eyes.Find("Breath").GetComponent<ParticleSystem>();
        ParticleSystem shiver = eyes.Find("Shiver").GetComponent<ParticleSystem>();
        stances.VfxSetCustomValue("breath", 2f);
        stances.EnableStances();
        Assert.True(body.GetBool(Gameplay.AnimStance));
        // Rested: the energy is full.
        Assert.Equal(1f, body.GetFloat("Stancing_Type"));
        Assert.True(breath.isPlaying && breath.gameObject.activeSelf);
        Assert.Equal(1f, breath.emission.rateOverTimeMultiplier);
        Assert.False(shiver.isPlaying);

        stances.DisableStances();
        Assert.True(body.GetBool(Gameplay.AnimStanceDefault));
        Assert.False(breath.gameObject.activeSelf || shiver.gameObject.activeSelf);
        stances.VfxSetCustomValue("sweat", 1f);
        // An unknown id is logged, not thrown.
        Assert.Contains("Invalid VFX Id - sweat", log.ToString());
        AssertClean();
    }

    // The hut's volume filled its spots at the load; spawned again by the manager, it has no spot left to fill.
    [Fact]
    public void TheLootManagerHoldsAVolumeOnceAndAVolumeSpawnsItsLootOnce()
    {
        LootVolume hut = PlayerConsole.Find("HunterHut").GetComponent<LootVolume>();
        Pickable[] spots = hut.GetComponentsInChildren<Pickable>();
        string[] loot = spots.Select(x => x.ItemRuntimeOverride?.ReferenceId).ToArray();
        LootManager.Instance.RegisterVolume(hut);
        // A second registration of the same volume adds nothing.
        LootManager.Instance.RegisterVolume(hut);
        Assert.Single(LootManager.Instance.LootVolumes);
        LootManager.Instance.LootSpawn();
        Do("wait 1");
        // Spawning again leaves every spot's item as it was, empty spots included.
        Assert.Equal(loot, spots.Select(x => x.ItemRuntimeOverride?.ReferenceId));
        LootManager.Instance.DeregisterVolume(hut);
        Assert.Empty(LootManager.Instance.LootVolumes);
        AssertClean();
    }

    // An override of the right hand holds for the next IK pass only; a second one before it is ignored.
    [Fact]
    public void TheBodysHandIkTakesAnOverrideForOnePass()
    {
        SurvivorCore core = SurvivorCore.Instance;
        Animator body = core.GetComponent<Animator>();
        AnimatorIk ik = core.GetComponent<AnimatorIk>();
        Vector3 grip = core.transform.position + new Vector3(0f, 1f, 0.5f);
        ik.OverrideRightHand(grip, grip, Quaternion.identity, 1f, 1f, 1f);
        // Ignored: the first override holds until the pass it is for.
        ik.OverrideRightHand(Vector3.zero, Vector3.zero, Quaternion.identity, 1f, 1f, 1f);
        Do("wait 0.02");
        // One 0.02 s wait is one IK pass, which uses the first override at full weight.
        Assert.Equal(grip, body.GetIKPosition(AvatarIKGoal.RightHand));
        Assert.Equal(1f, body.GetIKPositionWeight(AvatarIKGoal.RightHand));
        Do("wait 0.02");
        // On the pass after, the override is gone and the weight is back to 0.
        Assert.Equal(0f, body.GetIKPositionWeight(AvatarIKGoal.RightHand));
        AssertClean();
    }

    [Fact]
    public void TheSaveGameManagerWritesItsBinarySaveAndReadsOnlyASave()
    {
        SaveGameManager saves = Object.FindObjectOfType<SaveGameManager>();
        Assert.Single((System.Collections.IList)Kit.Get(saves, "saveGameDependencies"));
        string path = Path.Combine(dataRoot, "binary.sav");
        Assert.True(saves.WriteSave(path));
        Assert.True(saves.LoadSave(path));
        Assert.False(saves.LoadSave(Path.Combine(dataRoot, "missing.sav")));
        // Bytes the manager itself serializes, but of a List<int>, which is not a save, so loading
        // fails.
        File.WriteAllBytes(path, SaveGameManager.ObjectToByteArray(new System.Collections.Generic.List<int> { 1 }));
        Assert.False(saves.LoadSave(path));
        AssertClean();
    }

    // The drum takes a canister and is filled from it up to its most; its canvas shows for the frame it is shown.
    [Fact]
    public void TheFuelDrumTakesACanisterAndFillsToItsMostAndItsCanvasShowsWhatItIsShown()
    {
        FuelSource drum = Placed<FuelSource>("Boathouse/FuelDrum");
        int fuel = drum.ActualFuel;
        drum.FillSource(5);
        // Filling with no canister changes nothing, and both canister gauges read 0.
        Assert.Equal((fuel, 0, 0), (drum.ActualFuel, drum.GetCanisterFullness(), drum.GetCanisterEmptyness()));
        var canister = new EquipmentItemRuntime(GameData.LampOil);
        drum.InputCanister(canister);
        Assert.Same(canister, drum.ActualFuelCanister);
        // One oil canister: its fullness and emptiness are each 1.
        Assert.Equal((1, 1), (drum.GetCanisterFullness(), drum.GetCanisterEmptyness()));
        drum.FillSource(20);
        // Filling 20 stops at 10, the drum's most.
        Assert.Equal(10, drum.ActualFuel);

        Do("look Boathouse/FuelDrum");
        // Show holds for one frame only: the lines show in the next frame and are gone in the one
        // after.
        Placed<InteractableCanvas>("Boathouse/FuelDrum/Canvas").Show("Fuel drum", "10 l");
        Do("wait 0.02");
        Assert.Contains("Boathouse/FuelDrum/Canvas/Title: Fuel drum", Screen);
        Assert.Contains("Boathouse/FuelDrum/Canvas/Action: 10 l", Screen);
        Do("wait 0.02");
        Assert.DoesNotContain("Boathouse/FuelDrum/Canvas/Title: Fuel drum", Screen);
        AssertClean();
    }
}
