using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh start of the game, as the start runs it, with progress kept in a folder of the tests'
/// own; what the game prints is captured.
/// </summary>
public static class TestGame
{
    public static StringWriter Output = new StringWriter();

    static TestGame()
    {
        string dataHome = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
        Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
    }

    /// <summary>
    /// Loads TitleScene with no saved progress; with iToGameScene taps its start button.
    /// </summary>
    public static void Start(bool iToGameScene = true)
    {
        Scenes.Load();
        PlayerPrefs.DeleteAll();
        GameState.ClearCount = 0;
        GameState.PlayCount = 0;
        Output = new StringWriter();
        Console.SetOut(Output);
        if (iToGameScene)
        {
            Host.Run("tap StartButton");
        }
    }

    public static string Run(params string[] iCommands)
    {
        string printed = "";
        foreach (string command in iCommands)
        {
            printed = Host.Run(command);
        }
        return printed;
    }

    public static string Screen()
    {
        return Host.Describe(false).Split('\n')[0];
    }
}
