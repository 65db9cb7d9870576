using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelleLio.Engine;
using MelleLio.Audio;
using UnityEngine.Audio;
using MelleLio.Engine.Environment;
using MelleLio.Engine.Saves;
using MelleLio.Game.Difficulty;
using MelleLio.Game.Mechanics.Interactables;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Equipment;
using UnityEngine;
using Xunit;

// The world's jobs: the clock, the weather with its wind, snow and aurora, the temperature and the shelter's volume,
// the difficulty, the session stats and achievements, and what the environment's modules save and load.
[Collection("Engine")]
public class WorldTests : GameTest
{
    public WorldTests() : base("world")
    {
    }

    // The menu's new game (0 easy, 1 hard, 2 custom; harsh: the custom hunger and thirst option), no tutorial, and the intro played out.
    private void NewGame(int difficulty, bool harsh = false)
    {
        Do("click Globals/Modal/Buttons/Ok", "click Canvas/MainMenu/Buttons/New");
        for (int i = 0; i < difficulty; i++)
        {
            Do("click Canvas/NewGame/Difficulty/Next");
        }
        if (harsh)
        {
            Do("click Canvas/NewGame/Custom/HungerThirst/Next");
        }
        Do("click Canvas/NewGame/Tutorial/Previous", "click Canvas/NewGame/Start", "wait 3");
    }

    private static EnvironmentCore Core => EnvironmentCore.Instance;
    private static EnvironmentModuleWeather Weather => EnvironmentModuleWeather.Instance;
    private static EnvironmentModuleTemperature Temperature => EnvironmentModuleTemperature.Instance;

    private static string Shown(string path) => PlayerConsole.ScreenLines().Single(x => x.StartsWith(path + ": ")).Substring(path.Length + 2);

    private static Transform Shelter(string name) => PlayerConsole.Find("Island/Shelter/" + name, false).transform;

    [Fact]
    public void TheClockTicksForItsListenersTheDebugPanelShowsItAndPassesADay()
    {
        NewGame(1);
        int minutes = Core.GameplayMinutes;
        Do("wait 30");
        Assert.InRange(Core.GameplayMinutes - minutes, 29, 31);
        Do("wait 0.2");
        // The debug clock shows the time (as of its last frame: at most the minute before), the day and the temperature.
        string[] clock = Shown("Debug/Clock").Split(" - ");
        TimeSpan shown = TimeSpan.Parse(clock[0]);
        Assert.InRange(Core.CurrentHour * 60 + Core.CurrentMinute - (int)shown.TotalMinutes, 0, 1);
        Assert.Equal("Day 40", clock[1]);
        Assert.Equal(Temperature.Evaluate(false).ToString("0.0") + "*C", clock[2]);
        // The wall clock turns its hands twice a day and once an hour.
        float hours = Core.CurrentHour + Core.CurrentMinute / 60f;
        Assert.True(Quaternion.Angle(Quaternion.Euler(0f, 0f, 180f + hours * 30f), Shelter("WallClock/Hour").localRotation) < 0.5f);
        Assert.True(Quaternion.Angle(Quaternion.Euler(0f, 0f, 90f + Core.CurrentMinute * 6f), Shelter("WallClock/Minute").localRotation) < 0.5f);

        int hour = Core.CurrentHour;
        int gameplayHours = Core.GameplayHours;
        Do("click Debug/PassDay");
        Assert.Equal(41, Core.CurrentDay);
        Assert.Equal(hour, Core.CurrentHour);
        Assert.Equal(gameplayHours + 24, Core.GameplayHours);
        Assert.Equal(Core.CurrentHour, EnviroSky.instance.GameTime.Hours);
        Assert.Equal(41, EnviroSky.instance.GameTime.Days);
        // The day's listeners heard it: the cold creeps on, the survivor counts a day survived.
        Assert.Equal(-0.1f, Temperature.TempOffset, 4);
        Assert.Equal(1, SessionManager.Instance.StatsGetValue(GameData.StatDaysSurvived));
        Do("click Debug/PassHour");
        Assert.Equal((hour + 1) % 24, Core.CurrentHour);
        AssertClean();
    }

