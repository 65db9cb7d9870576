/*
 * Boots the game on a fresh data folder, drives the menus, settings pages, pause menu and island
 * through PlayerConsole command lines, and checks the settings managers, the files written into
 * the folder, the screen's lines and the live game objects. xUnit builds a new instance for each
 * test, so each test gets its own folder and console, and Dispose deletes the folder afterwards.
 * Console output is captured for the test's whole run, so messages printed during a boot can be
 * asserted on. Several tests boot a second time on the same folder to check what was saved. Each
 * test ends by requiring that the engine recorded no exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Doozy.Engine.UI;
using MelleLio.Engine.Localization;
using MelleLio.Engine.Settings;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Audio;
using Rewired;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

// Settings, controls, language and tutorials, driven from the main menu's settings pages and the island as the player would.
[Collection("Engine")]
public class SettingsTests : IDisposable
{
    /// <summary>
    /// The GUID's "N" format gives 32 hex digits with no hyphens, so the folder name is unique for
    /// each test instance and no saved file carries over between tests.
    /// </summary>
    private readonly string dataRoot = Path.Combine(Path.GetTempPath(), "settings-tests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// The console's own writer is never read; tests observe the game through ScreenLines, Find and
    /// the game's singletons instead.
    /// </summary>
    private readonly PlayerConsole console = new PlayerConsole(new StringWriter());
    /// <summary>
    /// Receives everything written to Console.Out from the constructor on; the unknown-setting test
    /// searches it for the settings manager's report.
    /// </summary>
    private readonly StringWriter log = new StringWriter();
    /// <summary>
    /// Kept before the redirect so Dispose can hand Console.Out back to the test runner.
    /// </summary>
    private readonly TextWriter stdout = Console.Out;

    public SettingsTests()
    {
        // Set before any Boot, so messages printed while the game reads its files on start already
        // land in log.
        Console.SetOut(log);
    }

    public void Dispose()
    {
        // Output is restored first, so it is back in place even if deleting the folder fails.
        Console.SetOut(stdout);
        Directory.Delete(dataRoot, true);
    }

    /// <summary>
    /// The game's documents folder under the temporary root; settings_game.json and
    /// bindings_0_0_keyboard.json are read from here.
    /// </summary>
    private string Folder => Path.Combine(dataRoot, "Documents", GameStart.ProductName);

    /// <summary>
    /// Only for a first start on a folder: the Ok click closes the first-start notice. Later boots
    /// call GameStart.Boot directly, because that notice is not shown again.
    /// </summary>
    private void Boot()
    {
        GameStart.Boot(dataRoot);
        Do("click Globals/Modal/Buttons/Ok");
    }

    /// <summary>
    /// Runs each line in order through the same console; lines such as "wait 1" advance game time
    /// between the other steps.
    /// </summary>
    private void Do(params string[] lines)
    {
        foreach (string line in lines)
        {
            console.Execute(line);
        }
    }

    /// <summary>
    /// True only when a screen line matches the whole string exactly, label text and state tags
    /// included.
    /// </summary>
    private static bool Shows(string line) => PlayerConsole.ScreenLines().Contains(line);

    /// <summary>
    /// Reads the value a settings manager currently holds for one setting id, for example 1 for
    /// imperial units and 0 for metric.
    /// </summary>
    private static float Current(string managerId, string settingId) => SettingsManagerMaster.GetManager(managerId).CurrentSettings[settingId];

    /// <summary>
    /// The first click is the settings page's Back button, so this expects the settings page to be
    /// open. Tutorial Previous switches tutorials off for the new game.
    /// </summary>
    private void NewGame(bool tutorial = true)
    {
        Do("click Canvas/Settings/Tabs/Back", "click Canvas/MainMenu/Buttons/New");
        if (!tutorial)
        {
            Do("click Canvas/NewGame/Tutorial/Previous");
        }
        Do("click Canvas/NewGame/Start", "wait 1");
    }

    [Fact]
    public void AppliedSettingsReachTheGameAreWrittenAndReadBackOnTheNextStart()
    {
        Boot();
        // One step of More takes sensitivity to 1.1, and two steps of Quality Previous take the
        // preset from High to Low.
        Do("click Canvas/MainMenu/Buttons/Settings", "click Canvas/Settings/Game/Sensitivity/More", "click Canvas/Settings/Game/InvertY/Next",
            "click Canvas/Settings/Game/Subtitles/Previous", "click Canvas/Settings/Game/Crouch/Next", "click Canvas/Settings/Game/ControlHints/Toggle",
            "click Canvas/Settings/Game/LogLoot/Toggle", "click Canvas/Settings/Game/Buttons/Apply",
            "click Canvas/Settings/Tabs/Graphics", "click Canvas/Settings/Graphics/Fov/More", "click Canvas/Settings/Graphics/Quality/Previous",
            "click Canvas/Settings/Graphics/Quality/Previous", "click Canvas/Settings/Graphics/Buttons/Apply");
        // The manager holds the value as soon as Apply is clicked, and the game settings file
        // already has invert Y written as 1.0.
        Assert.Equal(1.1f, Current("game", "controls_sensitivity"));
        Assert.Contains("\"controls_invert_y\": 1.0", File.ReadAllText(Path.Combine(Folder, "settings_game.json")));

        NewGame();
        SurvivorCore core = SurvivorCore.Instance;
        Assert.Equal(1.1f, core.CameraSensitivity);
        Assert.True(core.InvertCameraY);
        Assert.False(core.InvertCameraX);
        Assert.True(core.CrouchIsToggle);
        Assert.False(SurvivorAudio.Instance.SubtitleAllowed);
        Assert.False(SurvivorCore.InstanceEquipmentModule.logLoot);
        Assert.Equal(70, core.CameraInstance.GetComponent<FOVController>().BaseWorldFov);
        // With the control hints switch off, no HUD line starts with the ControlHints path.
        Assert.DoesNotContain(PlayerConsole.ScreenLines(), l => l.StartsWith("HUD/ControlHints"));

        // The next start on this folder: PlayerPrefs know this machine's graphics device, so the graphics are not detected anew, and the
        // first-start notice was seen.
        GameStart.Boot(dataRoot);
        // Read back from the file on the second boot; there is no Ok click because the notice
        // check below expects it to stay hidden.
        Assert.Equal(1.1f, Current("game", "controls_sensitivity"));
        Assert.False(Shows("Globals/Modal/Title: Early access"));
        Do("click Canvas/MainMenu/Buttons/Settings");
        // The page shows sensitivity as a whole number times 100, so 1.1 reads as 110.
        Assert.True(Shows("Canvas/Settings/Game/Sensitivity/Value: 110"));
        Assert.True(Shows("Canvas/Settings/Game/ControlHints/Toggle [toggle off]"));
        Do("click Canvas/Settings/Tabs/Graphics");
        Assert.True(Shows("Canvas/Settings/Graphics/Fov/Value: 70"));
        Assert.True(Shows("Canvas/Settings/Graphics/Quality/Value: Low"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void CancelRestoresTheSavedValuesAndDefaultsResetsThem()
    {
        Boot();
        // Units Next switches to Imperial, which the manager stores as 1.
        Do("click Canvas/MainMenu/Buttons/Settings", "click Canvas/Settings/Game/Units/Next", "click Canvas/Settings/Game/Buttons/Apply");
        Assert.True(UnitsUtils.Instance.Imperial);

        // Two changes that are left unapplied, so Cancel has something to discard.
        Do("click Canvas/Settings/Game/InvertX/Next", "click Canvas/Settings/Game/Units/Previous");
        Assert.True(Shows("Canvas/Settings/Game/Units/Value: Metric"));
        Do("click Canvas/Settings/Game/Buttons/Cancel");
        Assert.True(Shows("Canvas/Settings/Game/Units/Value: Imperial"));
        Assert.True(Shows("Canvas/Settings/Game/InvertX/Value: Off"));
        // After Cancel nothing is pending, so Apply is not interactable.
        Assert.False(PlayerConsole.Find("Canvas/Settings/Game/Buttons/Apply").GetComponent<UnityEngine.UI.Button>().interactable);
        Assert.Equal(1f, Current("game", "game_units"));

        // Defaults takes effect at once, reaching UnitsUtils and the manager with no Apply click.
        Do("click Canvas/Settings/Game/Buttons/Defaults");
        Assert.True(Shows("Canvas/Settings/Game/Units/Value: Metric"));
        Assert.False(UnitsUtils.Instance.Imperial);
        Assert.Equal(0f, Current("game", "game_units"));
        Assert.Empty(EngineHost.Exceptions);
    }

    // A settings file from an older version names a setting the game no longer has: the manager reports it, skips it and keeps the rest.
    [Fact]
    public void AnUnknownSettingInTheFileIsReportedAndSkipped()
    {
        // The file is written before Boot so the game reads it on start: it holds one key the game
        // lacks and one valid key.
        Directory.CreateDirectory(Folder);
        File.WriteAllText(Path.Combine(Folder, "settings_game.json"), "{ \"game_motion_blur\": 1.0, \"controls_invert_x\": 1.0 }");
        Boot();
        Assert.Contains("trying to change profile of setting that does not exist: game_motion_blur", log.ToString());
        Assert.Equal(1f, Current("game", "controls_invert_x"));
        // Once the file is rewritten, only the known settings remain.
        Assert.DoesNotContain("game_motion_blur", File.ReadAllText(Path.Combine(Folder, "settings_game.json")));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void SwitchingLanguageRelabelsTheScreensAndVoiceLanguageReachesTheSurvivor()
    {
        Boot();
        Do("click Canvas/MainMenu/Buttons/Settings");
        Assert.True(Shows("Canvas/Settings/Game/Description: Press Escape to go <b><color=#A6A6A6>back</b></color>"));
        // One Next on each selector moves the interface language to German and the voice language
        // to the one reported as "de".
        Do("click Canvas/Settings/Game/Language/Next", "click Canvas/Settings/Game/VoiceLanguage/Next", "click Canvas/Settings/Game/Buttons/Apply");
        Assert.Equal(BootData.German, LocalizationManager.Instance.CurrentLocaleId);
        // Labels already on screen are relabeled right after Apply, with no restart.
        Assert.True(Shows("Canvas/Settings/Tabs/Back/Label: Zurück"));
        Assert.True(Shows("Canvas/Settings/Game/Description: Drücke Escape, um <b><color=#A6A6A6>zurück</b></color> zu gehen"));
        Assert.True(Shows("Canvas/Settings/Game/Language/Name: Sprache"));
        Do("click Canvas/Settings/Tabs/Back");
        Assert.True(Shows("Canvas/MainMenu/Buttons/New/Label: Neues Spiel"));

        Do("click Canvas/MainMenu/Buttons/New", "click Canvas/NewGame/Start", "wait 1");
        Assert.Equal("de", SurvivorAudio.Instance.AudioLang);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void AReboundKeyDrivesItsActionIsSavedAndNamedInTexts()
    {
        Boot();
        // The first binding row is "Move forward", the movement_y axis. The short wait gives the
        // rebind overlay time to start listening.
        Do("click Canvas/MainMenu/Buttons/Settings", "click Canvas/Settings/Tabs/Controls", "click Canvas/Settings/Controls/List/Binding(Clone)/Key", "wait 0.2");
        Assert.True(Shows("Control/Overlay/Rebind/Label: Press a key for \"Move forward\" - Escape cancels"));
        StandInDevice.PressKey(KeyCode.UpArrow);
        Do("wait 0.1");
        Assert.True(Shows("Canvas/Settings/Controls/List/Binding(Clone)/Key/Label: Up Arrow"));
        Assert.False(Shows("Control/Overlay/Rebind/Label: Press a key for \"Move forward\" - Escape cancels"));
        Do("click Canvas/Settings/Controls/Buttons/Apply");
        Assert.Contains("\"key\":\"UpArrow\"", File.ReadAllText(Path.Combine(Folder, "bindings_0_0_keyboard.json")));

        // A fresh boot reads the rebind back from bindings_0_0_keyboard.json.
        GameStart.Boot(dataRoot);
        Assert.Equal("Up Arrow", Control.GetControlName("movement_y"));
        StandInDevice.PressKey(KeyCode.UpArrow);
        // One frame's step lets the input system read the held key before the axis is asked for.
        EngineHost.Step(PlayerConsole.FrameTime);
        Assert.Equal(1f, Control.ListenAxis("movement_y"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void EscapeStopsListeningCancelDropsAnUnappliedRebindAndDefaultsRestoresTheKeys()
    {
        Boot();
        // Escape during listening closes the overlay and keeps the old key W.
        Do("click Canvas/MainMenu/Buttons/Settings", "click Canvas/Settings/Tabs/Controls", "click Canvas/Settings/Controls/List/Binding(Clone)/Key", "wait 0.2",
            "press Escape", "wait 0.1");
        Assert.True(Shows("Canvas/Settings/Controls/List/Binding(Clone)/Key/Label: W"));
        Assert.False(Control.Instance.rebindOverlay.activeSelf);

        // G is captured but never applied, so Cancel leaves movement_y on W.
        Do("click Canvas/Settings/Controls/List/Binding(Clone)/Key", "wait 0.2", "press G", "wait 0.1", "click Canvas/Settings/Controls/Buttons/Cancel");
        Assert.Equal("W", Control.GetControlName("movement_y"));

        Do("click Canvas/Settings/Controls/List/Binding(Clone)/Key", "wait 0.2", "press G", "wait 0.1", "click Canvas/Settings/Controls/Buttons/Apply");
        Assert.Equal("G", Control.GetControlName("movement_y"));
        // Defaults restores W and also rewrites the bindings file, with no Apply click.
        Do("click Canvas/Settings/Controls/Buttons/Defaults");
        Assert.Equal("W", Control.GetControlName("movement_y"));
        Assert.Contains("\"key\":\"W\"", File.ReadAllText(Path.Combine(Folder, "bindings_0_0_keyboard.json")));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void AQualityPresetSetsItsOptionsAndChangingOneMakesItCustom()
    {
        Boot();
        Do("click Canvas/MainMenu/Buttons/Settings", "click Canvas/Settings/Tabs/Graphics");
        // A first start on this folder begins at the High preset.
        Assert.True(Shows("Canvas/Settings/Graphics/Quality/Value: High"));
        Do("click Canvas/Settings/Graphics/Quality/Previous", "click Canvas/Settings/Graphics/Quality/Previous", "click Canvas/Settings/Graphics/Buttons/Apply");
        Assert.True(Shows("Canvas/Settings/Graphics/Textures/Value: Low"));
        Assert.True(Shows("Canvas/Settings/Graphics/AntiAliasing/Value: FXAA"));
        // Low lowers texture resolution by two steps, reduces LOD detail and sets a tessellation
        // factor of 4.
        Assert.Equal(2, QualitySettings.masterTextureLimit);
        Assert.Equal(0.5f, QualitySettings.lodBias);
        Assert.Equal(2, QualitySettings.maximumLODLevel);
        Assert.Equal(4f, Shader.GetGlobalFloat("_TessellationFactor"));

        // Changing any one option away from the preset's value turns the preset selector to
        // Custom.
        Do("click Canvas/Settings/Graphics/Textures/Next");
        Assert.True(Shows("Canvas/Settings/Graphics/Quality/Value: Custom"));
        Do("click Canvas/Settings/Graphics/Buttons/Apply");
        // Custom is stored as 3 in the graphics manager, and one step up in textures takes the
        // limit from 2 to 1.
        Assert.Equal(3f, Current("graphics", "graphics_quality"));
        Assert.Equal(1, QualitySettings.masterTextureLimit);

        // The remaining checks read island objects, which exist only once a game has started.
        NewGame();
        GameObject camera = SurvivorCore.Instance.CameraInstance.gameObject;
        Assert.Equal(PostProcessLayer.Antialiasing.FastApproximateAntialiasing, camera.GetComponent<PostProcessLayer>().antialiasingMode);
        Assert.False(camera.GetComponent<NGSS_ContactShadows>().enabled);
        Assert.Equal(1024, UnityEngine.Object.FindObjectOfType<NGSS_Directional>().NGSS_SHADOWS_RESOLUTION);
        Assert.False(EnviroSkyMgr.instance.useVolumeLighting);
        Assert.Equal(20f, UnityEngine.Object.FindObjectOfType<Terrain>().heightmapPixelError);
        Assert.Equal("Post Low", UnityEngine.Object.FindObjectOfType<PostProcessVolume>().profile.name);
        Assert.Equal("Clouds Quality 0", UnityEngine.Object.FindObjectOfType<EnviroSky>().CloudsQuality.name);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void ResolutionAndWindowModeApplyToTheScreen()
    {
        Boot();
        Do("click Canvas/MainMenu/Buttons/Settings", "click Canvas/Settings/Tabs/Graphics");
        // The first start on this folder shows 1920 x 1080 in Borderless mode.
        Assert.True(Shows("Canvas/Settings/Graphics/Display/Resolution/Value: 1920 x 1080 | 60Hz"));
        Assert.True(Shows("Canvas/Settings/Graphics/Display/Mode/Value: Borderless"));
        Do("click Canvas/Settings/Graphics/Display/Resolution/Previous", "click Canvas/Settings/Graphics/Display/Mode/Next");
        Assert.True(Shows("Canvas/Settings/Graphics/Display/Mode/Value: Windowed"));
        // Changes on the page do not reach the screen until Apply is clicked.
        Assert.Equal(1920, Screen.width);
        Do("click Canvas/Settings/Graphics/Buttons/Apply");
        Assert.Equal(1600, Screen.width);
        Assert.Equal(900, Screen.height);
        Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);

        // The next start on this folder keeps them, as Unity's player does.
        GameStart.Boot(dataRoot);
        Do("click Canvas/MainMenu/Buttons/Settings", "click Canvas/Settings/Tabs/Graphics");
        Assert.True(Shows("Canvas/Settings/Graphics/Display/Resolution/Value: 1600 x 900 | 60Hz"));
        Assert.True(Shows("Canvas/Settings/Graphics/Display/Mode/Value: Windowed"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void ATutorialShowsPausesTheGameClosesAndIsSavedAsSeenAndNotShownAgainAfterALoad()
    {
        Boot();
        // Twelve seconds in, looking at the signpost brings up the Shelter tutorial.
        Do("click Canvas/MainMenu/Buttons/New", "click Canvas/NewGame/Start", "wait 12", "look Signpost", "wait 1");
        Assert.True(Shows("HUD/Tutorial/Page/Title: Shelter"));
        Assert.True(Shows("HUD/Tutorial/Page/Contents: Press E on a <b><color=#A6A6A6>bedroll</b></color> to sleep and save."));
        // While a tutorial page is open, time is stopped and the survivor counts as paused.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(SurvivorCore.Instance.Paused);

        Do("press ui_skip", "wait 1");
        Assert.False(Shows("HUD/Tutorial/Page/Title: Shelter"));
        Assert.Equal(1f, Time.timeScale);
        Assert.False(SurvivorCore.Instance.Paused);
        // Looking again after it has been closed does not show it a second time.
        Do("look Island/Shelter/Bedroll", "look Signpost", "wait 1");
        Assert.False(Shows("HUD/Tutorial/Page/Title: Shelter"));

        // The pause menu lists the tutorials and shows a seen one again; resuming lets time run.
        Do("press ui_escape", "wait 1", "click Pause/Buttons/Tutorials", "wait 1");
        Assert.True(Shows("Pause/Tutorials/List/Tutorial(Clone)/Title: Shelter"));
        Do("click Pause/Tutorials/List/Tutorial(Clone)", "wait 1");
        Assert.True(Shows("HUD/Tutorial/Page/Title: Shelter"));
        Do("press ui_skip", "wait 1", "click Pause/Buttons/Resume", "wait 1");
        Assert.Equal(1f, Time.timeScale);

        // The hours of sleep leave the survivor thirsty: health's tutorial on calories and hydration comes up in the night and is closed.
        Do("look Island/Shelter/Bedroll", "press interaction_use", "wait 6", "press ui_skip", "wait 6");
        // The tutorials save container lists the ids of seen tutorials in the order they were
        // seen.
        var seen = MelleLio.Engine.Saves.SaveManager.Instance.ReadContainer("tutorials").GetEntry<List<string>>("visitedTutorials");
        Assert.Equal(new[] { "tut_shelter", "tut_stats" }, seen);
        // The load restores that list, so looking at the signpost shows only its interaction label
        // and no tutorial.
        Do("press ui_escape", "wait 1", "click Pause/Buttons/LoadLatest", "wait 12", "look Signpost", "wait 1");
        Assert.True(Shows("HUD/Interaction/Main/Label: Signpost"));
        Assert.False(Shows("HUD/Tutorial/Page/Title: Shelter"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void NoTutorialShowsWhenTutorialsAreOff()
    {
        Boot();
        // With tutorials off, looking at the signpost neither shows the page nor stops time.
        Do("click Canvas/MainMenu/Buttons/New", "click Canvas/NewGame/Tutorial/Previous", "click Canvas/NewGame/Start", "wait 12", "look Signpost", "wait 1");
        Assert.False(Shows("HUD/Tutorial/Page/Title: Shelter"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void SettingsChangedFromThePauseMenuReachTheRunningGameAtOnce()
    {
        Boot();
        Do("click Canvas/MainMenu/Buttons/New", "click Canvas/NewGame/Start", "wait 12", "press ui_escape", "wait 1", "click Pause/Buttons/Settings", "wait 1");
        // Found with inactive objects included before any change, so every binoculars instance is
        // checked, not only the one held.
        var binoculars = UnityEngine.Object.FindObjectsOfType<MelleLio.Game.Mechanics.Equipables.ItemBinoculars>(true);
        Assert.NotEmpty(binoculars);
        // The pause menu has its own copy of the settings pages under Pause, and it applies
        // straight to the running game.
        Do("click Pause/Settings/Game/Binoculars/Next", "click Pause/Settings/Game/InvertX/Next", "click Pause/Settings/Game/Crosshair/Toggle", "click Pause/Settings/Game/Buttons/Apply",
            "click Pause/Settings/Tabs/Graphics", "click Pause/Settings/Graphics/Fov/Less", "click Pause/Settings/Graphics/Buttons/Apply");
        Assert.True(SurvivorCore.Instance.InvertCameraX);
        Assert.All(binoculars, x => Assert.True(x.ControlIsToggle));
        Assert.False(PlayerConsole.Find("HUD/Crosshair", false).GetComponent<UnityEngine.UI.Image>().enabled);
        // One step of Less leaves the camera's base field of view at 50.
        Assert.Equal(50, SurvivorCore.Instance.CameraInstance.GetComponent<FOVController>().BaseWorldFov);

        Do("click Pause/Settings/Tabs/Back", "click Pause/Buttons/Resume", "wait 1");
        // Back closes the pause menu's settings page, and Resume lets time run again.
        Assert.False(Shows("Pause/Settings/Tabs/Back/Label: Back"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(EngineHost.Exceptions);
    }
}
