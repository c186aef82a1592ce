/*
 * Plays the two challenge modes and the result-screen services end to end through TestGame and
 * Steering. TestGame runs taps and waits and returns the screen as text, starting with a "screen:"
 * line and holding lines such as "TimeText: 77". Steering drives the player. Each test calls
 * TestGame.Start first. startChallenge opens a challenge with SelectableLevel raised to 5, and
 * nearestSato gives Steering a target so that a Sato falls. Leaderboards, ads, sharing and store
 * links are checked through the lines printed to TestGame.Output.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ChallengeTests
{
    /// <summary>
    /// Goes to the level screen and back to the title before tapping the challenge button, and
    /// returns the screen text half a second after that tap.
    /// </summary>
    static string startChallenge(string iButton)
    {
        TestGame.Start();
        UserData.SelectableLevel = 5;
        TestGame.Run("tap TutorialStartButton", "tap BackButton");
        return TestGame.Run("tap " + iButton, "wait 0.5");
    }

    /// <summary>
    /// Ordering by squared distance gives the same order as by distance; First throws if no object
    /// carries the Sato tag.
    /// </summary>
    static GameObject nearestSato()
    {
        Vector3 player = GameObject.Find("Player").transform.position;
        return GameObject.FindGameObjectsWithTag("Sato").OrderBy(s => (s.transform.position - player).sqrMagnitude).First();
    }

    [Fact]
    public void WithoutSatoLasts77SecondsThenShowsPointsAndFallenSatos()
    {
        string game = startChallenge("WithoutSatoStartButton");
        Assert.Contains("CurrentStageText: Without Sato", game);
        Assert.Contains("TimeText: 77", game);
        Steering.To(nearestSato());
        // The mode lasts 77 seconds. It is still in Game after 70.5 s, counting the half second
        // waited in startChallenge, and shows the result by 78.5 s.
        Assert.StartsWith("screen: Game", TestGame.Run("wait 70"));
        string result = TestGame.Run("wait 8");
        Assert.StartsWith("screen: ResultUnlimited", result);
        var player = GameObject.Find("Player").GetComponent<Player>();
        Assert.True(GameState.FalledSatoCount >= 1);
        Assert.Contains("PointText: " + player.TotalXp + " pt", result);
        Assert.Contains("SatoCountText: " + GameState.FalledSatoCount, result);

        // Retry restarts the mode with the full 77 seconds on the clock.
        Assert.Contains("TimeText: 77", TestGame.Run("tap RetryButton"));
        Assert.StartsWith("screen: Title", TestGame.Run("tap BackButton"));
    }

    [Fact]
    public void InstantDeathEndsAtTheFirstFallenSato()
    {
        Assert.Contains("CurrentStageText: Instant Death", startChallenge("InstantDeathStartButton"));
        Steering.To(nearestSato());
        // The result is on screen 1.5 s after steering starts and counts exactly one Sato.
        string result = TestGame.Run("wait 1.5");
        Assert.StartsWith("screen: ResultUnlimited", result);
        Assert.Contains("SatoCountText: 1", result);
        Assert.Contains("PointText: " + GameObject.Find("Player").GetComponent<Player>().TotalXp + " pt", result);
    }

    [Fact]
    public void ScoresAreReportedAfterEachResultAndShownOnTheRankingButton()
    {
        TestGame.Start();
        Assert.Contains("Play Games: signed in", TestGame.Output.ToString());
        // After stage 1-1 is played to its result, the tutorial board receives 1 and the
        // total-Sato board receives the fallen count.
        TestGame.PlayStage(0, 0);
        string printed = TestGame.Output.ToString();
        Assert.Contains("score " + GameState.FalledSatoCount + " reported to LEADERBOARD_ID_TOTAL_SATO", printed);
        Assert.Contains("score 1 reported to LEADERBOARD_ID_TUTORIAL", printed);

        // The InstantDeath score reported is the player's TotalXp at the result.
        startChallenge("InstantDeathStartButton");
        Steering.To(nearestSato());
        TestGame.Run("wait 1.5");
        int xp = GameObject.Find("Player").GetComponent<Player>().TotalXp;
        Assert.Contains("score " + xp + " reported to LEADERBOARD_ID_INSTANT", TestGame.Output.ToString());
        TestGame.Run("tap RankingButton");
        Assert.Contains("Play Games: leaderboards", TestGame.Output.ToString());
        Assert.Contains("LEADERBOARD_ID_INSTANT: ", TestGame.Output.ToString());
    }

    [Fact]
    public void InterstitialShowsFromTheFifthResultAndLoadsAgainAtTheNextGame()
    {
        TestGame.Start();
        Assert.Contains("Ads: banner YOUR_BANNER_AD_UNIT_ID (SmartBanner, Bottom) loaded", TestGame.Output.ToString());
        TestGame.PlayStage(0, 0);
        // The first result plus these three retries make four results, and no interstitial has
        // been shown yet; the retry after the loop gives the fifth result, and with it the ad.
        for (int i = 0; i < 3; i++)
        {
            TestGame.Run("tap RetryButton", "wait 0.5");
            Steering.AlongStage(0, 5f);
        }
        Assert.DoesNotContain("shown", TestGame.Output.ToString());
        TestGame.Run("tap RetryButton", "wait 0.5");
        Steering.AlongStage(0, 5f);
        Assert.Contains("Ads: interstitial YOUR_INTERSTITIAL_AD_UNIT_ID shown", TestGame.Output.ToString());

        // Clearing the output proves the "loaded" line comes from this retry and not from the
        // earlier start.
        TestGame.Output.GetStringBuilder().Clear();
        TestGame.Run("tap RetryButton");
        Assert.Contains("Ads: interstitial YOUR_INTERSTITIAL_AD_UNIT_ID loaded", TestGame.Output.ToString());
    }

    [Fact]
    public void ShareSendsClearedStagesOrAScreenshot()
    {
        TestGame.Start();
        TestGame.PlayStage(0, 0);
        // A stage result shares text with the cleared-stage count; a challenge result shares a
        // screenshot saved under persistentDataPath, which must exist.
        TestGame.Run("tap ShareButton");
        Assert.Contains("Share: subject \"Town Sweep\", text \"Stages cleared: 1!\"", TestGame.Output.ToString());

        startChallenge("InstantDeathStartButton");
        Steering.To(nearestSato());
        TestGame.Run("wait 1.5", "tap ShareButton");
        Assert.Contains("Share: file " + Application.persistentDataPath + "/screenshot.png (exists)", TestGame.Output.ToString());
    }

    [Fact]
    public void StoreButtonsOpenTheirUrls()
    {
        TestGame.Start();
        TestGame.Run("tap MoreAppsButton", "tap AppIconButton0", "tap AppIconButton4");
        UserData.SelectableLevel = 2;
        TestGame.Run("tap TutorialStartButton", "tap Level3Button", "stage 1", "wait 0.5");
        Steering.AlongStage(0, 6f);
        TestGame.Run("tap ReviewButton");
        // Four OpenURL lines are expected: one search page and three app pages. Contains checks
        // neither their order nor which tap printed each.
        string printed = TestGame.Output.ToString();
        Assert.Contains("OpenURL: market://search?q=pub:Daltevo%20Pelvozo", printed);
        Assert.Contains("OpenURL: market://details?id=jp.daltevo_pelvozo.bowlingpuzzle", printed);
        Assert.Contains("OpenURL: market://details?id=jp.daltevoosawa.IceSoccer", printed);
        Assert.Contains("OpenURL: market://details?id=com.example.game", printed);
    }
}
