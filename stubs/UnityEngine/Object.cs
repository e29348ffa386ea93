// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour and
// Transform. The lifecycle behind them (waking, updates, messages, destroys) is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type mType;
        public RequireComponent(Type _type) { mType = _type; }
    }

    public class Object
    {
        private string mName = string.Empty;
        internal bool mDestroyed;

        public virtual string name { get { return mName; } set { mName = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null || a.mDestroyed;
            bool bn = (object)b == null || b.mDestroyed;
            if (an || bn) { return an && bn; }
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return o is Object && this == (Object)o; }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        /// <summary>
        /// Gives only the object's name here, while Unity's Object.ToString also adds the type in
        /// parentheses, as in "Player (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name; }

        public static void Destroy(Object _obj) { Engine.Destroy(_obj); }

        public static Object Instantiate(Object _original) { return Engine.Instantiate(_original, null, null); }
        public static Object Instantiate(Object _original, Vector3 _pos, Quaternion _rot) { return Engine.Instantiate(_original, _pos, _rot); }

        public static Object FindObjectOfType(Type _type)
        {
            // Only components are searched here, so asking for the GameObject type finds nothing,
            // unlike Unity, where FindObjectOfType can return an active GameObject.
            foreach (Component c in Engine.sComps)
            {
                if (_type.IsInstanceOfType(c) && !c.mDestroyed && c.gameObject.activeInHierarchy) { return c; }
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> mComps = new List<Component>();
        internal bool mActive = true;
        internal bool mTemplate;
        public string tag = "Untagged";
        public bool isStatic;
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string _name)
        {
            name = _name;
            mTemplate = Engine.sBuildingTemplate;
            if (!mTemplate) { Engine.sObjects.Add(this); }
            transform = AddComponent<Transform>();
        }

        public bool activeSelf { get { return mActive; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    if (!t.gameObject.mActive) { return false; }
                }
                return true;
            }
        }

        public void SetActive(bool _b)
        {
            if (mActive == _b) { return; }
            bool was = activeInHierarchy;
            mActive = _b;
            if (was != activeInHierarchy) { Engine.OnActiveChanged(this, _b); }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type _type)
        {
            foreach (RequireComponent r in _type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(r.mType) == null) { AddComponent(r.mType); }
            }
            Component c = Engine.Create(this, _type);
            Engine.Wake(c);
            return c;
        }

        public Component GetComponent(Type _type)
        {
            foreach (Component c in mComps)
            {
                if (_type.IsInstanceOfType(c) && !c.mDestroyed) { return c; }
            }
            return null;
        }
        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
        public T[] GetComponents<T>() where T : Component
        {
            List<T> list = new List<T>();
            foreach (Component c in mComps)
            {
                if (c is T && !c.mDestroyed) { list.Add((T)c); }
            }
            return list.ToArray();
        }

        public void SendMessage(string _method) { Engine.Send(this, _method, null, false); }
        public void SendMessage(string _method, object _value) { Engine.Send(this, _method, _value, true); }

        public GUIText guiText { get { return GetComponent<GUIText>(); } }

        public static GameObject Find(string _name)
        {
            // A name that contains '/' is compared as one whole string here, so it matches only an
            // object named exactly that; Unity instead follows such a name down the hierarchy as a
            // path.
            foreach (GameObject g in Engine.sObjects)
            {
                if (g.name == _name && !g.mDestroyed && g.activeInHierarchy) { return g; }
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject mGameObject;
        internal int mId;

        public GameObject gameObject { get { return mGameObject; } }
        public Transform transform { get { return mGameObject.transform; } }
        public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }

        public Component GetComponent(Type _type) { return mGameObject.GetComponent(_type); }
        public T GetComponent<T>() where T : Component { return mGameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() where T : Component { return mGameObject.GetComponents<T>(); }

        public void SendMessage(string _method) { mGameObject.SendMessage(_method); }
        public void SendMessage(string _method, object _value) { mGameObject.SendMessage(_method, _value); }

        // Unity 4's shortcut properties.
        public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
        public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool mEnabled = true;
        [NonSerialized] internal bool mAwoken;
        [NonSerialized] internal bool mStarted;

        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value) { return; }
                mEnabled = value;
                if (mAwoken && !mDestroyed && gameObject.activeInHierarchy) { Engine.Call(this, value ? "OnEnable" : "OnDisable"); }
            }
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour mOwner;
        internal IEnumerator mRoutine;
        internal object mWait;
        internal double mUntil;
        internal int mFrame;
        internal bool mDone;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator _routine) { return Engine.StartCoroutine(this, _routine); }

        // Unity stops here only the coroutines that were started by name; the scripts start theirs
        // from an IEnumerator and end them with yield break, so, as in Unity, this stops none.
        public void StopCoroutine(string _methodName) { }
    }

    public class Transform : Component
    {
        [SerializeField] private Vector3 mLocalPos = Vector3.zero;
        [SerializeField] private Quaternion mLocalRot = Quaternion.identity;
        [SerializeField] private Vector3 mLocalScale = Vector3.one;
        [NonSerialized] private Transform mParent;
        [NonSerialized] internal readonly List<Transform> mChildren = new List<Transform>();

        public Vector3 localPosition { get { return mLocalPos; } set { mLocalPos = value; } }
        public Quaternion localRotation { get { return mLocalRot; } set { mLocalRot = value; } }
        public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }

        public Vector3 lossyScale { get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); } }
        public Quaternion rotation
        {
            get { return mParent == null ? mLocalRot : mParent.rotation * mLocalRot; }
            set { mLocalRot = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
        }
        public Vector3 position
        {
            get { return mParent == null ? mLocalPos : mParent.TransformPoint(mLocalPos); }
            set { mLocalPos = mParent == null ? value : mParent.InverseTransformPoint(value); }
        }

        public Vector3 TransformPoint(Vector3 _p) { return position + rotation * Vector3.Scale(lossyScale, _p); }
        public Vector3 InverseTransformPoint(Vector3 _p)
        {
            Vector3 v = Quaternion.Inverse(rotation) * (_p - position);
            Vector3 s = lossyScale;
            return new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);
        }

        // Setting the parent keeps the world position, rotation and scale, as in Unity.
        public Transform parent
        {
            get { return mParent; }
            set
            {
                Vector3 pos = position, scale = lossyScale;
                Quaternion rot = rotation;
                bool was = gameObject.activeInHierarchy;
                if (mParent != null) { mParent.mChildren.Remove(this); }
                mParent = value;
                if (mParent != null) { mParent.mChildren.Add(this); }
                position = pos;
                rotation = rot;
                Vector3 ps = mParent == null ? Vector3.one : mParent.lossyScale;
                mLocalScale = new Vector3(ps.x == 0f ? 0f : scale.x / ps.x, ps.y == 0f ? 0f : scale.y / ps.y, ps.z == 0f ? 0f : scale.z / ps.z);
                if (was != gameObject.activeInHierarchy) { Engine.OnActiveChanged(gameObject, !was); }
            }
        }

        public int childCount { get { return mChildren.Count; } }
        public Transform GetChild(int _idx) { return mChildren[_idx]; }

        // Looks among the direct children; a path "a/b" goes down one child per part.
        public Transform Find(string _name)
        {
            Transform t = this;
            foreach (string part in _name.Split('/'))
            {
                Transform found = null;
                foreach (Transform c in t.mChildren)
                {
                    if (c.name == part && !c.mDestroyed) { found = c; break; }
                }
                if (found == null) { return null; }
                t = found;
            }
            return t;
        }
        public Transform FindChild(string _name) { return Find(_name); }

        internal void Attach(Transform _parent) { mParent = _parent; _parent.mChildren.Add(this); }
        internal void Detach() { if (mParent != null) { mParent.mChildren.Remove(this); } mParent = null; }

        public void Rotate(Vector3 _axis, float _angle) { mLocalRot = mLocalRot * Quaternion.AngleAxis(_angle, _axis); }
        public void Rotate(Vector3 _euler) { mLocalRot = mLocalRot * Quaternion.Euler(_euler); }
    }
}
