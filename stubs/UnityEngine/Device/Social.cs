// Part of the Unity engine stand-in: Social and UnityEngine.SocialPlatforms, a plain stand-in of a device signed in to no game service (Authenticate, ReportScore and ReportProgress call back false).
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement
    {
        string id { get; set; }
        double percentCompleted { get; set; }
        void ReportProgress(Action<bool> callback);
    }

    // What Social.Active must answer; GooglePlayGames.PlayGamesPlatform implements it too.
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        IAchievement CreateAchievement();
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
    }

    namespace Impl
    {
        public class LocalUser : ILocalUser
        {
            public string userName
            {
                get { return "Uninitialized"; }
            }

            public string id
            {
                get { return "0"; }
            }

            public bool authenticated
            {
                get { return false; }
            }

            /// <summary>
            /// Always calls back false and authenticated stays false. Unity's Local platform signs
            /// its local user in and calls back true.
            /// </summary>
            public void Authenticate(Action<bool> callback)
            {
                if (callback != null)
                {
                    callback(false);
                }
            }
        }

        public class Achievement : IAchievement
        {
            public string id { get; set; }
            public double percentCompleted { get; set; }

            public void ReportProgress(Action<bool> callback)
            {
                Social.ReportProgress(id, percentCompleted, callback);
            }
        }
    }

    // The platform of a device without a game service (Unity's Local platform, never signed in).
    public class Local : ISocialPlatform
    {
        private readonly ILocalUser _localUser = new Impl.LocalUser();

        public ILocalUser localUser
        {
            get { return _localUser; }
        }

        public IAchievement CreateAchievement()
        {
            return new Impl.Achievement();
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
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    // Game Center is not there on this device: it behaves as the Local platform.
    public class GameCenterPlatform : Local
    {
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        private static ISocialPlatform _active;

        /// <summary>
        /// The first read creates a Local platform, whatever the device; Unity picks the platform
        /// of the device it runs on.
        /// </summary>
        public static ISocialPlatform Active
        {
            get
            {
                if (_active == null)
                {
                    _active = new Local();
                }
                return _active;
            }
            set { _active = value; }
        }

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        public static IAchievement CreateAchievement()
        {
            return Active.CreateAchievement();
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }
    }
}