    [Fact]
    public void EachHourTheWeatherPicksAClimateAndConditionTellsTheSkyAndTheWindFollows()
    {
        NewGame(1);
        Assert.DoesNotContain("Weather profile not assigned", log.ToString());
        Assert.Equal(new[] { "weather_clear", "weather_snow", "weather_fog", "weather_blizzard" },
            Weather.TargetEnviroZone.zoneWeatherPresets.Select(x => x.Name));
        for (int i = 0; i < 8; i++)
        {
            Do("click Debug/PassHour");
            EnvironmentWeatherConditionProfile condition = Weather.CurrentWeatherCondition;
            Assert.Contains(Weather.CurrentWeatherClimate.WeatherConditionProfiles, x => x.Profile == condition);
            Assert.Equal(condition.WeatherConditionName, EnviroSky.instance.CurrentWeather.Name);
            float wind = condition.WindProfile != null ? 60f : 10f;
            Assert.Equal(wind, EnvironmentModuleWind.Instance.Evaluate().WindSpeed);
            Assert.Equal(condition.WindProfile ?? GameData.Wind, EnvironmentModuleWind.Instance.WindCurrentProfile);
        }
        AssertClean();
    }

    [Fact]
    public void ABlizzardIsHeardByTheSurvivorBlowsTheWindAndThenCoolsDownForHours()
    {
        NewGame(1);
        float sanity = SurvivorCore.InstanceHealthModule.SanityLevel;
        Weather.ForceWeatherClimate(GameData.ClimateStorm);
        Weather.ForceWeatherCondition(GameData.WeatherSnow, false);
        Assert.Equal(sanity - 0.05f, SurvivorCore.InstanceHealthModule.SanityLevel, 4);

        // A blizzard right after an hourly update: the wind takes its profile at the next full hour, before the next update.
        while ((int)Kit.Get(Weather, "minutesSinceUpdate") != 0)
        {
            Do("wait 1");
        }
        Weather.ForceWeatherCondition(GameData.WeatherBlizzard, false);
        do
        {
            Do("wait 1");
        }
        while (Core.CurrentMinute != 0);
        Assert.Same(GameData.WeatherBlizzard, Weather.CurrentWeatherCondition);
        Assert.Equal(60f, EnvironmentModuleWind.Instance.Evaluate().WindSpeed);
        Assert.Equal(270f, EnvironmentModuleWind.Instance.Evaluate().WindDirection);
        Do("wait 4");
        NM_Wind wind = EnvironmentModuleWind.Instance.WindTarget;
        Assert.True(wind.Turbulence > 0.9f);
        ((AudioMixer)Kit.Get(AudioManager.Instance, "masterAudioMixer")).GetFloat("WindVolume", out float volume);
        Assert.Equal(AudioManager.PercentToAttenuationDb(Mathf.Clamp01(wind.Turbulence / 0.7f)), volume, 3);
        float t = Temperature.Evaluate(false);
        Assert.Equal(t + Mathf.Clamp(t, -100f, -1f) * 0.6f, Temperature.Evaluate(true), 3);
        // An hour of blizzard (0.03 a minute) piles the snow up to its cap.
        Assert.Equal(1f, EnvironmentModuleSnow.Instance.SnowLevel);
        Assert.Equal(EnvironmentModuleSnow.Instance.SnowLevel, Shader.GetGlobalFloat("_SnowLevel"));

        // Now on cooldown: the storm's next pick can't be a blizzard, so it falls back to its first condition, fog.
        Do("click Debug/PassHour");
        Assert.Same(GameData.ClimateStorm, Weather.CurrentWeatherClimate);
        Assert.Equal(2, Weather.CurrentClimateDuration);
        Assert.Same(GameData.WeatherFog, Weather.CurrentWeatherCondition);
        // Its third hour ends the storm's minimum: the climate is picked again (the storm may come again).
        Do("click Debug/PassHour");
        Assert.Equal(0, Weather.CurrentClimateDuration);
        Assert.Contains(Weather.CurrentWeatherClimate.WeatherConditionProfiles, x => x.Profile == Weather.CurrentWeatherCondition);
        AssertClean();
    }

