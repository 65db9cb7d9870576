using System.Collections.Generic;
using System.Linq;
using MelleLio.Game.Survivor;
using UnityEngine;
using Xunit;

// The survivor's own movement, from a new game on easy without the tutorial (at the cliff spawn, facing east): the mouse's movement
// on its Rewired axes, walking on the movement axes, sprint and crouch on their actions, the game settings from the pause menu.
[Collection("Engine")]
public class MovementTests : GameTest
{
    public MovementTests() : base("movement")
    {
        // The tutorial is turned off before Start, and the wait lets the island load and settle
        // before any test moves.
        Do("click Globals/Modal/Buttons/Ok", "click Canvas/MainMenu/Buttons/New", "click Canvas/NewGame/Tutorial/Previous", "click Canvas/NewGame/Start",
            "wait 12");
    }

    private static SurvivorCore Player => SurvivorCore.Instance;

    private static Vector3 Position => Player.transform.position;

    /// <summary>
    /// Euler y is kept in 0..360, so a turn across north has to be compared with Mathf.DeltaAngle,
    /// as further down.
    /// </summary>
    private static float Yaw => Player.transform.rotation.eulerAngles.y;

    // Down is positive, as Unity's pitch.
    private static float Pitch => Mathf.DeltaAngle(0f, Player.CameraContainerInstance.localRotation.eulerAngles.x);

    private static float CameraHeight => Player.CameraInstance.transform.localPosition.y;

    private static float Health => SurvivorCore.InstanceHealthModule.StatGetValue(GameData.Health.Id);

    // Game settings changed from the pause menu, then back to play.
    private void Settings(params string[] clicks)
    {
        Do("press ui_escape", "wait 1", "click Pause/Buttons/Settings", "wait 1");
        Do(clicks.Select(x => "click Pause/Settings/Game/" + x).ToArray());
        // Apply comes before Back so the changes are in effect when play resumes.
        Do("click Pause/Settings/Game/Buttons/Apply", "click Pause/Settings/Tabs/Back", "click Pause/Buttons/Resume", "wait 1");
    }

    private static string[] Times(int count, string click) => Enumerable.Repeat(click, count).ToArray();

    // How far the survivor goes with the forward axis held while the commands run.
    private float Forward(params string[] commands)
    {
        Vector3 start = Position;
        // Straight-line distance, climbs and drops included; the axis is released again so the
        // next step starts from standing.
        Do("axis movement_y 1");
        Do(commands);
        Do("axis movement_y 0");
        return Vector3.Distance(start, Position);
    }

    [Fact]
    public void WalkingForwardBringsTheBedrollIntoReachWithStepsAndHeadBobThenStandsStillAndThePauseMenuCountsTheWay()
    {
        // At the default two degrees per unit, this tilts the view 35 degrees down and turns it
        // 7.6 degrees left, toward the bedroll.
        Do("axis virtualmouse_vertical -17.5", "axis virtualmouse_vertical 0", "axis virtualmouse_horizontal -3.8", "axis virtualmouse_horizontal 0");
        var heights = new List<float>();
        Do("axis movement_y 1");
        // Six seconds at most, in steps of 0.1, stopping as soon as the bedroll is in reach.
        for (int i = 0; i < 60 && !Screen.Contains("HUD/Interaction/Main/Label: Bedroll"); i++)
        {
            Do("wait 0.1");
            heights.Add(CameraHeight);
        }
        Do("axis movement_y 0");
        Assert.Contains("HUD/Interaction/Main/Command: [E] Sleep", Screen);
        Assert.InRange(Position.x, -3f, -2f);
        // One sample below -0.02 is enough to prove the head bob dipped the camera.
        Assert.Contains(heights, y => y < -0.02f);
        Assert.Equal("footstep_ground", Player.SurvivorAudioInstance.FootAudioSource.clip.name);

        // Nothing pressed: the survivor stands where it stopped, on the ground; paused, the axis moves nothing.
        Vector3 stop = Position;
        Do("wait 2");
        Assert.True(Vector3.Distance(stop, Position) < 0.001f);
        Assert.True(Player.MovementCharacterController.isGrounded);
        Do("press ui_escape", "wait 1");
        Assert.Contains("Pause/Stats: Distance walked: 0.01 km | Afflictions cured: 0 | Animals killed: 0 | Items crafted: 0", Screen);
        // Paused, the movement axis moves nothing.
        Do("axis movement_y 1", "wait 1", "axis movement_y 0");
        Assert.True(Vector3.Distance(stop, Position) < 0.001f);
        AssertClean();
    }

