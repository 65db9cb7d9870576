using System.Linq;
using MelleLio.Engine;
using MelleLio.Game.Mechanics.Equipables;
using MelleLio.Game.Mechanics.Interactables;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Projectiles;
using MelleLio.Game.Survivor.Skills;
using UnityEngine;
using Xunit;

// Weapons, used as the player would from a new game on easy (a knife in hand) without the tutorial: the spear, bow, arrows, rifle and
// cartridges lie at the range by the beach, deer graze in the meadow. Aiming is the right button held (its axis held at 1).
[Collection("Engine")]
public class WeaponsTests : GameTest
{
    public WeaponsTests() : base("weapons")
    {
        // Every test here starts from the same new game on easy. The modal is dismissed before the
        // menu is used, Previous turns the tutorial off, and three seconds let the intro play out.
        Do("click Globals/Modal/Buttons/Ok", "click Canvas/MainMenu/Buttons/New", "click Canvas/NewGame/Tutorial/Previous", "click Canvas/NewGame/Start", "wait 3");
    }

    private static SurvivorEquipment Equipment => SurvivorCore.InstanceEquipmentModule;

    private static EquipmentItemRuntime InHand => Equipment.EquipmentHandheldInstance.ItemInstance;

    /// <summary>
    /// Collider.ClosestPoint gives back the point itself only when that point is on or inside the
    /// collider, so equality means the hit lies on the rock.
    /// </summary>
    private static void AssertOnRock(GameObject hit)
    {
        Vector3 point = hit.transform.position;
        Assert.Equal(point, PlayerConsole.Find("Range/Rock").GetComponent<Collider>().ClosestPoint(point));
    }

    // The player walks into the meadow, the deer come out, and the player stands before one.
    private AIAgent FaceDeer()
    {
        // The five seconds give the deer time to come out before the look picks the first clone
        // found.
        Do("look Wildlife/Meadow", "wait 5", "look Deer(Clone)");
        return PlayerConsole.Find("Deer(Clone)").GetComponent<AIAgent>();
    }

    // Taken from the range, and held: each new tool goes to the second hand slot (the knife has the first).
    private void TakeInHand(params string[] names)
    {
        foreach (string name in names)
        {
            // Each tool is looked at and taken in turn, with a second for the pick-up.
            Do("look Range/" + name, "press interaction_use", "wait 1");
        }
        // Slot 2 holds the newest tool taken, so with several names the last one is in hand.
        Do("press interaction_item_slot_2", "wait 1");
    }

    private void AimAndPress(string aim)
    {
        // The aim axis is released after the press, so the next step starts unaimed.
        Do("axis interaction_item_action_2 1", "wait " + aim, "press interaction_item_action_1", "axis interaction_item_action_2 0");
    }

    [Fact]
    public void AKnifesSwingLandsOnADeerAndOnARockAtItsAnimationsHitEvent()
    {
        AIAgent deer = FaceDeer();
        Do("press interaction_item_action_1");
        // The attack clip plays; the blade reaches the deer at the clip's hit event, a third of a second in.
        Assert.Equal(50, deer.EmeraldInstance.CurrentHealth);
        // 0.4 s passes the hit event at a third of a second.
        Do("wait 0.4");
        Assert.InRange(deer.EmeraldInstance.CurrentHealth, 10, 40);

        // On the rock, its surface's particles come up where the blade hits.
        Do("wait 1", "look Range/Rock", "press interaction_item_action_1", "wait 0.4");
        AssertOnRock(PlayerConsole.Find("MeleeHit_rock(Clone)"));
        AssertClean();
    }