    [Fact]
    public void TheTemperatureFollowsTheCurvesAltitudeAndDistanceAndTheShelterVolumeWarmsItsRoomAndPorch()
    {
        NewGame(1);
        Do("click Debug/PassHour", "wait 1");
        EnvironmentTempProfile profile = GameData.Temperature;
        float t = Temperature.Temperature;
        float curves = profile.TempYearMean.Evaluate(Core.CurrentDay) + profile.TempDay.Evaluate(Core.CurrentHour) + Temperature.TempOffset;
        Assert.InRange(t, curves + profile.TempJitterMin, curves + profile.TempJitterMax);
        // Colder with altitude (0.2 x 0.05 a metre) and away from the island's centre (0.2 x 0.002 a metre).
        Assert.Equal(t - 1f, Temperature.Evaluate(new Vector3(0f, 100f, 0f)), 3);
        Assert.Equal(t - 0.2f, Temperature.Evaluate(new Vector3(300f, 0f, 400f)), 3);

        // The shelter's volume: the outside temperature at its place raised by its baseline offset, scaled by how far above
        // the year's coldest it is; its room and its porch read it, outside does not.
        EnvironmentTempVolume volume = Shelter("TempVolume").GetComponent<EnvironmentTempVolume>();
        Assert.Same(volume, Shelter("Porch").GetComponent<EnvironmentTempVolumeChild>().ParentVolume);
        float outside = Temperature.Evaluate(volume.transform.position);
        float min = profile.TempYearMean.Evaluate(0f);
        float expected = Mathf.Clamp(outside + 10f * Mathf.Clamp01(1f - (min - outside) / (min * 1.5f)), 0.1f, 15f);
        Assert.Equal(expected, volume.Temperature, 3);
        Assert.True(volume.Temperature > outside + 5f);
        Assert.Equal(volume.Temperature, Temperature.Evaluate(new Vector3(0f, 1f, 8f), true, false, 1f));
        Assert.Equal(volume.Temperature, Temperature.Evaluate(new Vector3(1f, 1f, 11f), true, false, 1f));
        Assert.Equal(Temperature.Evaluate(new Vector3(0f, 1f, 20f)), Temperature.Evaluate(new Vector3(0f, 1f, 20f), true, false, 1f));
        Assert.Equal(new[] { volume }, Temperature.EvaluateVolumes(new Vector3(0f, 1f, 8f)));
        AssertClean();
    }

    [Fact]
    public void TheCustomDifficultyGivesItsProfileWithTheMenuOverridesAndThePauseMenuNamesIt()
    {
        NewGame(2, true);
        DifficultySystem difficulty = DifficultySystem.Instance;
        Assert.Equal("difficulty_custom", difficulty.CurrentProfile.NameLocaleId);
        Assert.Equal(1.5f, difficulty.GetDifficultyProperty(GameData.PropHungerLoss));
        Assert.Equal(1.5f, difficulty.GetDifficultyProperty(GameData.PropThirstLoss));
        Assert.Equal(1.25f, difficulty.GetDifficultyProperty(GameData.PropWarmthLoss));
        Assert.Equal(1f, difficulty.GetDifficultyProperty(GameData.PropStormChance));
        Assert.Equal(1f, difficulty.GetDifficultyProperty("no_such_property"));
        Assert.Equal(1f, difficulty.GetDifficultyProperty(GameData.PropPermadeath));
        Do("press ui_escape", "wait 1");
        Assert.Contains("Pause/Days: Day 1 | Custom", PlayerConsole.ScreenLines());
        AssertClean();
    }

    [Fact]
    public void OnEasyTheStormNeverComes()
    {
        NewGame(0);
        Assert.Equal(0f, DifficultySystem.Instance.GetDifficultyProperty(GameData.PropStormChance));
        for (int i = 0; i < 10; i++)
        {
            Do("click Debug/PassHour");
            Assert.Same(GameData.ClimateWinter, Weather.CurrentWeatherClimate);
        }
        AssertClean();
    }

    [Fact]
    public void SleepingCountsHoursTogglesTheRestedChallengeAndAchievementsHearTheStats()
    {
        NewGame(1);
        Do("look Island/Shelter/Bedroll", "press interaction_use", "wait 6");
        Assert.InRange(SessionManager.Instance.StatsGetValue(GameData.StatHoursSlept), 5, 7);
        Assert.Equal(1, SessionManager.Instance.StatsGetValue(GameData.StatRested));
        // The achievement hears each hour slept and unlocks once, at the fifth.
        Assert.Equal(1, PlayerPrefs.GetInt("achievement_ach_good_sleep"));
        Assert.Single(log.ToString().Split('\n'), x => x.Contains("Achievement unlocked: ach_good_sleep"));
        Assert.Equal(0, PlayerPrefs.GetInt("achievement_" + GameData.AchievementFirstDay));

        Do("click Debug/PassDay");
        Assert.Equal(1, SessionManager.Instance.StatsGetValue(GameData.StatDaysSurvived));
        Assert.Equal(1, PlayerPrefs.GetInt("achievement_" + GameData.AchievementFirstDay));
        Assert.Contains("Achievement unlocked: ach_first_day", log.ToString());
        AssertClean();
    }

