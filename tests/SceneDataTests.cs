using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MelleLio.Engine.Environment;
using MelleLio.Engine.Saves;
using Newtonsoft.Json;
using Xunit;

// The data the scenes hold, as the player meets it: every text on the screens a new game walks through is a text, not a locale id;
// a save's weather comes back from the climates' data.
[Collection("Engine")]
public class SceneDataTests : GameTest
{
    public SceneDataTests() : base("scenedata")
    {
    }

    private static void AssertNoRawIds()
    {
        Assert.DoesNotContain(Screen, x => Regex.IsMatch(x, @": [a-z]+(_[a-z0-9]+)+$"));
    }

    [Fact]
    public void TheMenusTheHudTheJournalAndThePauseMenuShowTextsNotLocaleIds()
    {
        AssertNoRawIds();
        Do("click Globals/Modal/Buttons/Ok", "click Canvas/MainMenu/Buttons/New");
        AssertNoRawIds();
        Do("click Canvas/NewGame/Start", "wait 15", "press ui_skip", "wait 1");
        Assert.Contains("HUD/Quest/Objective: Sleep in a bed", Screen);
        AssertNoRawIds();
        Do("press ui_journal", "wait 1", "click Character/Journal/Sections/Quests", "wait 1");
        Assert.Contains("Character/Journal/Quests/Quest0/Lines/Description: Get your bearings before the first night.", Screen);
        Assert.Contains("Character/Journal/Quests/Quest0/Lines/Objectives: - Survive the first hour | ", Screen);
        Assert.Contains("Character/Journal/Quests/Quest1/Lines/Description: The cold comes at night. Find somewhere to rest.", Screen);
        AssertNoRawIds();
        Do("press ui_escape", "wait 1", "press ui_inventory", "wait 1");
        AssertNoRawIds();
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
        string path = Directory.GetFiles(Path.Combine(dataRoot, GameStart.ProductName, "Saves"), "*.sav").Single();
        List<SaveContainer> save = JsonConvert.DeserializeObject<List<SaveContainer>>(File.ReadAllText(path));
        SaveContainer weather = save.Single(x => x.Id == "environmentWeather");
        weather.SetEntry("current_climate", "climate_storm");
        weather.SetEntry("current_condition", "weather_snow");
        weather.SetEntry("current_climate_duration", 2);
        File.WriteAllText(path, JsonConvert.SerializeObject(save, Formatting.Indented));
        Do("press ui_escape", "wait 1", "click Pause/Buttons/LoadLatest", "wait 1");
        Assert.Same(GameData.ClimateStorm, EnvironmentModuleWeather.Instance.CurrentWeatherClimate);
        Assert.Equal(2, EnvironmentModuleWeather.Instance.CurrentClimateDuration);
        AssertClean();
    }
}
