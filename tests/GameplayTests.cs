/*
 * Drives the gameplay scene through the player console, starting from the main menu the base class
 * has already booted. Each test runs a new game through the private NewGame overload and waits in
 * game time with "wait". It then checks live singletons, on-screen lines, save files read back as
 * JSON, and the scene's UIView visibility through Up. Several tests quit to the menu or load a
 * save mid-test, so a SurvivorCore reference taken earlier can go stale; they compare it by
 * identity to tell whether a load happened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Doozy.Engine.UI;
using MelleLio.Engine;
using MelleLio.Engine.Environment;
using MelleLio.Engine.Saves;
using MelleLio.Game.Difficulty;
using MelleLio.Game.Survivor;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;
using UnitySceneManager = UnityEngine.SceneManagement.SceneManager;

// The gameplay scene's jobs, driven as the player would from the main menu: a new game, saves and loads, the pause menu, the screens.
[Collection("Engine")]
public class GameplayTests : GameTest
{
    /// <summary>
    /// "gameplay" becomes the prefix of the temporary data folder the base boots on, so each test
    /// starts with no saves and no settings.
    /// </summary>
    public GameplayTests() : base("gameplay")
    {
    }

    // The menu's new game: difficulty chosen with the arrows (0 easy, 1 hard), tutorial on or off, then the intro cutscene runs out.
    private void NewGame(int difficulty, bool tutorial)
    {
        // The Ok click dismisses the first-start notice, which otherwise stops New from opening
        // the new-game page (see HandsTests.TheFirstStartsNoticeCoversTheMenuUntilItIsClosed).
        Do("click Globals/Modal/Buttons/Ok", "click Canvas/MainMenu/Buttons/New");
        // Each Next click moves the difficulty one step from easy: zero clicks keeps easy, one
        // click gives hard, which the first test confirms as difficulty_hard.
        for (int i = 0; i < difficulty; i++)
        {
            Do("click Canvas/NewGame/Difficulty/Next");
        }
        if (!tutorial)
        {
            // The tutorial starts switched on (the easy test with tutorial true finds
            // QuestTutorial active), so Previous is clicked only to turn it off.
            Do("click Canvas/NewGame/Tutorial/Previous");
        }
        // Only one second is waited here, so callers arrive while the intro still keeps the
        // survivor paused and the menus off. Tests that need play to have begun add their own
        // waits.
        Do("click Canvas/NewGame/Start", "wait 1");
    }

    /// <summary>
    /// Every save test counts the *.sav files in this folder under the test's own data root.
    /// </summary>
    private string SaveFolder => Path.Combine(dataRoot, GameStart.ProductName, "Saves");

    // Whether the gameplay scene's view at that path is shown.
    private static bool Up(string path)
    {
        // The first segment names a root object of the gameplay scene, and the rest is passed to
        // Transform.Find: "Character/Inventory" finds Inventory under root Character, and "Pause"
        // checks the root itself. Single throws if no root, or more than one, has that name.
        string[] names = path.Split('/', 2);
        Transform root = UnitySceneManager.GetSceneByName(GameStart.GameplayScene).GetRootGameObjects().Single(x => x.name == names[0]).transform;
        return (names.Length == 1 ? root : root.Find(names[1])).GetComponent<UIView>().IsVisible;
    }

    /// <summary>
    /// Sorted IDs with duplicates kept, so comparisons ignore backpack order but still count copies
    /// (three food_beans on easy).
    /// </summary>
    private static List<string> Items() => SurvivorCore.InstanceEquipmentModule.ItemContainer.Select(x => x.ReferenceId).OrderBy(x => x).ToList();

    // Sleeping six hours on the shelter's bedroll: the game saves when the survivor wakes.
    private void SleepAtTheShelter()
    {
        Do("look Island/Shelter/Bedroll");
        Assert.Contains("HUD/Interaction/Main/Label: Bedroll", Screen);
        Do("press interaction_use", "wait 6");
    }

    private static Dictionary<string, SaveContainer> ReadSave(string path)
    {
        // A save file is a JSON list of SaveContainer, keyed here by Id. ToDictionary throws if
        // two containers share an Id.
        return JsonConvert.DeserializeObject<List<SaveContainer>>(File.ReadAllText(path)).ToDictionary(x => x.Id);
    }

    // Nothing thrown, and nothing the game caught and logged as an exception either.
    [Fact]
    public void NewGameOnHardPlacesThePlayerGivesTheKitSetsTheClockThenTheWeatherAfterTheCutscene()
    {
        NewGame(1, false);

        SurvivorCore player = SurvivorCore.Instance;
        // While the intro holds, the survivor stands at the new game's spawn point, paused, with
        // the pause menu disabled.
        Assert.Equal(new Vector3(-15f, 0f, 6f), player.transform.position);
        Assert.True(player.Paused);
        Assert.True(Control.Instance.PauseMenuOff);
        Assert.Equal("difficulty_hard", DifficultySystem.Instance.CurrentProfile.NameLocaleId);
        var items = SurvivorCore.InstanceEquipmentModule.ItemContainer.Select(x => x.ReferenceId).OrderBy(x => x).ToList();
        Assert.Equal(new[] { "food_beans", "jacket_wool", "map_island" }, items);
        Assert.Equal("jacket_wool", SurvivorCore.InstanceEquipmentModule.GetItemInEquipmentSlot("slot_torso").ReferenceId);
        Assert.Equal(8, EnvironmentCore.Instance.CurrentHour);
        Assert.Equal(40, EnvironmentCore.Instance.CurrentDay);
        // Weather is not set until the cutscene ends, and no save exists yet.
        Assert.Null(EnvironmentModuleWeather.Instance.CurrentWeatherCondition);
        Assert.True(FadeCanvas.Instance.IsVisible);
        Assert.Empty(Directory.GetFiles(SaveFolder, "*.sav"));

        // Two more seconds end the intro: snow is set in both the game's weather module and the
        // sky, and input is handed back.
        Do("wait 2");
        Assert.Same(GameData.WeatherSnow, EnvironmentModuleWeather.Instance.CurrentWeatherCondition);
        Assert.Equal("weather_snow", EnviroSky.instance.CurrentWeather.Name);
        Assert.False(player.Paused);
        Assert.False(Control.Instance.PauseMenuOff);
        Assert.False(Control.Instance.CharacterMenuOff);

        Do("wait 10");
        var quests = QuestManager.Instance.RuntimeQuests;
        Assert.True(quests.Single(x => x.Data == GameData.QuestShelter).IsActive);
        Assert.False(quests.Single(x => x.Data == GameData.QuestTutorial).IsActive);
        Assert.Contains("HUD/HeadsUp/Subtext: A place to sleep", PlayerConsole.ScreenLines());
        // The clock must read 521 to 523 minutes past midnight (8×60+30+11 to 8×60+30+13), that is
        // 08:41 to 08:43.
        Assert.InRange(EnvironmentCore.Instance.CurrentHour * 60 + EnvironmentCore.Instance.CurrentMinute, 8 * 60 + 30 + 11, 8 * 60 + 30 + 13);
        AssertClean();
    }

    [Fact]
    public void NewGameOnEasyWithTheTutorialGivesTheLargerKitClearWeatherAndTheTutorialQuest()
    {
        NewGame(0, true);
        Do("wait 12");

        // The easy kit with the tutorial holds eight items, with beans and matches counted per
        // copy, and the knife is already equipped.
        Assert.Equal(new[] { "food_beans", "food_beans", "food_beans", "jacket_wool", "knife_hunting", "map_island", "matches", "matches" }, Items());
        Assert.Equal("knife_hunting", SurvivorCore.InstanceEquipmentModule.GetItemInEquipmentSlot("slot_tool_1").ReferenceId);
        Assert.Same(GameData.WeatherClear, EnvironmentModuleWeather.Instance.CurrentWeatherCondition);
        Assert.True(new[] { GameData.QuestTutorial, GameData.QuestShelter }.All(q => QuestManager.Instance.RuntimeQuests.Single(x => x.Data == q).IsActive));
        AssertClean();
    }

    [Fact]
    public void MinutesOfPlayRunTheClockWeatherAndStatsWithoutErrors()
    {
        NewGame(1, false);
        // From hour 8, 302 seconds of waiting brings the clock to hour 13. Every one of the five
        // gameplay hours counts as hours outside, because the survivor never goes in.
        Do("wait 302");

        Assert.Equal(13, EnvironmentCore.Instance.CurrentHour);
        Assert.Equal(5, EnvironmentCore.Instance.GameplayHours);
        Assert.NotNull(EnvironmentModuleWeather.Instance.CurrentWeatherCondition);
        Assert.True(SurvivorCore.InstanceHealthModule.StatGetValue("hunger") < 0.8f);
        Assert.Equal(5, SessionManager.Instance.StatsGetValue(GameData.StatHoursOutside));
        AssertClean();
    }

    [Fact]
    public void SleepingSavesTheGameWhichTheLoadListShowsAndLoadingBringsItsStateBack()
    {
        NewGame(0, false);
        Do("wait 12");
        SleepAtTheShelter();
        // Position and rotation are taken right after waking, before the quit and load, so they
        // can be compared with where the loaded survivor stands.
        Transform slept = SurvivorCore.Instance.transform;
        (Vector3 place, Quaternion facing) = (slept.position, slept.rotation);

        // Assert.Single both checks that sleeping wrote exactly one save and returns its path.
        string path = Assert.Single(Directory.GetFiles(SaveFolder, "*.sav"));
        Dictionary<string, SaveContainer> save = ReadSave(path);
        Assert.Equal("Easy", save["meta"].GetEntry<string>("stype"));
        Assert.Equal("1", save["meta"].GetEntry<string>("sprogress"));
        Assert.True(save["meta"].GetEntry<bool>("ng_started"));
        Assert.True(save["survivorQuests"].GetEntry<bool>("q_shelter_co"));
        Assert.True(save["sessionTracking"].GetEntry<int>(GameData.StatHoursSlept) >= 5);
        // The saved hour is 14.
        Assert.Equal(14, save["environmentCore"].GetEntry<int>("hour"));
        List<string> items = Items();

        // Escape opens the pause menu, and the modal's Ok confirms the quit.
        Do("press ui_escape", "wait 1", "click Pause/Buttons/QuitToMenu", "click Globals/Modal/Buttons/Ok", "wait 1");
        Assert.False(UnitySceneManager.GetSceneByName(GameStart.GameplayScene).isLoaded);
        Do("click Canvas/MainMenu/Buttons/Load", "wait 1");
        // The load list names the entry from the save's difficulty and day: "Easy - Day 1".
        Assert.Contains("Canvas/LoadGame/List/Save(Clone)/Name: Easy - Day 1", Screen);
        Do("click Canvas/LoadGame/List/Save(Clone)", "click Canvas/LoadGame/Load", "wait 0.5");

        Assert.Equal(items, Items());
        Assert.Equal("jacket_wool", SurvivorCore.InstanceEquipmentModule.GetItemInEquipmentSlot("slot_torso").ReferenceId);
        // After the load and its half-second wait, the clock is expected to be exactly one minute
        // past the saved gameplay_minutes.
        Assert.Equal(save["environmentCore"].GetEntry<int>("gameplay_minutes") + 1, EnvironmentCore.Instance.GameplayMinutes);
        Assert.Equal(save["environmentCore"].GetEntry<int>("day"), EnvironmentCore.Instance.CurrentDay);
        Assert.Equal(save["sessionTracking"].GetEntry<int>(GameData.StatHoursSlept), SessionManager.Instance.StatsGetValue(GameData.StatHoursSlept));
        Assert.Equal(save["survivorHealth"].GetEntry<float>("hunger"), SurvivorCore.InstanceHealthModule.StatGetValue("hunger"), 2);
        Assert.True(QuestManager.Instance.RuntimeQuests.Single(x => x.Data == GameData.QuestShelter).IsComplete);
        Assert.Equal(save["environmentWeather"].GetEntry<string>("current_condition"), EnvironmentModuleWeather.Instance.CurrentWeatherCondition.WeatherConditionName);
        // A load is not a new game: the player stands where it slept, not at a spawn point; no cutscene holds the menus, the save stays.
        Assert.Equal(place, SurvivorCore.Instance.transform.position);
        // Rotations are compared within 0.1 degrees rather than for exact equality.
        Assert.True(Quaternion.Angle(facing, SurvivorCore.Instance.transform.rotation) < 0.1f);
        Assert.False(Control.Instance.PauseMenuOff);
        Assert.True(File.Exists(path));
        AssertClean();
    }

    [Fact]
    public void ThePauseMenuShowsTheDayAndStatsLoadsTheLatestSaveAndQuitsToTheMainMenu()
    {
        NewGame(1, false);
        // The two-second wait lets the intro end first, because while it runs the pause menu is
        // off.
        Do("wait 2", "press ui_escape", "wait 1");
        Assert.True(Up("Pause"));
        Assert.True(SurvivorCore.Instance.Paused);
        Assert.Contains("Pause/Days: Day 1 | Hard", Screen);
        Assert.Contains("Pause/Stats: Distance walked: 0.00 km | Afflictions cured: 0 | Animals killed: 0 | Items crafted: 0", Screen);

        // No save yet (the new game's own is removed once set up): load latest is off, and clicking it anyway does nothing.
        Assert.Contains("Pause/Buttons/LoadLatest [button, disabled]", Screen);
        SurvivorCore player = SurvivorCore.Instance;
        Do("click Pause/Buttons/LoadLatest", "wait 1");
        // The same SurvivorCore instance shows that the disabled button loaded nothing.
        Assert.Same(player, SurvivorCore.Instance);
        Do("click Pause/Buttons/Resume", "wait 1");
        Assert.False(Up("Pause"));
        Assert.False(SurvivorCore.Instance.Paused);

        Do("wait 10");
        SleepAtTheShelter();
        // The matches are added after the sleep's save. The hard kit has none, so any matches
        // after the load would mean the load kept them.
        SurvivorCore.InstanceEquipmentModule.CreateAndAddItem(GameData.Matches);
        Do("press ui_escape", "wait 1");
        Assert.Contains("Pause/Buttons/LoadLatest [button]", Screen);
        Do("click Pause/Buttons/LoadLatest", "wait 1");
        // A new SurvivorCore instance shows the scene was reloaded from the save.
        Assert.NotSame(player, SurvivorCore.Instance);
        Assert.DoesNotContain("matches", Items());
        Assert.False(Up("Pause"));

        Do("press ui_escape", "wait 1", "click Pause/Buttons/QuitToMenu");
        Assert.Contains("Globals/Modal/Title: Quit to main menu", Screen);
        Do("click Globals/Modal/Buttons/Ok", "wait 1");
        Assert.False(UnitySceneManager.GetSceneByName(GameStart.GameplayScene).isLoaded);
        // Back on the main menu, Continue is enabled because the save from sleeping exists.
        Assert.Contains("Canvas/MainMenu/Buttons/Continue [button]", Screen);
        AssertClean();
    }

    [Fact]
    public void InputOpensTheCharacterScreenOnItsTabsPausingThePlayerAndEscapeClosesItOrPauses()
    {
        NewGame(1, false);
        // This first press comes while the intro still keeps the menus off, so the character
        // screen stays closed; a second later the same press opens it.
        Do("press ui_inventory", "wait 1");
        Assert.False(Up("Character"));

        Do("wait 1", "press ui_inventory", "wait 1");
        Assert.True(Up("Character"));
        Assert.True(Up("Character/Inventory"));
        Assert.True(SurvivorCore.Instance.Paused);
        // The active tab's own button is shown disabled.
        Assert.Contains("Character/Tabs/Inventory [button, disabled]", Screen);

        // Tab order runs Inventory, Map, Journal: next goes from Inventory to Map, the journal key
        // jumps straight to Journal, and prev goes back to Map.
        Do("press ui_tab_next", "wait 1");
        Assert.True(Up("Character/Map"));
        Assert.False(Up("Character/Inventory"));
        Do("press ui_journal", "wait 1");
        Assert.True(Up("Character/Journal"));
        Do("press ui_tab_prev", "wait 1");
        Assert.True(Up("Character/Map"));

        // ui_menu closes the whole character screen and unpauses the survivor.
        Do("press ui_menu", "wait 1");
        Assert.False(Up("Character"));
        Assert.False(SurvivorCore.Instance.Paused);

        Do("press ui_map", "wait 1");
        Assert.True(Up("Character/Map"));
        // With the character screen open, escape only closes it. The pause menu opens on the
        // second press.
        Do("press ui_escape", "wait 1");
        Assert.False(Up("Character"));
        Assert.False(Up("Pause"));
        Do("press ui_escape", "wait 1");
        Assert.True(Up("Pause"));
        AssertClean();
    }
}
