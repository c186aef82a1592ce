using System.Collections.Generic;

/// <summary>
/// State of the game in play, kept across scenes: the mode, level and stage, the fallen Satos, and
/// the points of falls queued until GameManager hands them to the player.
/// </summary>
public class GameState
{
    public static GameState Instance = new GameState();

    public static GameMode Mode;
    public static int Level;
    public static int Stage;
    public static int FalledSatoCount;
    public static int FalledSatoKingCount;
    public static bool IsFalledSato;
    public static int ClearCount;
    public static int PlayCount;

    /// <summary>
    /// True on the last stage of the last level.
    /// </summary>
    public static bool IsLastStage
    {
        get { return Level == GameDefines.MaxLevel - 1 && Stage == GameDefines.MaxStage - 1; }
    }

    private List<int> mPoints = new List<int>();

    public void AddPoint(int iPoint)
    {
        mPoints.Add(iPoint);
    }

    /// <summary>
    /// The queued points, in the order added.
    /// </summary>
    public int[] GetAllPoints()
    {
        return mPoints.ToArray();
    }

    public void ClearPoints()
    {
        mPoints.Clear();
    }
}
