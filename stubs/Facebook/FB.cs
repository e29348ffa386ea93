// Stand-in for the Facebook SDK: Init marks it ready and calls back; Login answers not logged in
// unless a test lets it succeed; a logged-in API call to "me/photos" keeps the posted image.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook
{
    public enum HttpMethod { GET, POST, DELETE }

    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool _isGameShown);
    public delegate void FacebookDelegate(FBResult _result);

    public class FBResult
    {
        public string Error;
    }

    public static class FB
    {
        private static bool sLoginAllowed;
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }
        public static readonly List<byte[]> PostedImages = new List<byte[]>();

        // For tests only: the next logins succeed.
        public static void LetLoginSucceed() { sLoginAllowed = true; }

        /// <summary>
        /// Calls _onInit at once and ignores _onHideUnity and _authResponse, unlike the Facebook
        /// SDK, which initialises asynchronously.
        /// </summary>
        public static void Init(InitDelegate _onInit, HideUnityDelegate _onHideUnity, string _authResponse)
        {
            IsInitialized = true;
            Debug.Log("FB.Init");
            _onInit();
        }

        public static void Login(string _scope, FacebookDelegate _callback)
        {
            IsLoggedIn = sLoginAllowed;
            Debug.Log("FB.Login " + _scope + (IsLoggedIn ? ": logged in" : ": not logged in"));
            FBResult r = new FBResult();
            r.Error = IsLoggedIn ? null : "not logged in";
            _callback(r);
        }

        /// <summary>
        /// Sends nothing; only a logged-in image POST to me/photos succeeds, unlike the SDK, which
        /// sends any Graph API request.
        /// </summary>
        public static void API(string _query, HttpMethod _method, FacebookDelegate _callback, WWWForm _form)
        {
            FBResult r = new FBResult();
            if (!IsLoggedIn)
            {
                r.Error = "not logged in";
            }
            else if (_query == "me/photos" && _method == HttpMethod.POST && _form != null && _form.mBinary.ContainsKey("image"))
            {
                PostedImages.Add(_form.mBinary["image"]);
            }
            else
            {
                r.Error = "unsupported request " + _method + " " + _query;
            }
            Debug.Log("FB.API " + _method + " " + _query + (r.Error == null ? "" : ": " + r.Error));
            _callback(r);
        }
    }
}
