// Stand-in for Google Play Games: no Google sign-in here. Activate makes it Social's platform,
// sign-in is accepted, reported scores keep the best per leaderboard, the UI goes to the log.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        public static PlayGamesPlatform Instance { get; private set; }
        private readonly Dictionary<string, long> _bestScores = new Dictionary<string, long>();
        internal static void Reset() => Instance = null;

        /// <summary>Saved games need no set-up here: the slots are in memory.</summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration) => Instance = new PlayGamesPlatform();

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance ?? new PlayGamesPlatform();
            return (PlayGamesPlatform)Social.Active;
        }

        public ILocalUser localUser => this;
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            callback?.Invoke(true);
        }

        public long BestScore(string board) => _bestScores.TryGetValue(board, out var best) ? best : 0;

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (score > BestScore(board)) _bestScores[board] = score;
            callback?.Invoke(true);
        }

        public void ShowLeaderboardUI() => Debug.Log("Play Games: leaderboards");
        public void ShowLeaderboardUI(string board) => Debug.Log("Play Games: leaderboard " + board);
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder EnableSavedGames() => this;
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}