    [Fact]
    public void AfterASaveAndALoadTheModulesGiveTheirSavedValuesBack()
    {
        NewGame(2, true);
        Do("wait 62", "look Island/Shelter/Bedroll", "press interaction_use", "wait 6");
        string path = Directory.GetFiles(Path.Combine(dataRoot, GameStart.ProductName, "Saves"), "*.sav").Single();
        Dictionary<string, SaveContainer> save = Newtonsoft.Json.JsonConvert.DeserializeObject<List<SaveContainer>>(File.ReadAllText(path)).ToDictionary(x => x.Id);

        Do("press ui_escape", "wait 1", "click Pause/Buttons/LoadLatest", "wait 0.5");
        SaveContainer core = save["environmentCore"];
        Assert.Equal(core.GetEntry<int>("day"), Core.CurrentDay);
        Assert.Equal(core.GetEntry<int>("year"), Core.CurrentYear);
        Assert.Equal(core.GetEntry<int>("hour") * 60 + core.GetEntry<int>("minute"), Core.CurrentHour * 60 + Core.CurrentMinute - (Core.GameplayMinutes - core.GetEntry<int>("gameplay_minutes")));
        Assert.Equal(core.GetEntry<int>("gameplay_hours"), Core.GameplayHours);
        SaveContainer weather = save["environmentWeather"];
        Assert.Equal(weather.GetEntry<string>("current_climate"), Weather.CurrentWeatherClimate.WeatherClimateName);
        Assert.Equal(weather.GetEntry<string>("current_condition"), Weather.CurrentWeatherCondition.WeatherConditionName);
        Assert.Equal(weather.GetEntry<int>("current_climate_duration"), Weather.CurrentClimateDuration);
        Assert.Equal(weather.GetEntry<int>("current_condition_duration"), Weather.CurrentConditionDuration);
        Assert.Equal(weather.GetEntry<string>("current_condition"), EnviroSky.instance.CurrentWeather.Name);
        Assert.Equal(2, save["core"].GetEntry<int>("core_difficulty"));
        Assert.Equal("difficulty_custom", DifficultySystem.Instance.CurrentProfile.NameLocaleId);
        Assert.Equal(1.5f, DifficultySystem.Instance.GetDifficultyProperty(GameData.PropHungerLoss));
        foreach (SessionTrackerProp stat in SessionManager.Instance.TrackingStatsRuntime)
        {
            Assert.Equal(save["sessionTracking"].GetEntry<int>(stat.StatId), stat.Value);
        }
        Assert.Equal(1, SessionManager.Instance.StatsGetValue(GameData.StatRested));
        Assert.Equal(1, save["SaveUpgrader"].GetEntry<int>("id"));
        AssertClean();
    }

    [Fact]
    public void AtNightAfterANoonWithTheAuroraTheSurvivorHearsIt()
    {
        NewGame(1);
        // God mode keeps the survivor's stats as they are through the day and a half this takes.
        Do("click Debug/GodMode", "click Debug/PassDay");
        Assert.True(EnvironmentModuleAurora.Instance.AuroraAvailable);
        while (Core.CurrentHour != 12)
        {
            Do("click Debug/PassHour");
        }
        Assert.Equal(0.8f, EnviroSky.instance.auroraIntensity);
        Assert.False(EnvironmentModuleAurora.Instance.AuroraAvailable);
        Assert.DoesNotContain(PlayerConsole.ScreenLines(), x => x.EndsWith(": Northern lights"));
        while (Core.CurrentHour != 21)
        {
            Do("click Debug/PassHour");
        }
        Assert.Contains(PlayerConsole.ScreenLines(), x => x.EndsWith(": Northern lights"));
        AssertClean();
    }
    private string SavePath => Directory.GetFiles(Path.Combine(dataRoot, GameStart.ProductName, "Saves"), "*.sav").Single();

    private static Pickable CabinShelf => PlayerConsole.Find("Cabin/Shelf", false).GetComponent<Pickable>();

