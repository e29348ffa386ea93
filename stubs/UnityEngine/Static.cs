// Stand-in for Unity's static services: Application, Screen, PlayerPrefs, Input, Time, Debug,
// Resources, Handheld, the yield instructions and the enums the scripts name.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum SystemLanguage { English, Korean, Spanish }
    public enum RuntimePlatform { OSXEditor, WindowsEditor, Android }
    public enum KeyCode { Escape }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Application
    {
        internal static Dictionary<string, Action> sLevels = new Dictionary<string, Action>();

        public static int targetFrameRate = 60;
        public static string persistentDataPath { get; internal set; }
        /// <summary>
        /// Always gives Android here, whatever machine runs the code; Unity reports the platform
        /// actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        // From LANG: ko is Korean, es Spanish, anything else English.
        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = Environment.GetEnvironmentVariable("LANG") ?? string.Empty;
                if (lang.StartsWith("ko")) { return SystemLanguage.Korean; }
                if (lang.StartsWith("es")) { return SystemLanguage.Spanish; }
                return SystemLanguage.English;
            }
        }

        // Registers a scene: the action builds its objects, which wake once it returns.
        public static void AddLevel(string _name, Action _build) { sLevels[_name] = _build; }

        // The scene is replaced at the end of the frame.
        public static void LoadLevel(string _name)
        {
            if (!sLevels.ContainsKey(_name)) { Debug.LogError("Level '" + _name + "' is not registered"); return; }
            Engine.sNextLevel = _name;
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Driver.sQuit = true;
        }

        /// <summary>
        /// Only logs the address; Unity's OpenURL opens it in the device's browser or handler.
        /// </summary>
        public static void OpenURL(string _url) { Debug.Log("Application.OpenURL " + _url); }
    }

    public static class Screen
    {
        public static int width = 640;
        public static int height = 1136;
        public static int sleepTimeout;

        /// <summary>
        /// The full-screen flag is ignored here and only the two size fields change; Unity also
        /// switches the window mode.
        /// </summary>
        public static void SetResolution(int _width, int _height, bool _fullScreen)
        {
            width = _width;
            height = _height;
        }
    }

    // Kept in a file, prefs.txt, in Application.persistentDataPath, written on every change.
    public static class PlayerPrefs
    {
        private static Dictionary<string, int> sInts;

        private static string Path { get { return System.IO.Path.Combine(Application.persistentDataPath, "prefs.txt"); } }

        private static Dictionary<string, int> Ints
        {
            get
            {
                if (sInts == null)
                {
                    sInts = new Dictionary<string, int>();
                    if (File.Exists(Path))
                    {
                        foreach (string line in File.ReadAllLines(Path))
                        {
                            int eq = line.LastIndexOf('=');
                            int v;
                            if (eq > 0 && int.TryParse(line.Substring(eq + 1), out v)) { sInts[line.Substring(0, eq)] = v; }
                        }
                    }
                }
                return sInts;
            }
        }

        public static int GetInt(string _key, int _default)
        {
            int v;
            return Ints.TryGetValue(_key, out v) ? v : _default;
        }

        public static void SetInt(string _key, int _value)
        {
            Ints[_key] = _value;
            Directory.CreateDirectory(Application.persistentDataPath);
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, int> kv in sInts) { lines.Add(kv.Key + "=" + kv.Value); }
            File.WriteAllLines(Path, lines);
        }
    }

    // Fed by the Driver: one touch and the phone's back key.
    public static class Input
    {
        internal static bool sPressed, sReleased, sHeld, sBack;
        private static bool sQueuedPress, sQueuedRelease, sQueuedBack;
        private static Vector3 sQueuedPos;

        public static Vector3 mousePosition { get; private set; }

        /// <summary>
        /// Only the Escape key, the phone's back key, is ever reported here; any other key gives
        /// false, unlike Unity, which tracks every key.
        /// </summary>
        public static bool GetKeyUp(KeyCode _key) { return _key == KeyCode.Escape && sBack; }
        public static bool GetMouseButtonDown(int _button) { return _button == 0 && sPressed; }
        public static bool GetMouseButtonUp(int _button) { return _button == 0 && sReleased; }

        internal static void Queue(Vector3? _pos, bool _press, bool _release, bool _back)
        {
            if (_pos.HasValue) { sQueuedPos = _pos.Value; }
            sQueuedPress |= _press;
            sQueuedRelease |= _release;
            sQueuedBack |= _back;
        }

        internal static void BeginFrame()
        {
            sPressed = sQueuedPress && !sHeld;
            sReleased = !sPressed && sQueuedRelease && sHeld;
            sHeld = (sHeld || sPressed) && !sReleased;
            sBack = sQueuedBack;
            if (sPressed) { sQueuedPress = false; }
            if (sReleased) { sQueuedRelease = false; }
            sQueuedBack = false;
            mousePosition = sQueuedPos;
        }
    }

    // Frames of 1/60 s; deltaTime and time follow timeScale, realtimeSinceStartup does not.
    public static class Time
    {
        public const float FRAME = 1f / 60f;
        internal static double sTime, sRealTime;

        public static float timeScale = 1f;
        public static float deltaTime { get { return FRAME * timeScale; } }
        public static float time { get { return (float)sTime; } }
        public static float realtimeSinceStartup { get { return (float)sRealTime; } }

        internal static void Advance()
        {
            sTime += (double)FRAME * timeScale;
            sRealTime += FRAME;
        }
    }

    public static class Debug
    {
        public static void Log(object _message) { Driver.Print(_message.ToString()); }
        public static void LogWarning(object _message) { Driver.Print("Warning: " + _message); }
        public static void LogError(object _message)
        {
            Driver.Errors.Add(_message.ToString());
            Driver.Print("Error: " + _message);
        }
        public static void LogException(Exception _e) { LogError(_e.ToString()); }
    }

    public static class Resources
    {
        private static Dictionary<string, Func<Object>> sBuilders = new Dictionary<string, Func<Object>>();
        private static Dictionary<string, Object> sLoaded = new Dictionary<string, Object>();

        // Registers an asset: built once, on its first Load, as a template that never wakes.
        public static void Add(string _path, Func<Object> _build) { sBuilders[_path] = _build; }

        public static Object Load(string _path)
        {
            Object o;
            if (sLoaded.TryGetValue(_path, out o)) { return o; }
            Func<Object> build;
            if (!sBuilders.TryGetValue(_path, out build)) { return null; }
            bool was = Engine.sBuildingTemplate;
            Engine.sBuildingTemplate = true;
            try { o = build(); }
            finally { Engine.sBuildingTemplate = was; }
            sLoaded[_path] = o;
            return o;
        }
    }

    public static class Handheld
    {
        /// <summary>
        /// Only writes a log line; Unity makes the device vibrate. The settings test looks for this
        /// line in the Driver's output to see that vibration fired.
        /// </summary>
        public static void Vibrate() { Debug.Log("Handheld.Vibrate"); }
    }

    public sealed class WaitForSeconds
    {
        internal float mSeconds;
        public WaitForSeconds(float _seconds) { mSeconds = _seconds; }
    }

    public sealed class WaitForEndOfFrame { }
}
