/*
 * Boots the game twice over one fresh data root, choosing German and rebinding walk-forward
 * through PlayerConsole between the boots, so the second boot must find what the first run wrote.
 * Dispose deletes the whole root afterwards.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class BootTests : IDisposable
{
    /// <summary>
    /// The "N" format writes the Guid as 32 digits without hyphens, and xUnit makes a new instance
    /// for each test, so each test gets its own folder.
    /// </summary>
    private readonly string dataRoot = Path.Combine(Path.GetTempPath(), "boot-tests-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        Directory.Delete(dataRoot, true);
    }

    [Fact]
    public void BootLoadsSettingsAndBindingsOnAFirstAndASecondRun()
    {
        GameStart.Boot(dataRoot);
        string folder = Path.Combine(dataRoot, "Documents", GameStart.ProductName);
        string gameSettings = Path.Combine(folder, "settings_game.json");
        Assert.True(File.Exists(gameSettings));
        Assert.True(File.Exists(Path.Combine(folder, "settings_graphics.json")));
        Assert.Empty(EngineHost.Exceptions);
        Assert.Contains("Canvas/MainMenu/Buttons/New/Label: New game", PlayerConsole.ScreenLines());

        // The player chooses German in the settings menu, and binds walking forward to the up arrow in the controls menu.
        var console = new PlayerConsole(TextWriter.Null);
        foreach (string line in new[] { "click Globals/Modal/Buttons/Ok", "click Canvas/MainMenu/Buttons/Settings", "click Canvas/Settings/Game/Language/Next",
            "click Canvas/Settings/Game/Buttons/Apply", "click Canvas/Settings/Tabs/Controls", "click Canvas/Settings/Controls/List/Binding(Clone)/Key", "wait 0.2",
            "press UpArrow", "wait 0.1", "click Canvas/Settings/Controls/Buttons/Apply" })
        {
            console.Execute(line);
        }
        // The language is saved as a number, here 1.0 after the one Next click.
        Assert.Contains("\"game_language\": 1.0", File.ReadAllText(gameSettings));
        Assert.NotEmpty(Directory.GetFiles(folder, "bindings_*.json"));

        // Booting again over the same root checks that the German label and the Up Arrow binding
        // survive a restart.
        GameStart.Boot(dataRoot);
        Assert.Empty(EngineHost.Exceptions);
        Assert.Contains("Canvas/MainMenu/Buttons/New/Label: Neues Spiel", PlayerConsole.ScreenLines());
        console.Execute("click Canvas/MainMenu/Buttons/Settings");
        console.Execute("click Canvas/Settings/Tabs/Controls");
        Assert.Contains("Canvas/Settings/Controls/List/Binding(Clone)/Key/Label: Up Arrow", PlayerConsole.ScreenLines());
    }
}
