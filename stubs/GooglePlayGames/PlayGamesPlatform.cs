// Stand-in for the Google Play Games plugin: a local player signs in and each leaderboard keeps its
// best score in memory. No network, no Play Games.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        public static bool DebugLogEnabled;
        private static PlayGamesPlatform sInstance;
        private Dictionary<string, long> mBestScores = new Dictionary<string, long>();

        /// <summary>
        /// Makes the platform Social.Active.
        /// </summary>
        public static PlayGamesPlatform Activate()
        {
            if (sInstance == null)
            {
                sInstance = new PlayGamesPlatform();
            }
            Social.Active = sInstance;
            return sInstance;
        }

        public ILocalUser localUser { get { return this; } }

        public void Authenticate(Action<bool> iCallback)
        {
            Debug.Log("Play Games: signed in as the local player");
            iCallback(true);
        }

        public void ReportScore(long iScore, string iBoard, Action<bool> iCallback)
        {
            mBestScores.TryGetValue(iBoard, out long best);
            mBestScores[iBoard] = Math.Max(best, iScore);
            Debug.Log("Play Games: score " + iScore + " reported to " + iBoard + ", best " + mBestScores[iBoard]);
            iCallback(true);
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log("Play Games: leaderboards");
            foreach (var pair in mBestScores)
            {
                Debug.Log("  " + pair.Key + ": " + pair.Value);
            }
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
    }
}
