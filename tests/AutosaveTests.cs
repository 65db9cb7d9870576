/*
 * Plays a new game past the autosave interval, counting .sav files in the Saves folder under the
 * data root, then continues from that save through the main menu.
 */
using System.IO;
using Xunit;

// The autosave: the island's SaveLoadHandler saves the game every autosaveMinutes of play (ten, the game's own), with the saving notice.
[Collection("Engine")]
public class AutosaveTests : GameTest
{
    public AutosaveTests() : base("autosave")
    {
    }

    /// <summary>
    /// Gives 0 before the first save has created the folder, where Directory.GetFiles would throw.
    /// </summary>
    private int Saves => Directory.Exists(SaveFolder) ? Directory.GetFiles(SaveFolder, "*.sav").Length : 0;

    private string SaveFolder => Path.Combine(dataRoot, GameStart.ProductName, "Saves");

    [Fact]
    public void TenMinutesOfPlaySaveTheGameWithTheNoticeAndTheMenuContinuesFromIt()
    {
        NewGame();
        // Stopping first at 590 seconds shows that the save and its notice do not come early.
        Do("wait 590");
        Assert.Equal(0, Saves);
        Assert.DoesNotContain("HUD/HeadsUp/Title: Game saved", Screen);
        Do("wait 9");
        Assert.Equal(1, Saves);
        Assert.Contains("HUD/HeadsUp/Title: Game saved", Screen);

        Do("press ui_escape", "wait 1", "click Pause/Buttons/QuitToMenu", "click Globals/Modal/Buttons/Ok", "wait 1", "click Canvas/MainMenu/Buttons/Continue", "wait 1");
        Assert.Contains("HUD/Quest/Title: A place to sleep", Screen);
        AssertClean();
    }
}
