using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MelleLio.Engine.Environment;
using MelleLio.Engine.Saves;
using MelleLio.Game.Mechanics.Interactables;
using MelleLio.Game.Survivor;
using Newtonsoft.Json;
using Xunit;

// The data the scenes hold, as the player meets it: every text on the screens a new game walks through is a text, not a locale id;
// a save's weather comes back from the climates' data; the tutorials the code asks for, the handheld hints and the difficulty
// properties the components read are in the data.
[Collection("Engine")]
public class SceneDataTests : GameTest
{
    public SceneDataTests() : base("scenedata")
    {
    }

    /// <summary>
    /// A line counts as a raw id when it ends in ": " and then lowercase words joined by
    /// underscores. "Label: menu_new" matches, while "Label: New game" does not because of the
    /// capital and the space.
    /// </summary>
    private static void AssertNoRawIds()
    {
        // Screen holds one entry per visible line, so each Assert.Contains in these tests must
        // match a whole line exactly.
        Assert.DoesNotContain(Screen, x => Regex.IsMatch(x, @": [a-z]+(_[a-z0-9]+)+$"));
    }

    [Fact]
    public void TheMenusTheHudTheJournalAndThePauseMenuShowTextsNotLocaleIds()
    {
        // Nothing has been clicked yet, so this checks the first-start notice shown over the main
        // menu.
        AssertNoRawIds();
        Do("click Globals/Modal/Buttons/Ok", "click Canvas/MainMenu/Buttons/New");
        AssertNoRawIds();
        Do("click Canvas/NewGame/Start", "wait 15", "press ui_skip", "wait 1");
        Assert.Contains("HUD/Quest/Objective: Sleep in a bed", Screen);
        AssertNoRawIds();
        Do("press ui_journal", "wait 1", "click Character/Journal/Sections/Quests", "wait 1");
        Assert.Contains("Character/Journal/Quests/Quest0/Lines/Description: Get your bearings before the first night.", Screen);
        // The trailing " | " belongs to the line as the journal prints it, so the whole line has
        // to match.
        Assert.Contains("Character/Journal/Quests/Quest0/Lines/Objectives: - Survive the first hour | ", Screen);
        Assert.Contains("Character/Journal/Quests/Quest1/Lines/Description: The cold comes at night. Find somewhere to rest.", Screen);
        AssertNoRawIds();
        Do("press ui_escape", "wait 1", "press ui_inventory", "wait 1");
        AssertNoRawIds();
        // The first escape closes the inventory and the second opens the pause menu.
        Do("press ui_escape", "wait 1", "press ui_escape", "wait 1");
        Assert.Contains("Pause/Buttons/Resume/Label: Resume", Screen);
        AssertNoRawIds();
        AssertClean();
    }

    // A storm saved while the winter's snow still falls (the condition is kept until the next hourly pick): the load brings the storm
    // and its duration back, the snow being none of the storm's conditions.
    [Fact]
    public void ASaveHoldingTheStormWithAWinterConditionLoadsItsWeather()
    {
        NewGame();
        Do("look Island/Shelter/Bedroll", "press interaction_use", "wait 6");
        // Single() fails if sleeping wrote no save or more than one, because the edit below must
        // land in the file that LoadLatest reads.
        string path = Directory.GetFiles(Path.Combine(dataRoot, GameStart.ProductName, "Saves"), "*.sav").Single();
        List<SaveContainer> save = JsonConvert.DeserializeObject<List<SaveContainer>>(File.ReadAllText(path));
        SaveContainer weather = save.Single(x => x.Id == "environmentWeather");
        weather.SetEntry("current_climate", "climate_storm");
        weather.SetEntry("current_condition", "weather_snow");
        // The duration is a whole number, so the loaded value can be compared exactly with 2.
        weather.SetEntry("current_climate_duration", 2);
        File.WriteAllText(path, JsonConvert.SerializeObject(save, Formatting.Indented));
        Do("press ui_escape", "wait 1", "click Pause/Buttons/LoadLatest", "wait 1");
        Assert.Same(GameData.ClimateStorm, EnvironmentModuleWeather.Instance.CurrentWeatherClimate);
        Assert.Equal(2, EnvironmentModuleWeather.Instance.CurrentClimateDuration);
        AssertClean();
    }

    // Health asks for its tutorial when the survivor's condition is low: with the tutorial on, the embers bring it up and time stops.
    [Fact]
    public void BurningInTheEmbersBringsUpTheConditionTutorial()
    {
        Do("click Globals/Modal/Buttons/Ok", "click Canvas/MainMenu/Buttons/New", "click Canvas/NewGame/Start", "wait 15", "press ui_skip", "wait 1", "look Island/Embers");
        // This allows up to 20 one-second waits for health to ask for the tutorial, and stops as
        // soon as the title shows.
        for (int i = 0; i < 20 && !Screen.Contains("HUD/Tutorial/Page/Title: Condition"); i++)
        {
            Do("wait 1");
        }
        Assert.Contains("HUD/Tutorial/Page/Contents: Your <b><color=#A6A6A6>condition</b></color> drops when you are hurt. Rest, eat and keep warm to heal.", Screen);
        Assert.Equal(0f, UnityEngine.Time.timeScale);
        // Health must still be above zero, so the tutorial came up before the embers killed the
        // survivor.
        Assert.True(SurvivorCore.InstanceHealthModule.StatGetValue("health") > 0f);
        AssertClean();
    }

    [Fact]
    public void TheRodAndTheTorchInHandShowTheirHints()
    {
        NewGame();
        Do("look Lake/Rod", "press interaction_use", "wait 1");
        Assert.Contains("HUD/Handheld/Controls: [LMB] Use |  | <size=120%>[LMB] Aim and cast, hold to reel in  [RMB] Take the line in</size>", Screen);
        // The torch goes to the second item slot once it is picked up, and pressing that slot puts
        // it in hand.
        Do("look Island/Camp/Torch", "press interaction_use", "wait 1", "press interaction_item_slot_2", "wait 1");
        Assert.Contains("HUD/Handheld/Controls: [LMB] Use |  | <size=120%>[LMB] Light it at a fire  [RMB] Put it out</size>", Screen);
        AssertClean();
    }
}
