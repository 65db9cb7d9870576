using MelleLio.Game.Survivor;
using Xunit;

// Settings switches whose handler reaches the wrong flag, or a flag nothing read: switched off on the settings page, then played.
[Collection("Engine")]
public class SettingsSwitchesTests : GameTest
{
    public SettingsSwitchesTests() : base("switches")
    {
    }

    /// <summary>
    /// Dismisses the first-start notice, makes the given click on the game settings page and
    /// applies it, then returns to the main menu for NewGame.
    /// </summary>
    private void SwitchOff(string setting)
    {
        Do("click Globals/Modal/Buttons/Ok", "wait 1", "click Canvas/MainMenu/Buttons/Settings", setting, "click Canvas/Settings/Game/Buttons/Apply",
            "click Canvas/Settings/Tabs/Back");
    }

    [Fact]
    public void WellbeingLogOffHidesTheWellbeingNoticeAndLeavesTheAfflictionLogOn()
    {
        SwitchOff("click Canvas/Settings/Game/LogSanity/Toggle");
        NewGame();
        Do("look Island/Camp/WindChime", "press interaction_use", "wait 1");
        // The wind chime's wellbeing gain would otherwise show this notice.
        Assert.DoesNotContain("HUD/NoticeArea/Notices/Notice(Clone)/Label: 5 wellbeing", Screen);
        Assert.False(SurvivorCore.InstanceHealthModule.logSanity);
        // The affliction flag stays on, so the switch reached only its own flag.
        Assert.True(SurvivorCore.InstanceHealthModule.logAfflictions);
        AssertClean();
    }

    // The cold's line plays in the same window as in HealthTests, but with no subtitle.
    [Fact]
    public void SubtitlesOffKeepTheColdLineOffTheScreen()
    {
        SwitchOff("click Canvas/Settings/Game/Subtitles/Previous");
        NewGame(1);
        Do("wait 100");
        for (int i = 0; i < 30; i++)
        {
            Do("wait 1");
            // The check runs on every one of the 30 seconds, so the subtitle cannot slip through
            // between checks.
            Assert.DoesNotContain("HUD/Subtitle: I can't feel my fingers.", Screen);
        }
        // Warmth below 0.9 shows the cold had set in, so a missing subtitle does not mean the line
        // was never due.
        Assert.True(SurvivorCore.InstanceHealthModule.StatGetValue("warmth") < 0.9f);
        AssertClean();
    }
}