    [Fact]
    public void TheStreamedCabinHearsTheTimeAndItsShelfIsSavedAndLoadedWithTheGame()
    {
        NewGame(1);
        Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName(Gameplay.CabinScene).isLoaded);
        Assert.Equal("food_beans", CabinShelf.ItemRuntimeOverride.ReferenceId);
        Do("wait 2");
        // The core does not tick another scene's listeners itself: the cabin's clock turns by the relayed time.
        Transform hand = PlayerConsole.Find("Cabin/Clock/Minute", false).transform;
        Assert.True(Quaternion.Angle(Quaternion.Euler(0f, 0f, 90f + Core.CurrentMinute * 6f), hand.localRotation) < 0.5f);

        Do("look Island/Shelter/Bedroll", "press interaction_use", "wait 6");
        Dictionary<string, SaveContainer> save = Newtonsoft.Json.JsonConvert.DeserializeObject<List<SaveContainer>>(File.ReadAllText(SavePath)).ToDictionary(x => x.Id);
        string id = TransformSaveUtils.GetIdOfTransform(CabinShelf.transform);
        Assert.True(save.ContainsKey("spw_" + id));
        Assert.Equal("food_beans", save["pick_" + id].GetEntry<EquipmentItemRuntime.Saveable>("i").referenceId);

        int beans = SurvivorCore.InstanceEquipmentModule.ItemContainer.Count(x => x.ReferenceId == "food_beans");
        Do("look Cabin/Shelf", "press interaction_use", "wait 1");
        Assert.Equal(beans + 1, SurvivorCore.InstanceEquipmentModule.ItemContainer.Count(x => x.ReferenceId == "food_beans"));
        Assert.False(CabinShelf.ItemAvailable);

        // Loading the save streams the cabin in anew: its shelf has the saved can back, and the spawn point does not spawn again.
        SaveSceneHandler before = UnityEngine.Object.FindObjectOfType<SaveSceneHandler>();
        Do("press ui_escape", "wait 1", "click Pause/Buttons/LoadLatest", "wait 1");
        Assert.NotSame(before, UnityEngine.Object.FindObjectOfType<SaveSceneHandler>());
        Assert.True(CabinShelf.ItemAvailable);
        Assert.Equal("food_beans", CabinShelf.ItemRuntimeOverride.ReferenceId);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<SaveSceneHandler>());
        // Taken after the load, and saved so, the can is not there again at the next load. Load latest orders the saves by their
        // timestamps, whole seconds of the wall clock, which the test's time outruns: a second passes first, as a sleep takes a player.
        System.Threading.Thread.Sleep(1000);
        Do("look Cabin/Shelf", "press interaction_use", "wait 1", "look Island/Shelter/Bedroll", "press interaction_use", "wait 6",
            "press ui_escape", "wait 1", "click Pause/Buttons/LoadLatest", "wait 1");
        Assert.False(CabinShelf.ItemAvailable);
        AssertClean();
    }

    [Fact]
    public void LoadingASaveFromAnOlderVersionMovesThePlayerToTheNearestRelocationPoint()
    {
        NewGame(1);
        Do("look Island/Shelter/Bedroll", "press interaction_use", "wait 6");
        List<SaveContainer> save = Newtonsoft.Json.JsonConvert.DeserializeObject<List<SaveContainer>>(File.ReadAllText(SavePath));
        Assert.Equal(1, save.Single(x => x.Id == "SaveUpgrader").GetEntry<int>("id"));
        Vector3 slept = SurvivorCore.Instance.transform.position;
        Do("press ui_escape", "wait 1", "click Pause/Buttons/LoadLatest", "wait 1");
        Assert.Equal(slept, SurvivorCore.Instance.transform.position);

        // The older save's place is nearer the beach (12, 0, -20) than the cliff (-15, 0, 6), which is nearer the bedroll and the island's origin.
        save.Single(x => x.Id == "SaveUpgrader").SetEntry("id", 0);
        save.Single(x => x.Id == "survivorCore").SetEntry("position", new SaveableVector3(new Vector3(4f, 0f, -8f)));
        File.WriteAllText(SavePath, Newtonsoft.Json.JsonConvert.SerializeObject(save, Newtonsoft.Json.Formatting.Indented));
        Do("press ui_escape", "wait 1", "click Pause/Buttons/LoadLatest", "wait 1");
        Assert.Equal(new Vector3(12f, 0f, -20f), SurvivorCore.Instance.transform.position);
        Assert.False(SurvivorCore.Instance.Paused);
        AssertClean();
    }
}
