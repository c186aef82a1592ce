/*
 * Drives the game through TestGame and Host text commands and checks the title and level-select
 * screens: progress counts, which buttons are locked or shown, reuse of stage buttons, and phrases
 * in English or Japanese. Each test begins with TestGame.Start, which clears saved progress, so
 * progress set in one test never reaches the next. TestGame.Run returns only what the last command
 * printed, so the checks after it apply to the screen reached at the end.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    [Fact]
    public void TitleShowsProgressAndOpensChallengesFromLevel5()
    {
        // Start with its default taps StartButton, so the title of GameScene is shown with no
        // progress saved.
        TestGame.Start();
        string title = Host.Describe(false);
        Assert.Contains("ProgressText: 0/40", title);
        Assert.Contains("TutorialStartText: Start", title);
        Assert.Null(GameObject.Find("WithoutSatoStartButton"));
        Assert.Null(GameObject.Find("InstantDeathStartButton"));

        // The expected 11 fits eight stages for level index 0 plus the three set here for level
        // index 1.
        UserData.SetSelectableStage(1, 3);
        UserData.SelectableLevel = 1;
        // Going to the level screen and back redraws the title, so the new progress appears.
        Assert.Contains("ProgressText: 11/40", TestGame.Run("tap TutorialStartButton", "tap BackButton"));

        UserData.SelectableLevel = 5;
        title = TestGame.Run("tap TutorialStartButton", "tap BackButton");
        Assert.Contains("ProgressText: 40/40", title);
        Assert.Contains("TutorialStartText: Tutorial", title);
        Assert.NotNull(GameObject.Find("WithoutSatoStartButton"));
        Assert.NotNull(GameObject.Find("InstantDeathStartButton"));
    }

    [Fact]
    public void TitleSceneStartButtonLoadsGameScene()
    {
        TestGame.Start(false);
        Assert.NotNull(GameObject.Find("TitleManager"));
        // The first output line names the screen shown right after the tap, and the checks below
        // show that the scene was swapped.
        Assert.Equal("screen: Title", TestGame.Run("tap StartButton").Split('\n')[0]);
        Assert.Null(GameObject.Find("TitleManager"));
        Assert.NotNull(GameObject.Find("GameManager"));
    }

    [Fact]
    public void LockedLevelShowsItsLockAndRefusesATap()
    {
        TestGame.Start();
        TestGame.Run("tap TutorialStartButton");
        // With fresh progress only the first level is open.
        Assert.False(GameObject.Find("Level1Button").transform.Find("LockImage").gameObject.activeSelf);
        Assert.True(GameObject.Find("Level2Button").transform.Find("LockImage").gameObject.activeSelf);

        // A tap on a locked level leaves the level screen in place.
        Assert.Equal("screen: SelectLevel", TestGame.Run("tap Level2Button").Split('\n')[0]);
        string stageSelect = TestGame.Run("tap Level1Button");
        Assert.StartsWith("screen: SelectStage", stageSelect);
        Assert.Contains("LevelText: Level 1", stageSelect);
    }

    [Fact]
    public void StageButtonsAreMadeOnceAndTheirLocksRefreshed()
    {
        TestGame.Start();
        TestGame.Run("tap TutorialStartButton", "tap Level1Button");
        var buttons = GameObject.Find("StageButtons").transform;
        Assert.Equal(8, buttons.childCount);
        Transform first = buttons.GetChild(0);
        Assert.Equal("8", buttons.GetChild(7).Find("StageText").GetComponent<Text>().text);
        Assert.False(buttons.GetChild(0).Find("LockImage").gameObject.activeSelf);
        // Stage 4 (index 3) is locked at first, so the "stage 4" command below does not leave
        // SelectStage.
        Assert.True(buttons.GetChild(3).Find("LockImage").gameObject.activeSelf);

        Assert.Equal("screen: SelectStage", TestGame.Run("stage 4").Split('\n')[0]);

        // Level index 0 belongs to Level1Button, and opening 3 stages unlocks the fourth but not
        // the fifth.
        UserData.SetSelectableStage(0, 3);
        TestGame.Run("tap BackButton", "tap Level1Button");
        Assert.Equal(8, buttons.childCount);
        // Assert.Same shows that the buttons are reused rather than rebuilt.
        Assert.Same(first, buttons.GetChild(0));
        Assert.False(buttons.GetChild(3).Find("LockImage").gameObject.activeSelf);
        Assert.True(buttons.GetChild(4).Find("LockImage").gameObject.activeSelf);
        Assert.Equal("screen: Game", TestGame.Run("stage 4").Split('\n')[0]);
    }

    [Fact]
    public void PhrasesFollowTheSystemLanguage()
    {
        TestGame.Start();
        var titleText = GameObject.Find("TitleText").GetComponent<Text>();
        Assert.Equal("Town Sweep", titleText.text);
        Assert.Equal(60, titleText.fontSize);
        // The short wait lets the game screen show its clear condition.
        Assert.Contains("ClearConditionText: 6pt in 20s", TestGame.Run("tap TutorialStartButton", "tap Level1Button", "stage 1", "wait 0.1"));

        // LANG is read again on the next Start, and the finally block puts English back for the
        // tests that follow.
        Environment.SetEnvironmentVariable("LANG", "ja_JP.UTF-8");
        try
        {
            TestGame.Start();
            string title = Host.Describe(false);
            Assert.Contains("TitleText: タウンスイープ", title);
            Assert.Contains("TutorialStartText: スタート", title);
            Assert.Contains("ClearConditionText: 20秒で6pt", TestGame.Run("tap TutorialStartButton", "tap Level1Button", "stage 1", "wait 0.1"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
        }
    }

    [Fact]
    public void ThisMachineIsNoDevelopmentDevice()
    {
        // Entering GameScene from TitleScene must not grant any progress.
        TestGame.Start(false);
        TestGame.Run("tap StartButton");
        Assert.Equal(0, UserData.SelectableLevel);
        for (int level = 0; level < GameDefines.MaxLevel; level++)
        {
            Assert.Equal(0, UserData.SelectableStage(level));
        }
        Assert.Contains("ProgressText: 0/40", Host.Describe(false));
    }
}
