// The start: loads TitleScene, then turns each line of standard input into the player's taps and
// stick, runs the frames, and prints the active screen with its texts.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

public static class Host
{
    public static void Main()
    {
        Scenes.Load();
        Console.WriteLine(Describe(false));
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length > 0)
            {
                Console.WriteLine("> " + line.Trim());
                Console.WriteLine(Run(line));
            }
        }
    }

    /// <summary>
    /// tap NAME, stage N, move X Z SECONDS, wait SECONDS or show; returns what it prints.
    /// </summary>
    public static string Run(string iLine)
    {
        string[] words = iLine.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        Func<int, float> number = i => float.Parse(words[i], CultureInfo.InvariantCulture);
        switch (words[0])
        {
            case "tap":
                var tapped = GameObject.Find(words[1])?.GetComponent<Button>();
                if (tapped == null)
                {
                    return "no active button " + words[1];
                }
                tapped.onClick.Invoke();
                Wait(0.1f);
                break;
            case "stage":
                var stageButtons = GameObject.Find("StageButtons");
                if (stageButtons == null || stageButtons.transform.childCount < number(1))
                {
                    return "no stage button " + words[1];
                }
                stageButtons.transform.GetChild((int)number(1) - 1).GetComponent<Button>().onClick.Invoke();
                Wait(0.1f);
                break;
            case "move":
                CrossPlatformInputManager.SetAxis("Horizontal", number(1));
                CrossPlatformInputManager.SetAxis("Vertical", number(2));
                Wait(number(3));
                CrossPlatformInputManager.SetAxis("Horizontal", 0f);
                CrossPlatformInputManager.SetAxis("Vertical", 0f);
                break;
            case "wait":
                Wait(number(1));
                break;
            case "show":
                return Describe(true);
            default:
                return "unknown command " + words[0];
        }
        return Describe(false);
    }

    public static void Wait(float iSeconds)
    {
        for (int i = 0; i < Math.Round(iSeconds * 60); i++)
        {
            Engine.Frame();
        }
    }

    /// <summary>
    /// The active screen under Canvas_UI (or the scene's canvas) and each active Text on it.
    /// </summary>
    public static string Describe(bool iWithWorld)
    {
        var canvas = GameObject.Find("Canvas_UI") ?? GameObject.Find("Canvas");
        Transform screen = canvas.transform;
        for (int i = 0; i < canvas.transform.childCount; i++)
        {
            if (canvas.transform.GetChild(i).gameObject.activeSelf && canvas.name == "Canvas_UI")
            {
                screen = canvas.transform.GetChild(i);
            }
        }
        var output = new StringBuilder("screen: " + screen.name + "\n");
        appendTexts(screen, output);
        var player = GameObject.Find("Player")?.GetComponent<Player>();
        if (iWithWorld && player != null)
        {
            output.Append("player " + player.transform.position + " level " + player.Level + "\n");
            appendTexts(player.transform, output);
            foreach (GameObject sato in GameObject.FindGameObjectsWithTag("Sato"))
            {
                output.Append("sato " + sato.transform.position + "\n");
            }
        }
        return output.ToString().TrimEnd();
    }

    static void appendTexts(Transform iParent, StringBuilder oOutput)
    {
        foreach (Transform child in Enumerable.Range(0, iParent.childCount).Select(iParent.GetChild))
        {
            var group = child.GetComponent<CanvasGroup>();
            if (child.gameObject.activeSelf && (group == null || group.alpha > 0f))
            {
                var text = child.GetComponent<Text>();
                if (text != null && text.color.a > 0f)
                {
                    oOutput.Append("  " + child.name + ": " + text.text.Replace("\n", " / ") + "\n");
                }
                appendTexts(child, oOutput);
            }
        }
    }
}