    [Fact]
    public void TheMouseTurnsTheViewAsSensitivityInvertAndSmoothingSetHeldWithinUpAndDownAndTheHeadBobsAsSet()
    {
        float yaw = Yaw;
        Do("axis virtualmouse_horizontal 10", "axis virtualmouse_horizontal 0", "axis virtualmouse_vertical 10", "axis virtualmouse_vertical 0");
        // Ten units turn 20 degrees; a positive vertical move tilts the view up, so the pitch
        // reads -20.
        Assert.Equal(yaw + 20f, Yaw, 1);
        Assert.Equal(-20f, Pitch, 1);

        // Twice the sensitivity turns twice as far; inverted, the same movement turns the view left and down.
        Settings(Times(10, "Sensitivity/More").Concat(new[] { "InvertX/Next", "InvertY/Next" }).ToArray());
        Do("axis virtualmouse_horizontal 10", "axis virtualmouse_horizontal 0", "axis virtualmouse_vertical 10", "axis virtualmouse_vertical 0");
        Assert.Equal(yaw - 20f, Yaw, 1);
        Assert.Equal(20f, Pitch, 1);
        // The pitch holds at 90 down and 90 up however far the mouse goes past.
        Do("axis virtualmouse_vertical 100", "axis virtualmouse_vertical 0");
        Assert.Equal(90f, Pitch, 1);
        Do("axis virtualmouse_vertical -200", "axis virtualmouse_vertical 0");
        Assert.Equal(-90f, Pitch, 1);

        // Smoothed: a share of the turn in the first frame, the rest in those after.
        Settings(Times(5, "Smoothing/More"));
        yaw = Yaw;
        Do("axis virtualmouse_horizontal 10");
        // The first frame brings only part of the full -40 turn.
        Assert.InRange(Mathf.DeltaAngle(yaw, Yaw), -35f, -10f);
        Do("axis virtualmouse_horizontal 0", "wait 1");
        Assert.Equal(-40f, Mathf.DeltaAngle(yaw, Yaw), 1);

        // No head bob: the camera keeps its height while walking.
        Settings(Times(10, "Headbob/Less"));
        var heights = new List<float>();
        Do("axis movement_y 1");
        for (int i = 0; i < 10; i++)
        {
            Do("wait 0.1");
            heights.Add(CameraHeight);
        }
        Do("axis movement_y 0");
        // At the least head bob, every sample is exactly zero, not just small.
        Assert.All(heights, y => Assert.Equal(0f, y));
        AssertClean();
    }

    [Fact]
    public void AFallFromTheLadderLedgeHurts()
    {
        Do("look Island/Camp/Ladder", "press interaction_use", "wait 1", "axis movement_y 1", "wait 3", "axis movement_y 0", "wait 1");
        // Standing on the ledge 3 m up after the climb.
        Assert.Equal(3f, Position.y, 1);
        float health = Health;
        Do("axis movement_y 1", "wait 2", "axis movement_y 0", "wait 1");
        Assert.Equal(0f, Position.y, 2);
        // The 3 m drop to the ground costs about a tenth of health.
        Assert.InRange(health - Health, 0.09f, 0.11f);
        AssertClean();
    }

    [Fact]
    public void GodModeWalksFasterAndItsFallDoesNotHurt()
    {
        // Walking covers about 3.1 m a second; god mode is ten times that.
        Assert.InRange(Forward("wait 1"), 3f, 3.2f);
        Do("click Debug/GodMode");
        Assert.InRange(Forward("wait 1"), 30f, 32f);

        Do("look Island/Camp/Ladder", "press interaction_use", "wait 1", "axis movement_y 1", "wait 3", "axis movement_y 0", "wait 1");
        float health = Health;
        // Half a second is enough to step off at god-mode speed.
        Do("axis movement_y 1", "wait 0.5", "axis movement_y 0", "wait 1");
        Assert.Equal(0f, Position.y, 2);
        Assert.Equal(health, Health);
        AssertClean();
    }

    [Fact]
    public void SprintAndCrouchAreOnTheControlsPageFasterAndSlowerAndLowerEachHeldThenToggled()
    {
        Do("press ui_escape", "wait 1", "click Pause/Buttons/Settings", "wait 1", "click Pause/Settings/Tabs/Controls", "wait 0.2");
        List<string> controls = Screen;
        foreach (var (name, key) in new[] { ("Sprint", "Left Shift"), ("Crouch", "Left Control") })
        {
            string row = controls.Single(x => x.StartsWith("Pause/Settings/Controls/List/") && x.EndsWith("/Name: " + name));
            // The row path is all before "/Name: ": ".../Row/Name: Sprint" gives ".../Row", whose
            // Key label must show the binding.
            Assert.Contains(row.Substring(0, row.LastIndexOf("/Name: ")) + "/Key/Label: " + key, controls);
        }
        Do("click Pause/Settings/Tabs/Back", "click Pause/Buttons/Resume", "wait 1");

        // The worn wool jacket takes a tenth off the sprint.
        Assert.InRange(Forward("press motion_sprint 1"), 4.6f, 4.9f);
        Assert.Equal("runstep_ground", Player.SurvivorAudioInstance.FootAudioSource.clip.name);
        Assert.InRange(Forward("wait 1"), 3f, 3.2f);
        // Crouching roughly halves the walk, and letting go of the key stands the survivor up.
        Assert.InRange(Forward("press motion_crouch 1"), 1.6f, 1.9f);
        Assert.False(Player.StateIsCrouch);

        // Both switch from held to toggled: each press now flips the state.
        Settings("Crouch/Next", "Sprint/Next");
        Do("press motion_sprint");
        Assert.InRange(Forward("wait 1"), 4.5f, 4.9f);
        Do("press motion_sprint");
        Assert.InRange(Forward("wait 1"), 3f, 3.2f);
        Do("press motion_crouch", "wait 1");
        Assert.True(Player.StateIsCrouch);
        Assert.True(Player.CharacterAnimationModule.AnimatorInstances.GetBool("Movement_Crouch"));
        // Crouching lowers the camera by 0.6.
        Assert.Equal(-0.6f, CameraHeight, 2);
        Assert.InRange(Forward("wait 1"), 1.5f, 1.6f);
        Do("press motion_crouch", "wait 1");
        Assert.False(Player.StateIsCrouch);
        Assert.Equal(0f, CameraHeight, 2);

        // Carrying a log in both arms, the survivor does not sprint.
        Do("look Loot/Log", "press interaction_use", "wait 1", "press motion_sprint");
        Assert.InRange(Forward("wait 1"), 3f, 3.2f);
        AssertClean();
    }
}