    [Fact]
    public void ASpearThrownLiesWhereItLandsToBeTakenAgainAndThrownAtADeerWoundsItAndSticks()
    {
        TakeInHand("Spear");
        Assert.Same(GameData.Spear, InHand.Reference);
        Do("look Range");
        AimAndPress("0.3");
        Do("wait 1");
        ThrowableResult thrown = PlayerConsole.Find("Spear(Clone)").GetComponent<ThrowableResult>();
        Assert.False(Equipment.ContainsItem(GameData.Spear));
        // Within three decimals of 0, the spear lies on the ground.
        Assert.Equal(0f, thrown.transform.position.y, 3);
        Assert.True(thrown.InteractionEntity.IsInteractable);
        Do("look Spear(Clone)", "press interaction_use", "wait 1");
        Assert.True(Equipment.ContainsItem(GameData.Spear));
        Assert.Null(PlayerConsole.Find("Spear(Clone)"));

        // Switching to the knife and back puts the retaken spear in hand again before the deer.
        Do("press interaction_item_slot_1", "wait 1", "press interaction_item_slot_2", "wait 1");
        AIAgent deer = FaceDeer();
        AimAndPress("0.3");
        Do("wait 1");
        Assert.InRange(deer.EmeraldInstance.CurrentHealth, 0, 20);
        // Sticking means the thrown clone is parented to the deer.
        Assert.Same(deer.transform, PlayerConsole.Find("Deer(Clone)/Spear(Clone)").transform.parent);
        AssertClean();
    }

    [Fact]
    public void ABowNocksAnArrowAsItIsDrawnItsArrowsStickWhereTheyHitAndItsHitsOnADeerTrainArcheryAndTheKillCheers()
    {
        TakeInHand("Bow", "Arrows");
        // Three arrows carried. Drawing nocks one (1 loaded, 2 carried); the shot nocks the next
        // (1 carried); taking it back makes 2 again.
        Assert.Equal(3, Equipment.CountItem(GameData.WildArrow));
        Do("look Range", "axis interaction_item_action_2 1", "wait 1");
        Assert.Equal(1, InHand.GunLoadedAmmo);
        Assert.Equal(2, Equipment.CountItem(GameData.WildArrow));
        // Shot at the sand (the plain ground's particles), the arrow lies there to take back (the bow, still drawn, has nocked the next one).
        float stamina = SurvivorCore.InstanceHealthModule.StatGetValue("stamina");
        Do("press interaction_item_action_1", "axis interaction_item_action_2 0", "wait 1");
        // A shot costs more than 0.05 stamina.
        Assert.True(SurvivorCore.InstanceHealthModule.StatGetValue("stamina") < stamina - 0.05f);
        Pickable arrow = PlayerConsole.Find("Arrow(Clone)(Clone)").GetComponent<Pickable>();
        Assert.True(arrow.InteractionEntity.IsInteractable);
        Assert.NotNull(PlayerConsole.Find("ProjectileHit_ground(Clone)"));
        Do("look Arrow(Clone)(Clone)", "press interaction_use", "wait 1");
        Assert.Equal(2, Equipment.CountItem(GameData.WildArrow));

        // A novice's two hits (flesh's particles): each adds an archery point, the second makes a level; the arrows stick in the deer, which falls, and the
        // hunt cheers.
        var skills = SurvivorCore.Instance.GetComponent<SurvivorSkills>();
        AIAgent deer = FaceDeer();
        float wellbeing = SurvivorCore.InstanceHealthModule.SanityLevel;
        // The look at the deer comes after the draw and right before the release.
        void Shoot() => Do("axis interaction_item_action_2 1", "wait 1", "look Deer(Clone)", "press interaction_item_action_1", "axis interaction_item_action_2 0", "wait 1");
        Shoot();
        // One hit out of 50 health leaves 10 to 20.
        Assert.InRange(deer.EmeraldInstance.CurrentHealth, 10, 20);
        Assert.NotNull(PlayerConsole.Find("ProjectileHit_flesh(Clone)"));
        Assert.Contains("HUD/NoticeArea/Notices/Notice(Clone)/Label: Archery +1", Screen);
        Assert.Equal(1, skills.GetLevel(GameData.SkillArchery));
        Shoot();
        Assert.True(deer.EmeraldInstance.IsDead);
        Assert.Equal(2, deer.GetComponentsInChildren<Pickable>().Count(x => x.StartupItem == GameData.WildArrow && x.InteractionEntity.IsInteractable));
        Assert.Equal(2, skills.GetLevel(GameData.SkillArchery));
        // The archery damage bonus is 1 at the level reached.
        Assert.Equal(1f, skills.GetValue(GameData.SkillArchery, GameData.ArcheryDamage));
        Assert.Equal(wellbeing + 0.05f, SurvivorCore.InstanceHealthModule.SanityLevel, 2);
        Assert.Contains(Screen, x => x.EndsWith("/Category: A successful hunt"));
        // The kill counts once in the session stats.
        Assert.Equal(1f, SessionManager.Instance.StatsGetValue(GameData.StatAnimalsKilled));
        AssertClean();
    }

