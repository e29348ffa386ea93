// Stand-in for Google Play Games: once activated it is Social.Active; sign-in answers not signed in
// unless a test lets it succeed; signed in, achievement progress and steps are kept and reports are
// answered true.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            /// <summary>
            /// Saved games are not switched on: the call just returns the builder, unlike the real
            /// one.
            /// </summary>
            public Builder EnableSavedGames() { return this; }
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        private static bool sSignInAllowed;
        private static PlayGamesPlatform sInstance;
        private bool mSignedIn;

        public static bool DebugLogEnabled;
        public static PlayGamesPlatform Instance { get { return sInstance; } }
        public readonly Dictionary<string, double> Progress = new Dictionary<string, double>();
        public readonly Dictionary<string, int> Steps = new Dictionary<string, int>();

        // For tests only: the next sign-ins succeed.
        public static void LetSignInSucceed() { sSignInAllowed = true; }

        public static void InitializeInstance(PlayGamesClientConfiguration _config)
        {
            if (sInstance == null) { sInstance = new PlayGamesPlatform(); }
        }

        public static PlayGamesPlatform Activate()
        {
            if (sInstance == null) { sInstance = new PlayGamesPlatform(); }
            Social.Active = sInstance;
            return sInstance;
        }

        public ILocalUser localUser { get { return this; } }
        public bool authenticated { get { return mSignedIn; } }

        public void Authenticate(Action<bool> _callback)
        {
            mSignedIn = sSignInAllowed;
            Debug.Log("PlayGames.Authenticate: " + (mSignedIn ? "signed in" : "not signed in"));
            _callback(mSignedIn);
        }

        public void SignOut() { mSignedIn = false; }

        public void ReportProgress(string _id, double _progress, Action<bool> _callback)
        {
            if (mSignedIn) { Progress[_id] = _progress; }
            Debug.Log("PlayGames.ReportProgress " + _id + " " + _progress);
            if (_callback != null) { _callback(mSignedIn); }
        }

        public void IncrementAchievement(string _id, int _steps, Action<bool> _callback)
        {
            if (mSignedIn) { Steps[_id] = (Steps.ContainsKey(_id) ? Steps[_id] : 0) + _steps; }
            if (_callback != null) { _callback(mSignedIn); }
        }

        public void ReportScore(long _score, string _board, Action<bool> _callback)
        {
            // Score and board are dropped; only the callback gets the sign-in state, where the
            // real platform posts the score.
            if (_callback != null) { _callback(mSignedIn); }
        }

        public void ShowAchievementsUI() { Debug.Log("PlayGames.ShowAchievementsUI"); }
        public void ShowLeaderboardUI() { Debug.Log("PlayGames.ShowLeaderboardUI"); }
    }
}
