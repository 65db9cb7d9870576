using System.Linq;
using Doozy.Engine.UI;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.UI.Character;
using UnityEngine;
using Xunit;

// Fishing and snow, driven as the player would: an ice hole broken open, tackle and bait put down, a bite, the fish reeled in; a rod
// baited and cast on open water; the snow under the survivor rendering its footprints.
[Collection("Engine")]
public class FishingTests : GameTest
{
    public FishingTests() : base("fishing")
    {
    }

    /// <summary>
    /// The same steps as the base's NewGame(1): one Next for hard, the tutorial off, then three
    /// seconds for the cutscene.
    /// </summary>
    private void NewGame()
    {
        // The first start's early-access notice is closed first.
        Do("click Globals/Modal/Buttons/Ok", "click Canvas/MainMenu/Buttons/New", "click Canvas/NewGame/Difficulty/Next", "click Canvas/NewGame/Tutorial/Previous", "click Canvas/NewGame/Start", "wait 3");
    }

    private static EquipmentItemRuntime Carried(string id)
    {
        // Null when the backpack holds no item of that id; with several, the first one found.
        return SurvivorCore.InstanceEquipmentModule.ItemContainer.FirstOrDefault(x => x.ReferenceId == id);
    }

    [Fact]
    public void AnIceHoleIsBrokenOpenWithABladeAndAFishBitesTheBaitAndIsReeledIn()
    {
        NewGame();
        FishHole hole = PlayerConsole.Find("Lake/IceHole").GetComponent<FishHole>();
        Do("look Lake/IceHole", "press interaction_use", "wait 1");
        // Without a blade the use only looks at the hole: it stays fully frozen and no survivor is
        // tied to it.
        Assert.Equal(1f, hole.IsFrozen);
        Assert.Null(hole.SurvivorCoreInstance);

        // The knife's swing: its animation's hit event checks what the blade reaches.
        Do("click DebugTools/Panel/AddKnife", "wait 1", "look Lake/IceHole", "press interaction_item_action_1", "wait 0.5");
        Assert.Equal(0f, hole.IsFrozen);
        Assert.False(PlayerConsole.Find("Lake/IceHole/Ice").GetComponent<MeshRenderer>().enabled);

        Do("wait 1", "look Lake/Tackle", "press interaction_use", "wait 1", "click DebugTools/Panel/AddMeat");
        EquipmentItemRuntime tackle = Carried("tackle_fishing");
        EquipmentItemRuntime meat = Carried("meat_deer");
        Do("look Lake/IceHole", "press interaction_use", "wait 1");
        // The meat is no tackle; the tackle, then the meat as its lure, dragged onto the hole's slots.
        Assert.False(Put("tool", meat));
        Assert.True(Put("tool", tackle));
        Do("wait 0.5");
        Assert.True(Put("lure", meat));
        Do("wait 1");
        Assert.True(hole.IsCasted);
        // Once cast, the tackle is held by the hole, not the backpack.
        Assert.Null(Carried("tackle_fishing"));
        Assert.True(PlayerConsole.Find("HUD/Fishing").GetComponent<UIView>().IsVisible);

        Do("wait 3");
        Assert.True(hole.IsFishHooked);
        Assert.True(PlayerConsole.Find("HUD/Fishing/Reel/Fish").GetComponent<UnityEngine.UI.Image>().enabled);
        Do("press interaction_item_action_1 6");
        Assert.False(hole.IsCasted);
        Do("press interaction_item_action_1", "wait 1");
        Assert.NotNull(Carried("fish_raw"));
        // The catch is taken out of the lake's fish volume; its first group is left with one.
        Assert.Equal(1, PlayerConsole.Find("Lake/Fish").GetComponent<FishManagerVolume>().volumeFishGroups[0].Count);

        // Leaving the hole gives the tackle back, worn by the catch; untended, the hole freezes over within ten minutes.
        Do("press ui_escape", "wait 1");
        Assert.True(Carried("tackle_fishing").ActualDecayLevel > 0f);
        // A second after leaving, the freeze has begun but is partial, and the ice mesh stays off
        // until the hole is fully frozen again.
        Assert.InRange(hole.IsFrozen, 0.1f, 0.5f);
        Assert.False(PlayerConsole.Find("Lake/IceHole/Ice").GetComponent<MeshRenderer>().enabled);
        Do("click DebugTools/Panel/PassTime");
        // Passing time takes the hole all the way back to frozen, and only then does the ice mesh
        // show.
        Assert.Equal(1f, hole.IsFrozen);
        Assert.True(PlayerConsole.Find("Lake/IceHole/Ice").GetComponent<MeshRenderer>().enabled);
        Assert.Empty(EngineHost.Exceptions);
        Assert.DoesNotContain("Exception:", log.ToString());
    }

