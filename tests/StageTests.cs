/*
 * Drives whole stages through TestGame's tap and wait commands and Steering, then checks the
 * result screen, the player's XP and the progress UserData keeps unlocked. Level and stage are
 * zero-based in code but shown one-based on screen: "stage 1" of Level1Button shows as 1-1, and
 * level index 1 shows as 2-1.
 */
using UnityEngine;
using Xunit;

public class StageTests
{
    [Fact]
    public void SteeringDropsSatosUntilTheGoalIsReached()
    {
        TestGame.Start();
        string game = TestGame.Run("tap TutorialStartButton", "tap Level1Button", "stage 1", "wait 0.5");
        Assert.Contains("GoalPointText: 6 pt", game);
        Assert.Contains("TimeText: 20", game);
        Assert.Contains("RestYamadaText: 10", game);
        var player = GameObject.Find("Player").GetComponent<Player>();

        // 1.3 s of Steering.AlongStage must move the player, make a Sato fall for a +1 point text
        // and lower the rest count from 10.
        game = Steering.AlongStage(0, 1.3f);
        Assert.NotEqual(Vector3.zero, player.Pos);
        Assert.Contains("AddPointText(Clone): +1", Host.Describe(true));
        Assert.DoesNotContain("RestYamadaText: 10", game);

        // 3 s more reaches the 6-point goal. Clearing stage index 0 raises SelectableStage(0) to
        // 1, and level 1 comes with PlayerSpeed 1.13.
        Assert.StartsWith("screen: ResultOK", Steering.AlongStage(0, 3f));
        Assert.True(player.TotalXp >= 6);
        Assert.Equal(1, player.Level);
        Assert.Equal(1.13f, GameObject.Find("PlayerControlTarget").GetComponent<PlayerControl>().PlayerSpeed);
        Assert.Equal(1, UserData.SelectableStage(0));
    }

    [Fact]
    public void StandingStillCountsDownToResultNG()
    {
        TestGame.Start();
        TestGame.Run("tap TutorialStartButton", "tap Level1Button", "stage 1");
        Assert.Contains("TimeText: 20", TestGame.Run("wait 0.5"));
        // Time starts at 20. With 10.5 s left there is no countdown; with 8.5 s left both texts
        // read 9. At 21.5 s the stage ends in ResultNG without unlocking anything.
        Assert.DoesNotContain("CountDownText", TestGame.Run("wait 9"));
        string game = TestGame.Run("wait 2");
        Assert.Contains("CountDownText: 9", game);
        Assert.Contains("TimeText: 9", game);
        string result = TestGame.Run("wait 10");
        Assert.StartsWith("screen: ResultNG", result);
        Assert.Contains("CurrentStageText: 1-1", result);
        Assert.Equal(0, UserData.SelectableStage(0));
    }

    [Fact]
    public void ClearsUnlockTheNextStageAndLevelAndOutliveARestart()
    {
        TestGame.Start();
        UserData.SetSelectableStage(0, 7);
        // Clearing stage index 7 of level 0 unlocks stage 8 and raises SelectableLevel to 1.
        // ProgressText still reads 8/40 after Scenes.Load, so progress survives a reload.
        Assert.StartsWith("screen: ResultOK", TestGame.PlayStage(0, 7));
        Assert.Equal(8, UserData.SelectableStage(0));
        Assert.Equal(1, UserData.SelectableLevel);

        Scenes.Load();
        Assert.Contains("ProgressText: 8/40", TestGame.Run("tap StartButton"));
    }

    [Fact]
    public void ReplayingAnOlderStageKeepsProgress()
    {
        TestGame.Start();
        UserData.SetSelectableStage(0, 5);
        // Clearing stage 0 while 5 is already unlocked leaves it at 5; a replay does not lower
        // progress.
        Assert.StartsWith("screen: ResultOK", TestGame.PlayStage(0, 0));
        Assert.Equal(5, UserData.SelectableStage(0));
    }

    [Fact]
    public void ResultAndBackButtonsLeadWhereTheySay()
    {
        TestGame.Start();
        UserData.SetSelectableStage(0, 7);
        TestGame.PlayStage(0, 7);
        Assert.Contains("CurrentStageText: 2-1", TestGame.Run("tap NextButton"));
        Assert.Equal(1, GameState.Level);

        Assert.StartsWith("screen: SelectStage", TestGame.Run("tap BackButton"));
        // Two seconds on the stage screen do not start a stage; after "stage 1", back, and "stage
        // 1" again, a stage is running within a second.
        Assert.StartsWith("screen: SelectStage", TestGame.Run("wait 2"));
        TestGame.Run("stage 1", "tap BackButton", "stage 1");
        Assert.StartsWith("screen: Game", TestGame.Run("wait 1"));
        TestGame.Run("tap BackButton", "wait 1");
        // Leaving level index 1 in the middle of a stage unlocks nothing there.
        Assert.Equal(0, UserData.SelectableStage(1));
        Assert.StartsWith("screen: SelectLevel", TestGame.Run("tap BackButton"));
        Assert.StartsWith("screen: Title", TestGame.Run("tap BackButton"));

        // 21 s runs past the 20 s shown at the start, so RetryButton here belongs to the time-out
        // result and restarts 1-1.
        TestGame.Run("tap TutorialStartButton", "tap Level1Button", "stage 1", "wait 21");
        string retried = TestGame.Run("tap RetryButton");
        Assert.StartsWith("screen: Game", retried);
        Assert.Contains("CurrentStageText: 1-1", retried);

        UserData.SelectableLevel = 4;
        UserData.SetSelectableStage(4, 7);
        TestGame.Run("tap BackButton", "wait 1", "tap BackButton", "tap BackButton");
        // Level index 4, stage 7 is the last stage: its result says the tutorial is completed, and
        // Next leads to the title.
        string completed = TestGame.PlayStage(4, 7);
        Assert.Contains("ClearText: Tutorial completed!", completed);
        Assert.Contains("NextButtonText: To title", completed);
        Assert.StartsWith("screen: Title", TestGame.Run("tap NextButton"));
    }

    [Fact]
    public void XpCarriesOverAtALevelUpAndNegativePointsStopCurrentXpAtZero()
    {
        TestGame.Start();
        var player = GameObject.Find("Player").GetComponent<Player>();
        // 4 + 8 = 12 XP leaves Level 1 with CurrentXp 7, so 5 went into the level-up. Then -20
        // floors CurrentXp at 0 while TotalXp goes to -8, and the level stays at 1.
        player.AddXp(4);
        player.AddXp(8);
        Assert.Equal(1, player.Level);
        Assert.Equal(7, player.CurrentXp);
        player.AddXp(-20);
        Assert.Equal(0, player.CurrentXp);
        Assert.Equal(-8, player.TotalXp);
        Assert.Equal(1, player.Level);
    }
}
