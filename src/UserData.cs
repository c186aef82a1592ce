/*
 * Persists player progress and counters in PlayerPrefs through static properties; each read falls
 * back to 0 when its key is absent, and each write saves at once. Stage unlocks have one key per
 * level and are reached only through SelectableStage and SetSelectableStage, which map levels 0 to
 * 4 to those keys.
 */
using UnityEngine;

public class UserData
{
    public static int TotalSatoCount
    {
        get { return PlayerPrefs.GetInt("TotalSatoCount", 0); }
        set
        {
            PlayerPrefs.SetInt("TotalSatoCount", value);
            // Saving on every set writes to disk immediately, so several sets in a row each cause
            // a write.
            PlayerPrefs.Save();
        }
    }

    public static int TotalSatoKingCount
    {
        get { return PlayerPrefs.GetInt("TotalSatoKingCount", 0); }
        set
        {
            PlayerPrefs.SetInt("TotalSatoKingCount", value);
            PlayerPrefs.Save();
        }
    }

    public static int SelectableLevel
    {
        get { return PlayerPrefs.GetInt("SelectableLevel", 0); }
        set
        {
            PlayerPrefs.SetInt("SelectableLevel", value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Levels 0 to 4 match the five levels of GameDefines.MaxLevel; any other value, such as
    /// SelectableLevel after it reaches 5, throws.
    /// </summary>
    public static int SelectableStage(int iLevel)
    {
        switch (iLevel)
        {
            case 0: return SelectableStage0;
            case 1: return SelectableStage1;
            case 2: return SelectableStage2;
            case 3: return SelectableStage3;
            case 4: return SelectableStage4;
            default:
                throw new System.Exception("Unexpected iLevel");
        }
    }

    /// <summary>
    /// Stores the stage without range checks; the level must be 0 to 4 as in SelectableStage.
    /// </summary>
    public static void SetSelectableStage(int iLevel, int iStage)
    {
        switch (iLevel)
        {
            case 0:
                SelectableStage0 = iStage;
                break;
            case 1:
                SelectableStage1 = iStage;
                break;
            case 2:
                SelectableStage2 = iStage;
                break;
            case 3:
                SelectableStage3 = iStage;
                break;
            case 4:
                SelectableStage4 = iStage;
                break;
            default:
                throw new System.Exception("Unexpected iLevel");
        }
    }

    /// <summary>
    /// Each level's stage index has its own key and defaults to 0, so the first stage of every
    /// level always reads as selectable.
    /// </summary>
    private static int SelectableStage0
    {
        get { return PlayerPrefs.GetInt("SelectableStage0", 0); }
        set
        {
            PlayerPrefs.SetInt("SelectableStage0", value);
            PlayerPrefs.Save();
        }
    }

    private static int SelectableStage1
    {
        get { return PlayerPrefs.GetInt("SelectableStage1", 0); }
        set
        {
            PlayerPrefs.SetInt("SelectableStage1", value);
            PlayerPrefs.Save();
        }
    }

    private static int SelectableStage2
    {
        get { return PlayerPrefs.GetInt("SelectableStage2", 0); }
        set
        {
            PlayerPrefs.SetInt("SelectableStage2", value);
            PlayerPrefs.Save();
        }
    }

    private static int SelectableStage3
    {
        get { return PlayerPrefs.GetInt("SelectableStage3", 0); }
        set
        {
            PlayerPrefs.SetInt("SelectableStage3", value);
            PlayerPrefs.Save();
        }
    }

    private static int SelectableStage4
    {
        get { return PlayerPrefs.GetInt("SelectableStage4", 0); }
        set
        {
            PlayerPrefs.SetInt("SelectableStage4", value);
            PlayerPrefs.Save();
        }
    }
}