    private static DeformableChunk Chunk(int x, int y)
    {
        // The chunk's name carries x then y.
        return PlayerConsole.Find("Snowfield/Chunks/SnowChunk_Camera_" + x + "_" + y).GetComponent<DeformableChunk>();
    }

    [Fact]
    public void TheSnowUnderTheSurvivorsFeetRendersItsDisplacementWhileTheChunksFurtherOffRest()
    {
        NewGame();
        DeformableChunk near = Chunk(0, 0);
        DeformableChunk far = Chunk(1, 1);
        // No chunk renders before the survivor looks at it.
        Assert.False(near.ActiveChunk);

        Do("look Snowfield/Chunks/SnowChunk_Camera_0_0", "wait 1");
        Assert.True(near.ActiveChunk);
        Assert.False(far.ActiveChunk);
        // Each frame of the chunk's rate the footprints are drawn into one texture from the other, and the snow's mesh shows the newer.
        Texture shown = near.MeshMaterial.GetTexture("_DisplaceTex");
        // The material shows whichever of the two targets the camera last rendered into.
        Assert.Contains(shown, new Texture[] { near.RT1, near.RT2 });
        Assert.Same(shown, near.Camera.targetTexture);
        Do("wait 0.1");
        // A tenth of a second covers at least one frame of the chunk's rate, so the shown texture
        // has flipped to the other target.
        Assert.NotSame(shown, near.MeshMaterial.GetTexture("_DisplaceTex"));
        // The resting chunk still shows the untouched snow the master computed.
        Assert.Same(near.MasterInstance.PrecomputedHeightmap, far.MeshMaterial.GetTexture("_DisplaceTex"));

        Do("look Snowfield/Chunks/SnowChunk_Camera_1_1", "wait 1");
        Assert.False(near.ActiveChunk);
        Assert.True(far.ActiveChunk);
        Assert.Empty(EngineHost.Exceptions);
        Assert.DoesNotContain("Exception:", log.ToString());
    }

    [Fact]
    public void ARodIsBaitedCastOnOpenWaterAndReelsInTheFishThatBites()
    {
        NewGame();
        Do("look Lake/Rod", "press interaction_use", "wait 1", "click DebugTools/Panel/AddMeat");
        // Using the rod puts it in hand rather than in the backpack.
        Assert.Equal("fishing_rod", SurvivorCore.InstanceEquipmentModule.EquipmentHandheldInstance.ItemInstance.ReferenceId);
        var rod = SurvivorCore.InstanceEquipmentModule.EquipmentHandheldInstance.ObjectContainer.CurrentSlotObject.GetComponent<MelleLio.Game.Mechanics.Equipables.ItemFishingRod>();

        Do("look Lake/Water", "press interaction_item_action_1", "wait 1");
        Assert.True(rod.IsAiming);
        Assert.True(Put("lure", Carried("meat_deer")));
        Do("wait 0.5", "press ui_skip", "wait 0.5", "press interaction_item_action_1", "wait 0.5");
        Assert.True(rod.IsCasted);
        Assert.Equal(1, SurvivorCore.InstanceEquipmentModule.ItemContainer.Count(x => x.ReferenceId == "meat_deer"));
        Do("wait 3");
        Assert.True(rod.IsFishHooked);
        Do("press interaction_item_action_1 4");
        Assert.False(rod.IsCasted);
        // With the line in, the rod has no target left.
        Assert.Null(rod.TargetTransform);
        // Keeping the fish: the same press aims the rod again and asks for the next bait; closing the backpack puts the rod away.
        Do("press interaction_item_action_1", "wait 1");
        Assert.NotNull(Carried("fish_raw"));
        Assert.True(rod.IsAiming);
        Do("press ui_escape", "wait 1");
        Do("wait 0.5");
        Assert.False(rod.IsAiming);
        Assert.False(SurvivorCore.Instance.Paused);
        Assert.Empty(EngineHost.Exceptions);
        Assert.DoesNotContain("Exception:", log.ToString());
    }
}
