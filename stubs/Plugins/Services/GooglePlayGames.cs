// Plain stand-in for Google Play Games for Unity (GooglePlayGames), a service that is not here: only the members the game calls.
// The platform implements the engine's ISocialPlatform and becomes Social.Active when activated; its local user is never
// authenticated (Authenticate calls back false at the next frame), it has no access token, and reports call back false.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform _instance;

        private readonly PlayGamesLocalUser _localUser;

        private PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
            _localUser = new PlayGamesLocalUser();
        }

        public static PlayGamesPlatform Instance
        {
            get { return _instance ?? (_instance = new PlayGamesPlatform(new PlayGamesClientConfiguration())); }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            _instance = new PlayGamesPlatform(configuration);
        }

        // Makes Google Play Games the platform behind UnityEngine.Social.
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser
        {
            get { return _localUser; }
        }

        // Nobody is signed in: no token.
        public string GetAccessToken()
        {
            return string.Empty;
        }

        public IAchievement CreateAchievement()
        {
            return new UnityEngine.SocialPlatforms.Impl.Achievement();
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (callback != null)
            {
                callback(false);
            }
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (callback != null)
            {
                callback(false);
            }
        }
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        internal PlayGamesLocalUser()
        {
        }

        public string userName
        {
            get { return string.Empty; }
        }

        public string id
        {
            get { return string.Empty; }
        }

        public bool authenticated
        {
            get { return false; }
        }

        public string accessToken
        {
            get { return string.Empty; }
        }

        // No Google Play Games on this device: the sign-in fails.
        public void Authenticate(Action<bool> callback)
        {
            Debug.Log("GooglePlayGames: not signed in (stand-in: no Google Play Games on this device)");
            PlayerLoop.Post(() =>
            {
                if (callback != null)
                {
                    callback(false);
                }
            });
        }
    }
}
