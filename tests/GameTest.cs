using System;
using System.Collections.Generic;
using System.IO;

// A test of the game as the player runs it: the start booted on a fresh data folder, the game's log captured, commands typed.
public abstract class GameTest : IDisposable
{
    protected readonly string dataRoot;
    protected readonly PlayerConsole console = new PlayerConsole(new StringWriter());
    protected readonly StringWriter log = new StringWriter();
    private readonly TextWriter stdout = Console.Out;

    protected GameTest(string name)
    {
        dataRoot = Path.Combine(Path.GetTempPath(), name + "-tests-" + Guid.NewGuid().ToString("N"));
        Console.SetOut(log);
        GameStart.Boot(dataRoot);
    }

    public void Dispose()
    {
        Console.SetOut(stdout);
        Directory.Delete(dataRoot, true);
    }

    protected static List<string> Screen => PlayerConsole.ScreenLines();

    protected void Do(params string[] lines)
    {
        foreach (string line in lines)
        {
            console.Execute(line);
        }
    }
}
