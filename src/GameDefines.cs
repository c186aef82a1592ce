/*
 * Fixed counts of levels and of stages per level, shared game-wide.
 */
using UnityEngine;

public static class GameDefines
{
    public const int MaxLevel = 5 ;
    public const int MaxStage = 8 ;
}
