// Stand-in for Google Play Games (sign-in and leaderboards), not rebuilt: the player signs in at
// once, each leaderboard keeps its best score in memory, and the leaderboard screen is printed.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames {
    public class PlayGamesPlatform : ISocialPlatform {
        public static PlayGamesPlatform Instance { get; private set; }

        public readonly Dictionary<string, long> scores = new Dictionary<string, long>();

        public ILocalUser localUser { get; } = new LocalUser();

        /// <summary>
        /// The configuration is ignored; the real InitializeInstance uses it to set up the client.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration) {
            Instance = new PlayGamesPlatform();
        }

        public static PlayGamesPlatform Activate() {
            Social.Active = Instance;
            return Instance;
        }

        public void ReportScore(long score, string board, Action<bool> callback) {
            // Higher always wins here; a real leaderboard can be set to rank lower scores first.
            if (localUser.authenticated && (!scores.TryGetValue(board, out long best) || best < score)) {
                scores[board] = score;
            }
            callback(localUser.authenticated);
        }

        public void ShowLeaderboardUI() {
            foreach (KeyValuePair<string, long> score in scores) {
                Console.WriteLine("leaderboard " + score.Key + ": " + score.Value);
            }
        }

        private class LocalUser : ILocalUser {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback) {
                authenticated = true;
                callback(true);
            }
        }
    }
}

namespace GooglePlayGames.BasicApi {
    public class PlayGamesClientConfiguration {
        public class Builder {
            public PlayGamesClientConfiguration Build() {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}
