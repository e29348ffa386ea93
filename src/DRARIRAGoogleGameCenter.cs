/*
 * A static wrapper over Google Play Games through Unity's Social API, covering sign-in,
 * leaderboard scores, achievement unlocks and increments, and the built-in leaderboard and
 * achievement screens. The report and UI calls first check that the local user is authenticated.
 * Reports made while signed out call back with false without sending a request. Unlock results are
 * cached per achievement id, so an id already unlocked in this session answers true at once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

public class DRARIRAGoogleGameCenter
{
    private static bool mAuthenticating = false;
    /// <summary>
    /// Maps each achievement id to the outcome of its last unlock report; only a true entry
    /// short-circuits later unlock or increment calls.
    /// </summary>
    private static Dictionary<string, bool> mAchList = new Dictionary<string, bool>();

    public static bool Authenticating { get { return mAuthenticating; } }
    public static bool Authenticated { get { return Social.Active.localUser.authenticated; } }

    public static void Authenticate(Action<bool> _callback)
    {
        // In the editor no sign-in is attempted, and the callback receives false.
        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
        {
            mAuthenticating = false;
            if (_callback != null)
            {
                _callback(false);
            }
            return;
        }

        // A repeated call while signed in or still signing in is dropped, and its callback is
        // never invoked.
        if (Authenticated || mAuthenticating)
        {
            Debug.LogWarning("Ignoring repeated call to Authenticate().");
            return;
        }

        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = false;
        GooglePlayGames.BasicApi.PlayGamesClientConfiguration config =
            new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
            // Enable SavedGame support
            .EnableSavedGames()
            .Build();
        // The platform must be configured and activated before Social.localUser is used, so that
        // authentication goes through Play Games.
        GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
        // Activate the Google Play Games platform
        GooglePlayGames.PlayGamesPlatform.Activate();

        mAuthenticating = true;
        Social.localUser.Authenticate((bool _success) =>
        {
            mAuthenticating = false;
            if (_callback != null)
            {
                _callback(_success);
            }
        });
    }

    public static void SignOut()
    {
        // The cast requires Social.Active to be the Play Games platform, which Authenticate sets
        // through Activate.
        GooglePlayGames.PlayGamesPlatform platform = (GooglePlayGames.PlayGamesPlatform) Social.Active;
        platform.SignOut();
    }

    public static void ReportLeaderboard(string _leaderId, long _score, Action<bool> _callback)
    {
        if (Authenticated)
        {
            // The callback receives the outcome of the score report from the Social API.
            Social.ReportScore(_score, _leaderId, _callback);
        }
        else if (_callback != null)
        {
            _callback(false);
        }
    }

    public static void ShowLeaderboardUI()
    {
        if (Authenticated)
        {
            Social.ShowLeaderboardUI();
        }
    }

    public static void UnlockAchievement(string _achId, Action<bool> _callback)
    {
        if (Authenticated)
        {
            if (mAchList.ContainsKey(_achId) && mAchList[_achId])
            {
                if (_callback != null)
                {
                    _callback(true);
                }
            }
            else
            {
                // Progress 100 means fully unlocked; a failed report stores false, so the next
                // call tries again.
                Social.ReportProgress(_achId, 100, delegate(bool _ret)
                {
                    mAchList[_achId] = _ret;
                    if (_callback != null)
                    {
                        _callback(_ret);
                    }
                });
            }
        }
        else if (_callback != null)
        {
            _callback(false);
        }
    }

    public static void IncrementAchievement(string _achId, int _steps, Action<bool> _callback)
    {
        if (Authenticated)
        {
            if (mAchList.ContainsKey(_achId) && mAchList[_achId])
            {
                if (_callback != null)
                {
                    _callback(true);
                }
            }
            else
            {
                // Each call adds its steps; only an unlock marks the id as done.
                GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement(_achId, _steps, delegate(bool _ret)
                {
                    if (_callback != null)
                    {
                        _callback(_ret);
                    }
                });
            }
        }
        else if (_callback != null)
        {
            _callback(false);
        }
    }

    public static void ShowAchievements()
    {
        if (Authenticated)
        {
            Social.ShowAchievementsUI();
        }
    }

    private static bool mSaving = false;
    private static Action<byte[]> mLoadCallback = null;
    private static Action<bool> mSaveCallback = null;
}
