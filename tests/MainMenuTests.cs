/*
 * Boots the game into a temporary data folder and checks the main menu. It covers which buttons
 * work with and without saves, the first-start popup, quitting, a new game's stored choices and
 * the island load, the load page's list and delete question, Continue, the bug-report button and
 * the start-up fades. WriteSave puts hand-made save files on disk before GameStart.Boot so the
 * menu finds them. Do runs console lines through one PlayerConsole, and Dispose deletes the folder
 * with everything the game wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Doozy.Engine.UI;
using MelleLio.Engine.Saves;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using GameSceneManager = MelleLio.Engine.Scenes.SceneManager;
using UnitySceneManager = UnityEngine.SceneManagement.SceneManager;

[Collection("Engine")]
public class MainMenuTests : IDisposable
{
    /// <summary>
    /// xUnit creates one class instance per test, so each test gets its own empty folder under the
    /// system temp path.
    /// </summary>
    private readonly string dataRoot = Path.Combine(Path.GetTempPath(), "menu-tests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// The console's own output goes into a StringWriter that the tests never read.
    /// </summary>
    private readonly PlayerConsole console = new PlayerConsole(new StringWriter());

    public void Dispose()
    {
        // The delete is recursive, removing the saves and whatever else the game wrote under the
        // folder.
        Directory.Delete(dataRoot, true);
    }

    private string SaveFolder => Path.Combine(dataRoot, GameStart.ProductName, "Saves");

    // A save as the game writes one during play: its meta names the difficulty and the day reached.
    private string WriteSave(string name, string difficulty, int day, DateTime time)
    {
        Directory.CreateDirectory(SaveFolder);
        string path = Path.Combine(SaveFolder, name + ".sav");
        var meta = new SaveContainer("meta");
        meta.SetEntry("session", name);
        // The timestamp uses the yyyyMMdd_HHmmss form.
        meta.SetEntry("timestamp", time.ToString("yyyyMMdd_HHmmss"));
        meta.SetEntry("stype", difficulty);
        meta.SetEntry("sprogress", day.ToString());
        meta.SetEntry("ng_started", true);
        // The file has the same shape the game writes: a JSON list of SaveContainer.
        File.WriteAllText(path, JsonConvert.SerializeObject(new List<SaveContainer> { meta }));
        // The file's write time is set to the given time, so a save dated a day back is also older
        // on disk.
        File.SetLastWriteTime(path, time);
        return path;
    }

    private void Do(params string[] lines)
    {
        // The lines run in order, each through the console before the next.
        foreach (string line in lines)
        {
            console.Execute(line);
        }
    }

    /// <summary>
    /// Reads the Button's interactable flag, the state the tests use for "clickable".
    /// </summary>
    private static bool Interactable(string path) => PlayerConsole.Find(path).GetComponent<Button>().interactable;

    private static bool Loaded(string scene) => UnitySceneManager.GetSceneByName(scene).isLoaded;

    private static bool Shows(string line) => PlayerConsole.ScreenLines().Contains(line);

    [Fact]
    public void ContinueAndLoadAreClickableOnlyWithSavesAndTheFirstTimePopupShowsOnce()
    {
        // With no saves, only New can be clicked and the early-access popup shows.
        GameStart.Boot(dataRoot);
        Assert.True(Interactable("Canvas/MainMenu/Buttons/New"));
        Assert.False(Interactable("Canvas/MainMenu/Buttons/Continue"));
        Assert.False(Interactable("Canvas/MainMenu/Buttons/Load"));
        Assert.True(Shows("Globals/Modal/Title: Early access"));

        Do("click Globals/Modal/Buttons/Ok", "wait 1");
        Assert.False(Shows("Globals/Modal/Title: Early access"));

        // The next start, with a save on disk: the popup does not show again.
        WriteSave("a", "Hard", 3, DateTime.Now);
        // The second Boot reuses the same folder, so the popup's first-time state and the new save
        // both carry over.
        GameStart.Boot(dataRoot);
        Do("wait 1");
        Assert.True(Interactable("Canvas/MainMenu/Buttons/Continue"));
        Assert.True(Interactable("Canvas/MainMenu/Buttons/Load"));
        // Visibility is read from the modal's UIView rather than from the screen lines.
        Assert.False(FindView("Globals/Modal").IsVisible);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void QuitAsksFirstAndOkEndsTheRun()
    {
        GameStart.Boot(dataRoot);
        // Quit first opens a question in the modal.
        Do("click Globals/Modal/Buttons/Ok", "click Canvas/MainMenu/Buttons/Quit");
        Assert.True(Shows("Globals/Modal/Message: Quit to desktop?"));

        Do("click Globals/Modal/Buttons/Cancel", "wait 1");
        // Cancel closes the question without asking the host to quit.
        Assert.False(EngineHost.QuitRequested);
        Assert.False(FindView("Globals/Modal").IsVisible);

        Do("click Canvas/MainMenu/Buttons/Quit", "click Globals/Modal/Buttons/Ok");
        Assert.True(EngineHost.QuitRequested);
        // A confirmed quit both sets the host's quit request and ends the console.
        Assert.True(console.Ended);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void NewGameSavesTheChosenDifficultyAndLoadsTheIsland()
    {
        GameStart.Boot(dataRoot);
        Do("click Globals/Modal/Buttons/Ok", "click Canvas/MainMenu/Buttons/New", "wait 1");
        Assert.True(Shows("Canvas/NewGame/Difficulty/Value: Easy"));
        Assert.True(Shows("Canvas/NewGame/Tutorial/Value: ON"));

        // Difficulty goes from Easy by two Nexts and is stored as 2. The HungerThirst Next makes
        // it Harsh, stored as a 1.5 hunger-loss override. Previous turns the tutorial from ON to
        // off, stored as 0.
        Do("click Canvas/NewGame/Difficulty/Next", "click Canvas/NewGame/Difficulty/Next", "click Canvas/NewGame/Custom/HungerThirst/Next",
            "click Canvas/NewGame/Tutorial/Previous");
        Assert.True(Shows("Canvas/NewGame/Custom/HungerThirst/Value: Harsh"));
        // The press alone, before the frame in which the island loads and the game's new-game setup clears that save again.
        PlayerConsole.Find("Canvas/NewGame/Start").GetComponent<Button>().OnPointerClick(new PointerEventData());
        // The press alone writes exactly one save, before any wait lets a frame run.
        Assert.Single(Directory.GetFiles(SaveFolder, "*.sav"));
        SaveContainer core = SaveManager.Instance.ReadContainer("core");
        Assert.Equal(2, core.GetEntry<int>("core_difficulty"));
        Assert.Equal(1.5f, core.GetEntry<Dictionary<string, float>>("core_difficulty_overrides")[GameData.PropHungerLoss]);
        Assert.Equal(0, PlayerPrefs.GetInt("tutorial_enabled"));
        // The loading screen shows while the island loads, and goes once it is loaded.
        Assert.True(Shows("Globals/Loading/Text: Loading..."));
        // Time is stopped at 0 while the loading screen shows, and back at 1 once it has gone.
        Assert.Equal(0f, Time.timeScale);

        Do("wait 0.5");
        // After half a second the island is loaded and the menu scene unloaded. Another half
        // second lets the loading screen go.
        Assert.True(Loaded(GameStart.GameplayScene));
        Assert.False(Loaded(GameStart.MainMenuScene));
        Do("wait 0.5");
        Assert.False(Shows("Globals/Loading/Text: Loading..."));
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void LoadPageListsSavesAsksBeforeDeletingWhileTheQuestionCoversThePageAndLoadsTheSecond()
    {
        string older = WriteSave("older", "Easy", 2, DateTime.Now.AddDays(-1));
        string newer = WriteSave("newer", "Hard", 5, DateTime.Now);
        GameStart.Boot(dataRoot);
        Do("click Globals/Modal/Buttons/Ok", "click Canvas/MainMenu/Buttons/Load", "wait 1");
        // The list's clones after the first get a "#2" style suffix, and only their Name lines are
        // taken.
        List<string> names = PlayerConsole.ScreenLines().Where(l => l.StartsWith("Canvas/LoadGame/List/Save(Clone)") && l.Contains("/Name: ")).ToList();
        // The newest save is listed first, so the Hard Day 5 entry comes before the older Easy Day
        // 2 one.
        Assert.Equal(new[] { "Canvas/LoadGame/List/Save(Clone)/Name: Hard - Day 5", "Canvas/LoadGame/List/Save(Clone)#2/Name: Easy - Day 2" }, names);
        // Delete is disabled until a save is selected.
        Assert.False(Interactable("Canvas/LoadGame/Delete"));

        // The question covers the page: Load under it takes no click.
        Do("click Canvas/LoadGame/List/Save(Clone)", "click Canvas/LoadGame/Delete", "click Canvas/LoadGame/Load", "wait 0.5");
        Assert.False(Loaded(GameStart.GameplayScene));
        Do("click Globals/Modal/Buttons/Cancel", "wait 1");
        // Cancelling the question keeps the selected file.
        Assert.True(File.Exists(newer));

        Do("click Canvas/LoadGame/List/Save(Clone)#2", "click Canvas/LoadGame/Load", "wait 0.5");
        // The loaded meta's path entry tells which file was read, here the older save's.
        Assert.Equal(older, SaveManager.Instance.ReadContainer("meta").GetEntry<string>("path"));
        Assert.True(Loaded(GameStart.GameplayScene));
        Assert.False(Loaded(GameStart.MainMenuScene));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void DeletingTheLastSaveLeavesNothingToDeleteAndDisablesContinue()
    {
        string save = WriteSave("only", "Easy", 1, DateTime.Now);
        GameStart.Boot(dataRoot);
        Do("click Globals/Modal/Buttons/Ok", "click Canvas/MainMenu/Buttons/Load", "wait 1",
            "click Canvas/LoadGame/List/Save(Clone)", "click Canvas/LoadGame/Delete", "click Globals/Modal/Buttons/Ok", "wait 1");
        // Confirming with Ok deletes the file from disk.
        Assert.False(File.Exists(save));

        // Delete again with nothing left to select: the page checks it and nothing happens.
        Do("click Canvas/LoadGame/Delete", "wait 1");
        Assert.False(FindView("Globals/Modal").IsVisible);
        Do("click Canvas/LoadGame/Back", "wait 1");
        // Back on the menu with no saves left, Continue and Load are disabled again.
        Assert.False(Interactable("Canvas/MainMenu/Buttons/Continue"));
        Assert.False(Interactable("Canvas/MainMenu/Buttons/Load"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void ContinueLoadsTheLatestSave()
    {
        WriteSave("older", "Easy", 2, DateTime.Now.AddDays(-1));
        string newer = WriteSave("newer", "Hard", 5, DateTime.Now);
        GameStart.Boot(dataRoot);
        Do("click Globals/Modal/Buttons/Ok");
        // The press alone, before the frame in which the island loads: the loading screen shows, and goes once it is loaded.
        PlayerConsole.Find("Canvas/MainMenu/Buttons/Continue").GetComponent<Button>().OnPointerClick(new PointerEventData());
        Assert.True(Shows("Globals/Loading/Text: Loading..."));
        Assert.False(Loaded(GameStart.GameplayScene));
        Do("wait 0.5");
        // Continue read the save with the latest date, the "newer" file.
        Assert.Equal(newer, SaveManager.Instance.ReadContainer("meta").GetEntry<string>("path"));
        Assert.True(Loaded(GameStart.GameplayScene));
        Assert.False(Loaded(GameStart.MainMenuScene));
        Do("wait 0.5");
        Assert.False(Shows("Globals/Loading/Text: Loading..."));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void ContinueDoesNothingWhenTheSaveIsGone()
    {
        string save = WriteSave("gone", "Easy", 1, DateTime.Now);
        GameStart.Boot(dataRoot);
        // The file is removed after Boot, so the menu still offers Continue but finds nothing to
        // load, and the menu scene stays.
        File.Delete(save);
        Do("click Globals/Modal/Buttons/Ok", "click Canvas/MainMenu/Buttons/Continue", "wait 0.5");
        Assert.True(Loaded(GameStart.MainMenuScene));
        Assert.False(Loaded(GameStart.GameplayScene));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void ReportBugOpensTheSteamOverlay()
    {
        GameStart.Boot(dataRoot);
        // Standard output is captured to read what the report button prints, and restored in
        // finally even if the click throws.
        TextWriter stdout = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            Do("click Globals/Modal/Buttons/Ok", "click Canvas/MainMenu/Buttons/ReportBug");
        }
        finally
        {
            Console.SetOut(stdout);
        }
        // The printed line is matched together with its line ending.
        Assert.Contains("Steam overlay: https://steamcommunity.com/app/STEAM_APP_ID/discussions/1/" + Environment.NewLine, log.ToString());
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void FadesHideOnTheirOwnAndTheBackgroundShowsTheBlur()
    {
        GameStart.Boot(dataRoot);
        Assert.False(FadeCanvas.Instance.IsVisible);
        // With its GraphicRaycaster disabled, the fade canvas takes no pointer events and does not
        // stand in front of the menu's buttons.
        Assert.False(FadeCanvas.Instance.GetComponent<GraphicRaycaster>().enabled);
        Assert.True(Shows("Globals/Splash/Text: Best played with headphones"));
        // The splash line is gone after five seconds.
        Do("wait 5");
        Assert.False(Shows("Globals/Splash/Text: Best played with headphones"));

        Texture blur = UnityEngine.Object.FindObjectOfType<SuperBlur.SuperBlur>().RtBlurred;
        Assert.NotNull(blur);
        // The background shows the blur component's render texture itself, the same object and not
        // a copy.
        Assert.Same(blur, PlayerConsole.Find("Canvas/Background").GetComponent<RawImage>().texture);
        Assert.True(PlayerConsole.Find("Canvas").GetComponent<Canvas>().enabled);
        Assert.False(FindView("Globals/Loading").IsVisible);
        // After the fades the audio listener is at full volume.
        Assert.Equal(1f, AudioListener.volume);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// The lookup reads the Doozy UIView's IsVisible, and the tests use it for the modal and
    /// loading views.
    /// </summary>
    private static UIView FindView(string path) => PlayerConsole.Find(path, false).GetComponent<UIView>();
}
