using System;
using System.Globalization;
using System.IO;

// The start: boots the game as Unity's player would, then reads one command a line from standard input.
public static class Program
{
    public static void Main(string[] args)
    {
        GameStart.Boot();
        var console = new PlayerConsole(Console.Out);
        string line;
        while (!console.Ended && (line = Console.ReadLine()) != null)
        {
            console.Execute(line);
        }
    }
}
