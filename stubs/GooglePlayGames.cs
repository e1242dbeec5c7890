// Stand-in for the Google Play Games sign-in service: PlayGamesPlatform becomes Social's platform;
// sign-in always succeeds for the local user; scores, progress and increments are recorded and the
// leaderboard and achievements views print what was recorded.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        private static PlayGamesPlatform instance = new PlayGamesPlatform();

        private readonly List<string> scores = new List<string>();
        private readonly Dictionary<string, double> achievements = new Dictionary<string, double>();

        public static PlayGamesPlatform Instance { get { return instance; } }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = instance;
            return instance;
        }

        public ILocalUser localUser { get { return this; } }
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            Debug.Log("Play Games: signed in");
            // The callback runs before Authenticate returns, with no sign-in prompt or network
            // call; the real Play Games plugin answers later, so code placed after the call runs
            // before the callback there.
            callback?.Invoke(true);
        }

        public void SignOut()
        {
            authenticated = false;
            Debug.Log("Play Games: signed out");
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            scores.Add(board + ": " + score);
            Debug.Log("Play Games: score " + score + " sent to " + board);
            callback?.Invoke(true);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            achievements[achievementID] = progress;
            callback?.Invoke(true);
        }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            achievements[achievementID] = (achievements.TryGetValue(achievementID, out double done) ? done : 0.0) + steps;
            callback?.Invoke(true);
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log("Play Games leaderboard: " + string.Join(", ", scores));
        }

        public void ShowAchievementsUI()
        {
            Debug.Log("Play Games achievements: " + string.Join(", ", achievements.Select(a => a.Key + " " + a.Value)));
        }
    }
}
