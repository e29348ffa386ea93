// The driver that host/ and tests/ share to play Unity's part: boots the game from scene Start,
// runs frames, and feeds one touch and the phone's back key.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;

namespace UnityEngine
{
    public static class Driver
    {
        internal static bool sQuit;
        public static bool HasQuit { get { return sQuit; } }
        public static readonly List<string> Output = new List<string>();
        public static readonly List<string> Errors = new List<string>();
        public static Action<string> Echo;

        internal static void Print(string _line)
        {
            Output.Add(_line);
            if (Echo != null) { Echo(_line); }
        }

        // Starts the game as a fresh process would: every static of the stand-ins and of the game
        // back to its first value, the assets registered, saves and settings in _dataDir.
        public static void Boot(string _dataDir, Action _register)
        {
            Reset(typeof(Driver).Assembly);
            Reset(_register.Method.DeclaringType.Assembly);
            Output.Clear();
            Errors.Clear();
            sQuit = false;
            Directory.CreateDirectory(_dataDir);
            Application.persistentDataPath = _dataDir;
            _register();
            Engine.LoadLevelNow("Start");
        }

        private static void Reset(Assembly _assembly)
        {
            foreach (Type t in _assembly.GetTypes())
            {
                if (t == typeof(Driver) || t.DeclaringType == typeof(Driver) || t.ContainsGenericParameters || t.IsInterface) { continue; }
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsLiteral && !f.IsInitOnly) { f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null); }
                }
            }
            foreach (Type t in _assembly.GetTypes())
            {
                if (t == typeof(Driver) || t.DeclaringType == typeof(Driver) || t.ContainsGenericParameters || t.TypeInitializer == null) { continue; }
                DynamicMethod dm = new DynamicMethod("cctor", null, Type.EmptyTypes, t.Module, true);
                ILGenerator il = dm.GetILGenerator();
                il.Emit(OpCodes.Call, t.TypeInitializer);
                il.Emit(OpCodes.Ret);
                ((Action)dm.CreateDelegate(typeof(Action)))();
            }
        }

        public static void Frame() { Engine.Frame(); }

        public static void Run(float _seconds)
        {
            for (int i = (int)Math.Round(_seconds / Time.FRAME); i > 0 && !sQuit; i--) { Engine.Frame(); }
        }

        public static void Press(Vector3 _screen) { Input.Queue(_screen, true, false, false); Engine.Frame(); }
        public static void Move(Vector3 _screen) { Input.Queue(_screen, false, false, false); Engine.Frame(); }
        public static void Release() { Input.Queue(null, false, true, false); Engine.Frame(); }
        public static void Back() { Input.Queue(null, false, false, true); Engine.Frame(); }

        // The active object of that name, or PARENT/NAME.
        public static GameObject Find(string _path)
        {
            string[] parts = _path.Split('/');
            foreach (GameObject g in Engine.sObjects.ToArray())
            {
                if (g.mDestroyed || !g.activeInHierarchy) { continue; }
                Transform t = g.transform;
                int i = parts.Length - 1;
                while (i >= 0 && t != null && t.name == parts[i]) { t = t.parent; i--; }
                if (i < 0) { return g; }
            }
            return null;
        }

        public static GameObject[] Roots
        {
            get { return Engine.sObjects.FindAll(g => g.transform.parent == null && !g.mDestroyed).ToArray(); }
        }

        public static Camera ActiveCamera
        {
            get
            {
                foreach (Component c in Engine.sComps.ToArray())
                {
                    Camera cam = c as Camera;
                    if (cam != null && cam.enabled && !cam.mDestroyed && cam.gameObject.activeInHierarchy) { return cam; }
                }
                return null;
            }
        }

        // Where an object is on the screen: its collider's centre, or its position.
        public static Vector3 ScreenOf(GameObject _go)
        {
            Vector3 w = _go.transform.position;
            Collider2D col = _go.GetComponent<Collider2D>();
            if (col != null)
            {
                Vector2 c, h;
                col.Bounds(out c, out h);
                w = new Vector3(c.x, c.y, w.z);
            }
            return ActiveCamera.WorldToScreenPoint(w);
        }

        public static bool Tap(string _path)
        {
            GameObject g = Find(_path);
            if (g == null) { return false; }
            Press(ScreenOf(g));
            Release();
            return true;
        }

        // Touches the object, slides _dx, _dy world units over 8 frames, holds, releases.
        public static bool Drag(string _path, float _dx, float _dy, float _hold)
        {
            GameObject g = Find(_path);
            if (g == null) { return false; }
            Vector3 from = ScreenOf(g);
            Vector3 by = ActiveCamera.WorldToScreenPoint(new Vector3(_dx, _dy, 0f)) - ActiveCamera.WorldToScreenPoint(Vector3.zero);
            Press(from);
            for (int i = 1; i <= 8; i++) { Move(from + by * (i / 8f)); }
            Run(_hold);
            Release();
            return true;
        }
    }
}
