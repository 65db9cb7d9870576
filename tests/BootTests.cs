using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class BootTests : IDisposable
{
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

        // The player chose German and kept the key bindings, as the settings and controls menus write them.
        File.WriteAllText(gameSettings, File.ReadAllText(gameSettings).Replace("\"game_language\": 0.0", "\"game_language\": 1.0"));
        Control.Instance.SaveConfig();
        Assert.NotEmpty(Directory.GetFiles(folder, "bindings_*.json"));

        GameStart.Boot(dataRoot);
        Assert.Empty(EngineHost.Exceptions);
        Assert.Contains("Canvas/MainMenu/Buttons/New/Label: Neues Spiel", PlayerConsole.ScreenLines());
    }
}
