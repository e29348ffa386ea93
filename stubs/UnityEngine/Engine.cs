// Stand-in for the Unity player's runtime: object lifecycle (Awake, OnEnable, Start, the update
// passes), coroutines, messages, touches, 2D physics, renderer visibility, destroys and scene
// loading, run one frame at a time by the Driver.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static bool sBuildingTemplate;
        internal static bool sLoading;
        internal static List<GameObject> sObjects = new List<GameObject>();
        internal static List<Component> sComps = new List<Component>();
        internal static int sFrame;
        internal static string sNextLevel;

        private static List<Coroutine> sRoutines = new List<Coroutine>();
        private static List<Object> sDestroys = new List<Object>();
        private static bool sInEndOfFrame;
        private static HashSet<long> sPairs = new HashSet<long>();
        private static Dictionary<long, Collider2D[]> sPairCols = new Dictionary<long, Collider2D[]>();
        private static Collider2D sTouched;
        private static int sNextId;
        private static Dictionary<(Type, string), MethodInfo[]> sMethods = new Dictionary<(Type, string), MethodInfo[]>();

        //----------------------------------------------------------------
        // creation, waking, activation
        //----------------------------------------------------------------
        internal static Component Create(GameObject _go, Type _type)
        {
            Component c = (Component)Activator.CreateInstance(_type, true);
            c.mGameObject = _go;
            c.mId = ++sNextId;
            _go.mComps.Add(c);
            if (!_go.mTemplate) { sComps.Add(c); }
            return c;
        }

        internal static void Wake(Component _c)
        {
            GameObject go = _c.gameObject;
            if (go.mTemplate || sLoading || !go.activeInHierarchy) { return; }
            WakeOne(_c);
        }

        private static void WakeOne(Component _c)
        {
            Behaviour b = _c as Behaviour;
            if (b == null || b.mDestroyed) { return; }
            if (!b.mAwoken)
            {
                b.mAwoken = true;
                Call(b, "Awake");
            }
            if (b.mEnabled && !b.mDestroyed && b.gameObject.activeInHierarchy) { Call(b, "OnEnable"); }
        }

        private static void WakeTree(GameObject _go)
        {
            if (_go.mTemplate || _go.mDestroyed || !_go.activeInHierarchy) { return; }
            foreach (Component c in _go.mComps.ToArray()) { WakeOne(c); }
            foreach (Transform t in _go.transform.mChildren.ToArray()) { WakeTree(t.gameObject); }
        }

        private static void SleepTree(GameObject _go)
        {
            foreach (Component c in _go.mComps.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b != null && b.mAwoken && b.mEnabled) { Call(b, "OnDisable"); }
            }
            sRoutines.RemoveAll(r => ReferenceEquals(r.mOwner.gameObject, _go) && (r.mDone = true));
            foreach (Transform t in _go.transform.mChildren.ToArray())
            {
                if (t.gameObject.mActive) { SleepTree(t.gameObject); }
            }
        }

        internal static void OnActiveChanged(GameObject _go, bool _active)
        {
            if (_go.mTemplate || sLoading) { return; }
            if (_active) { WakeTree(_go); }
            else { SleepTree(_go); }
        }

        //----------------------------------------------------------------
        // Instantiate: deep copy, references inside the copy point at the copies
        //----------------------------------------------------------------
        internal static Object Instantiate(Object _original, Vector3? _pos, Quaternion? _rot)
        {
            GameObject src = _original as GameObject;
            if (src == null) { src = ((Component)_original).gameObject; }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            bool loading = sLoading;
            sLoading = true;
            GameObject root = CloneTree(src, null, map);
            foreach (KeyValuePair<Object, Object> kv in map)
            {
                if (kv.Key is Component) { CopyFields(kv.Key, kv.Value, map); }
            }
            root.transform.position = _pos ?? src.transform.position;
            root.transform.rotation = _rot ?? src.transform.rotation;
            root.name = src.name + "(Clone)";
            sLoading = loading;
            if (!sLoading) { WakeTree(root); }
            return map[_original];
        }

        private static GameObject CloneTree(GameObject _src, Transform _parent, Dictionary<Object, Object> _map)
        {
            GameObject g = new GameObject(_src.name);
            g.mActive = _src.mActive;
            g.tag = _src.tag;
            g.isStatic = _src.isStatic;
            _map[_src] = g;
            _map[_src.transform] = g.transform;
            foreach (Component c in _src.mComps)
            {
                if (!(c is Transform) && !c.mDestroyed) { _map[c] = Create(g, c.GetType()); }
            }
            if (_parent != null) { g.transform.Attach(_parent); }
            foreach (Transform t in _src.transform.mChildren)
            {
                if (!t.mDestroyed) { CloneTree(t.gameObject, g.transform, _map); }
            }
            return g;
        }

        // Every public and [SerializeField] field is copied, as Unity serializes them.
        private static void CopyFields(object _src, object _dst, Dictionary<Object, Object> _map)
        {
            for (Type t = _src.GetType(); t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) { continue; }
                    if (!f.IsPublic && f.GetCustomAttribute(typeof(SerializeField)) == null) { continue; }
                    f.SetValue(_dst, MapValue(f.GetValue(_src), _map));
                }
            }
        }

        private static object MapValue(object _v, Dictionary<Object, Object> _map)
        {
            Object o = _v as Object;
            if (o != null) { Object m; return _map.TryGetValue(o, out m) ? m : o; }
            Array a = _v as Array;
            if (a != null)
            {
                Array copy = (Array)a.Clone();
                if (a.Rank == 1)
                {
                    for (int i = 0; i < a.Length; i++) { copy.SetValue(MapValue(a.GetValue(i), _map), i); }
                }
                return copy;
            }
            // A [Serializable] class is copied by value, as Unity serializes it.
            if (_v != null && !(_v is string) && _v.GetType().IsClass && _v.GetType().IsSerializable)
            {
                object copy = Activator.CreateInstance(_v.GetType(), true);
                CopyFields(_v, copy, _map);
                return copy;
            }
            return _v;
        }

        //----------------------------------------------------------------
        // destroy
        //----------------------------------------------------------------
        internal static void Destroy(Object _obj)
        {
            if (_obj == null) { return; }
            if (!sDestroys.Contains(_obj)) { sDestroys.Add(_obj); }
        }

        private static void Kill(GameObject _go)
        {
            _go.mDestroyed = true;
            foreach (Component c in _go.mComps) { c.mDestroyed = true; }
            sRoutines.RemoveAll(r => ReferenceEquals(r.mOwner.gameObject, _go) && (r.mDone = true));
            foreach (Transform t in _go.transform.mChildren.ToArray()) { Kill(t.gameObject); }
            sObjects.Remove(_go);
            sComps.RemoveAll(c => ReferenceEquals(c.mGameObject, _go));
        }

        private static void FlushDestroys()
        {
            while (sDestroys.Count > 0)
            {
                Object o = sDestroys[0];
                sDestroys.RemoveAt(0);
                if (o.mDestroyed) { continue; }
                GameObject go = o as GameObject;
                Component c = o as Component;
                if (go != null)
                {
                    // Destroyed objects and components get OnDisable but never OnDestroy here;
                    // Unity calls OnDestroy on every destroyed MonoBehaviour that had woken.
                    if (go.activeInHierarchy) { SleepTree(go); }
                    go.transform.Detach();
                    Kill(go);
                }
                else if (c != null)
                {
                    Behaviour b = c as Behaviour;
                    if (b != null && b.mAwoken && b.mEnabled && c.gameObject.activeInHierarchy) { Call(b, "OnDisable"); }
                    c.mDestroyed = true;
                    c.gameObject.mComps.Remove(c);
                    sComps.Remove(c);
                    sRoutines.RemoveAll(r => ReferenceEquals(r.mOwner, c) && (r.mDone = true));
                }
                else
                {
                    o.mDestroyed = true;
                }
            }
        }

        //----------------------------------------------------------------
        // scenes
        //----------------------------------------------------------------
        internal static void LoadLevelNow(string _name)
        {
            // Old-scene objects are only marked destroyed: no OnDisable or OnDestroy is called,
            // though Unity calls both for objects a scene load removes.
            foreach (GameObject go in sObjects)
            {
                go.mDestroyed = true;
                foreach (Component c in go.mComps) { c.mDestroyed = true; }
            }
            sObjects.Clear();
            sComps.Clear();
            sRoutines.Clear();
            sDestroys.Clear();
            sPairs.Clear();
            sPairCols.Clear();
            sTouched = null;
            sLoading = true;
            Application.sLevels[_name]();
            sLoading = false;
            foreach (GameObject go in sObjects.ToArray())
            {
                if (go.transform.parent == null) { WakeTree(go); }
            }
        }

        //----------------------------------------------------------------
        // reflection calls and messages
        //----------------------------------------------------------------
        private static MethodInfo[] Methods(Type _type, string _name)
        {
            MethodInfo[] found;
            if (!sMethods.TryGetValue((_type, _name), out found))
            {
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type t = _type; t != null && t != typeof(Object); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == _name && m.GetParameters().Length <= 1 && !m.IsGenericMethod) { list.Add(m); }
                    }
                }
                found = list.ToArray();
                sMethods[(_type, _name)] = found;
            }
            return found;
        }

        private static void Invoke(Component _c, MethodInfo _m, object[] _args)
        {
            try
            {
                IEnumerator r = _m.Invoke(_c, _args) as IEnumerator;
                if (r != null && _c is MonoBehaviour) { StartCoroutine((MonoBehaviour)_c, r); }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void Call(Component _c, string _name)
        {
            foreach (MethodInfo m in Methods(_c.GetType(), _name))
            {
                if (m.GetParameters().Length == 0) { Invoke(_c, m, null); return; }
            }
        }

        // Calls the method on every MonoBehaviour of an active object; one with no parameter
        // ignores the argument.
        internal static void Send(GameObject _go, string _name, object _arg, bool _hasArg)
        {
            if (_go.mTemplate || _go.mDestroyed || !_go.activeInHierarchy) { return; }
            foreach (Component c in _go.mComps.ToArray())
            {
                if (!(c is MonoBehaviour) || c.mDestroyed) { continue; }
                MethodInfo pick = null;
                foreach (MethodInfo m in Methods(c.GetType(), _name))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && (_arg == null ? ps[0].ParameterType.IsValueType : !ps[0].ParameterType.IsInstanceOfType(_arg))) { continue; }
                    if (pick == null || (ps.Length == 1) == _hasArg) { pick = m; }
                }
                if (pick != null) { Invoke(c, pick, pick.GetParameters().Length == 1 ? new object[] { _arg } : null); }
            }
        }

        //----------------------------------------------------------------
        // coroutines
        //----------------------------------------------------------------
        internal static Coroutine StartCoroutine(MonoBehaviour _owner, IEnumerator _routine)
        {
            if (_owner.mDestroyed || !_owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + _owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine();
            c.mOwner = _owner;
            c.mRoutine = _routine;
            Step(c);
            if (!c.mDone) { sRoutines.Add(c); }
            return c;
        }

        private static void Step(Coroutine _c)
        {
            try
            {
                if (!_c.mRoutine.MoveNext()) { _c.mDone = true; return; }
            }
            catch (Exception e)
            {
                _c.mDone = true;
                Debug.LogException(e);
                return;
            }
            _c.mWait = _c.mRoutine.Current;
            _c.mFrame = sFrame + 1;
            WaitForSeconds w = _c.mWait as WaitForSeconds;
            if (w != null) { _c.mUntil = Time.sTime + w.mSeconds - 1e-5; }
            else if (_c.mWait is WaitForEndOfFrame && !sInEndOfFrame) { _c.mFrame = sFrame; }
        }

        private static void RunRoutines(bool _endOfFrame)
        {
            sInEndOfFrame = _endOfFrame;
            foreach (Coroutine c in sRoutines.ToArray())
            {
                if (c.mDone || (c.mWait is WaitForEndOfFrame) != _endOfFrame || sFrame < c.mFrame) { continue; }
                if (c.mWait is WaitForSeconds && Time.sTime < c.mUntil) { continue; }
                Step(c);
            }
            sRoutines.RemoveAll(r => r.mDone);
            sInEndOfFrame = false;
        }

        //----------------------------------------------------------------
        // the frame
        //----------------------------------------------------------------
        private static bool Live(Component _c)
        {
            Behaviour b = _c as Behaviour;
            return !_c.mDestroyed && (b == null || b.mEnabled) && _c.gameObject.activeInHierarchy;
        }

        private static void StartPass()
        {
            foreach (Component c in sComps.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && b.mAwoken && !b.mStarted && Live(b))
                {
                    b.mStarted = true;
                    Call(b, "Start");
                }
            }
        }

        // Behaviours enabled during the pass wait for the next frame, as in Unity.
        private static void UpdatePass(string _name)
        {
            StartPass();
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (Component c in sComps)
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && b.mStarted && Live(b) && Methods(b.GetType(), _name).Length > 0) { list.Add(b); }
            }
            foreach (MonoBehaviour b in list)
            {
                if (Live(b)) { Call(b, _name); }
            }
        }

        internal static void Frame()
        {
            sFrame++;
            Time.Advance();
            Input.BeginFrame();
            // Touch messages come first here, before FixedUpdate; in Unity the OnMouse messages
            // follow the physics step and come just before Update.
            Touch();
            // FixedUpdate and the physics step run exactly once per frame here, where Unity runs
            // them on a fixed timestep, zero or more times a frame.
            UpdatePass("FixedUpdate");
            Physics();
            UpdatePass("Update");
            RunRoutines(false);
            foreach (Component c in sComps.ToArray())
            {
                Animator a = c as Animator;
                if (a != null && Live(a)) { a.Tick(); }
            }
            UpdatePass("LateUpdate");
            Visibility();
            RunRoutines(true);
            // Destroys take effect only after LateUpdate, the visibility pass and end-of-frame
            // coroutines; Unity destroys objects after the update loop but before rendering.
            FlushDestroys();
            if (sNextLevel != null)
            {
                string level = sNextLevel;
                sNextLevel = null;
                LoadLevelNow(level);
            }
        }

        //----------------------------------------------------------------
        // rendering: a renderer is seen while its position is in a live camera's view
        //----------------------------------------------------------------
        private static void Visibility()
        {
            List<Camera> cams = new List<Camera>();
            foreach (Component c in sComps)
            {
                Camera cam = c as Camera;
                if (cam != null && Live(cam)) { cams.Add(cam); }
            }
            foreach (Component c in sComps.ToArray())
            {
                Renderer r = c as Renderer;
                if (r == null || !Live(r)) { continue; }
                // Only the renderer's position is tested against the screen rectangle; Unity tests
                // the renderer's bounds against the view, so an object partly on screen can count
                // as seen there but not here.
                Vector3 pos = r.transform.position;
                bool seen = cams.Exists(cam =>
                {
                    Vector3 p = cam.WorldToScreenPoint(pos);
                    return p.z >= 0f && p.x >= 0f && p.x <= Screen.width && p.y >= 0f && p.y <= Screen.height;
                });
                if (seen != r.mVisible)
                {
                    r.mVisible = seen;
                    Send(r.gameObject, seen ? "OnBecameVisible" : "OnBecameInvisible", null, false);
                }
            }
        }

        //----------------------------------------------------------------
        // touches: the frontmost enabled 2D collider under the point
        //----------------------------------------------------------------
        internal static Collider2D Pick(Vector3 _screen)
        {
            Collider2D best = null;
            float bestZ = float.MaxValue;
            foreach (Component cc in sComps.ToArray())
            {
                Camera cam = cc as Camera;
                if (cam == null || !Live(cam)) { continue; }
                Vector3 w = cam.ScreenToWorldPoint(_screen);
                float camZ = cam.transform.position.z;
                foreach (Component c in sComps)
                {
                    Collider2D col = c as Collider2D;
                    if (col == null || !Live(col)) { continue; }
                    float z = col.transform.position.z;
                    if (z >= camZ && z < bestZ && col.Contains(w.x, w.y)) { best = col; bestZ = z; }
                }
            }
            return best;
        }

        private static void Touch()
        {
            if (Input.sPressed)
            {
                sTouched = Pick(Input.mousePosition);
                if (sTouched != null) { Send(sTouched.gameObject, "OnMouseDown", null, false); }
            }
            else if (Input.sReleased)
            {
                if (sTouched != null && !sTouched.mDestroyed)
                {
                    Collider2D under = Pick(Input.mousePosition);
                    Send(sTouched.gameObject, "OnMouseUp", null, false);
                    if (under == sTouched) { Send(sTouched.gameObject, "OnMouseUpAsButton", null, false); }
                }
                sTouched = null;
            }
            else if (Input.sHeld && sTouched != null && !sTouched.mDestroyed)
            {
                Send(sTouched.gameObject, "OnMouseDrag", null, false);
            }
        }

        //----------------------------------------------------------------
        // physics: moving bodies and trigger enter/exit
        //----------------------------------------------------------------
        private static void Physics()
        {
            List<Collider2D> cols = new List<Collider2D>();
            foreach (Component c in sComps.ToArray())
            {
                Rigidbody2D rb = c as Rigidbody2D;
                if (rb != null && !rb.isKinematic && Live(rb))
                {
                    // Only velocity moves a body: no gravity, drag or mass is applied, whereas a
                    // dynamic Rigidbody2D in Unity falls under gravity by default.
                    rb.transform.position = rb.transform.position + (Vector3)(rb.velocity * Time.deltaTime);
                }
                Collider2D col = c as Collider2D;
                if (col != null && Live(col)) { cols.Add(col); }
            }

            HashSet<long> pairs = new HashSet<long>();
            for (int i = 0; i < cols.Count; i++)
            {
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider2D a = cols[i], b = cols[j];
                    // Only trigger overlaps are found; solid colliders pass through one another
                    // and get no OnCollisionEnter2D, which Unity would send after resolving the
                    // contact.
                    if (!a.isTrigger && !b.isTrigger) { continue; }
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((ra == null && rb == null) || (ra != null && ReferenceEquals(ra, rb))) { continue; }
                    if (!a.Overlaps(b)) { continue; }
                    long key = ((long)Math.Min(a.mId, b.mId) << 32) | (long)Math.Max(a.mId, b.mId);
                    pairs.Add(key);
                    if (!sPairs.Contains(key))
                    {
                        sPairCols[key] = new Collider2D[] { a, b };
                        Trigger("OnTriggerEnter2D", a, b);
                    }
                }
            }
            foreach (long key in sPairs)
            {
                if (pairs.Contains(key)) { continue; }
                Collider2D[] ab = sPairCols[key];
                sPairCols.Remove(key);
                Trigger("OnTriggerExit2D", ab[0], ab[1]);
            }
            sPairs = pairs;
        }

        private static void Trigger(string _msg, Collider2D _a, Collider2D _b)
        {
            for (int i = 0; i < 2; i++)
            {
                Collider2D self = i == 0 ? _a : _b, other = i == 0 ? _b : _a;
                if (self.mDestroyed) { continue; }
                Send(self.gameObject, _msg, other, true);
                Rigidbody2D rb = self.attachedRigidbody;
                if (rb != null && rb.gameObject != self.gameObject) { Send(rb.gameObject, _msg, other, true); }
            }
        }
    }
}
