// Stand-in for Unity's Social API. Until a platform is activated (GooglePlayGames), Social.Active is
// a local platform whose user is never signed in and whose reports all fail.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> _callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string _achievementID, double _progress, Action<bool> _callback);
        void ReportScore(long _score, string _board, Action<bool> _callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    internal class Local : ISocialPlatform, ILocalUser
    {
        public ILocalUser localUser { get { return this; } }
        public bool authenticated { get { return false; } }
        /// <summary>
        /// Signing in always fails in this stub, and localUser never becomes authenticated; Unity's
        /// own local platform marks its user as signed in and calls back with success.
        /// </summary>
        public void Authenticate(Action<bool> _callback) { _callback(false); }
        public void ReportProgress(string _id, double _progress, Action<bool> _callback) { if (_callback != null) { _callback(false); } }
        public void ReportScore(long _score, string _board, Action<bool> _callback) { if (_callback != null) { _callback(false); } }
        public void ShowAchievementsUI() { }
        public void ShowLeaderboardUI() { }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        public static ISocialPlatform Active = new Local();

        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportProgress(string _id, double _progress, Action<bool> _callback) { Active.ReportProgress(_id, _progress, _callback); }
        public static void ReportScore(long _score, string _board, Action<bool> _callback) { Active.ReportScore(_score, _board, _callback); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}
