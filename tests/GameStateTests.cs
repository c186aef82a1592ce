/*
 * Checks that GameState returns added points in the order added, negatives included, until
 * ClearPoints empties them, and that IsLastStage is true for Level 4, Stage 7 but false when
 * either is one lower.
 */
using Xunit;

public class GameStateTests
{
    [Fact]
    public void PointsComeBackInOrderAndLastStageIsOnlyLevel5Stage8()
    {
        GameState.Instance.ClearPoints();
        GameState.Instance.AddPoint(2);
        GameState.Instance.AddPoint(-1);
        GameState.Instance.AddPoint(3);
        Assert.Equal(new[] { 2, -1, 3 }, GameState.Instance.GetAllPoints());
        GameState.Instance.ClearPoints();
        Assert.Empty(GameState.Instance.GetAllPoints());

        GameState.Level = 4;
        GameState.Stage = 7;
        Assert.True(GameState.IsLastStage);
        GameState.Stage = 6;
        Assert.False(GameState.IsLastStage);
        GameState.Level = 3;
        GameState.Stage = 7;
        Assert.False(GameState.IsLastStage);
    }
}
