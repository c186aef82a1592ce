using System;
using System.Globalization;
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

    /// <summary>
    /// From the title, plays a tutorial stage by steering along its Satos.
    /// </summary>
    public static string PlayStage(int iLevel, int iStage)
    {
        Run("tap TutorialStartButton", "tap Level" + (iLevel + 1) + "Button", "stage " + (iStage + 1), "wait 0.5");
        return Steering.AlongStage(iStage, 8f);
    }
}

public static class Steering
{
    /// <summary>
    /// Holds the stick along the line of Satos of a tutorial stage, which turns with the stage.
    /// </summary>
    public static string AlongStage(int iStage, float iSeconds)
    {
        float angle = ((iStage % 4) * 90f + 45f) * Mathf.Deg2Rad;
        return Move(Math.Sign(Mathf.Sin(angle)), Math.Sign(Mathf.Cos(angle)), iSeconds);
    }

    public static string Move(float iX, float iZ, float iSeconds)
    {
        return Host.Run(string.Format(CultureInfo.InvariantCulture, "move {0} {1} {2}", Math.Round(iX, 2), Math.Round(iZ, 2), iSeconds));
    }

    /// <summary>
    /// Steers toward the target in short holds until it is knocked loose.
    /// </summary>
    public static void To(GameObject iTarget)
    {
        var player = GameObject.Find("PlayerControlTarget").transform;
        for (int i = 0; i < 200 && iTarget.GetComponent<Rigidbody>().isKinematic; i++)
        {
            Vector3 offset = iTarget.transform.position - player.position;
            float longest = Math.Max(Math.Abs(offset.x), Math.Abs(offset.z));
            Move(offset.x / longest, offset.z / longest, 0.1f);
        }
    }
}