    [Fact]
    public void ARifleClicksEmptyIsReloadedFromTheCartridgesCarriedAndItsBulletHitsTheRock()
    {
        TakeInHand("Rifle");
        ItemRangedGun rifle = Equipment.EquipmentHandheldInstance.ObjectContainer.CurrentSlotObject.GetComponent<ItemRangedGun>();
        // With no cartridges, reloading does nothing, and a shot only clicks: no bullet leaves.
        Do("press ui_more");
        Assert.False(rifle.CurrentReloadingState);
        Do("look Range/Rock");
        AimAndPress("0.5");
        Assert.True(rifle.AudioSourceInstance.isPlaying);
        // The empty click shows through both the gun's audio and the animator's shoot-empty flag.
        Assert.True(SurvivorCore.Instance.GetComponent<Animator>().GetBool(Gameplay.AnimShootEmpty));
        Assert.Empty(Object.FindObjectsOfType<Projectile>());
        Do("wait 1");
        Assert.Null(PlayerConsole.Find("ProjectileHit_rock(Clone)"));

        Do("look Range/Cartridges", "press interaction_use", "wait 1", "press ui_more");
        // All five cartridges go into the rifle and none are left carried.
        Assert.True(rifle.CurrentReloadingState);
        Assert.Equal(5, InHand.GunLoadedAmmo);
        Assert.Equal(0, Equipment.CountItem(GameData.Cartridge));
        // Not aimed, it does not fire; aimed at the rock, its bullet hits it with the rock's particles.
        Do("wait 2", "look Range/Rock", "press interaction_item_action_1", "wait 1");
        Assert.Equal(5, InHand.GunLoadedAmmo);
        AimAndPress("0.5");
        Do("wait 1");
        Assert.Equal(4, InHand.GunLoadedAmmo);
        AssertOnRock(PlayerConsole.Find("ProjectileHit_rock(Clone)"));
        // The bullet's projectile is gone once it has hit.
        Assert.Empty(Object.FindObjectsOfType<Projectile>());
        AssertClean();
    }

    [Fact]
    public void NoSwingLeavesTheGroundAndNoBowIsDrawnWithoutStamina()
    {
        // Off the ground (a fall from a ledge), the swing does not start.
        Do("look Range/Rock");
        Vector3 ground = SurvivorCore.Instance.transform.position;
        // Three metres up, the survivor is off the ground. The position is put back before the
        // swing that must land.
        SurvivorCore.Instance.transform.position += Vector3.up * 3f;
        Do("press interaction_item_action_1", "wait 0.5");
        Assert.Null(PlayerConsole.Find("MeleeHit_rock(Clone)"));
        SurvivorCore.Instance.transform.position = ground;
        Do("look Range/Rock", "press interaction_item_action_1", "wait 0.5");
        Assert.NotNull(PlayerConsole.Find("MeleeHit_rock(Clone)"));

        // Out of breath, the bow cannot be drawn: no arrow is nocked and none leaves.
        TakeInHand("Bow", "Arrows");
        SurvivorCore.InstanceHealthModule.StatAddValue("stamina", -1f);
        Do("look Range", "axis interaction_item_action_2 1", "wait 0.2");
        ItemRangedGun bow = Equipment.EquipmentHandheldInstance.ObjectContainer.CurrentSlotObject.GetComponent<ItemRangedGun>();
        Assert.False(bow.CurrentAimingState);
        Do("press interaction_item_action_1", "axis interaction_item_action_2 0", "wait 1");
        // With nothing nocked, all three arrows are still carried.
        Assert.Equal(0, InHand.GunLoadedAmmo);
        Assert.Equal(3, Equipment.CountItem(GameData.WildArrow));
        Assert.Null(PlayerConsole.Find("Arrow(Clone)(Clone)"));
        AssertClean();
    }
}
