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
        public PlayGamesClientConfiguration configuration { get; private set; }

        internal static void Reset() => Instance = null;

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) =>
            Instance = new PlayGamesPlatform { configuration = configuration };

        public static PlayGamesPlatform Activate()
        {
            if (Instance == null) InitializeInstance(new PlayGamesClientConfiguration.Builder().Build());
            Social.Active = Instance;
            return Instance;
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
        public bool savedGamesEnabled { get; private set; }

        public class Builder
        {
            private bool _savedGames;

            public Builder EnableSavedGames()
            {
                _savedGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration { savedGamesEnabled = _savedGames };
        }
    }
}
