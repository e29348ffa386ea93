// Stand-in for Unity's built-in components and assets that the scripts use: Camera, Animator, 2D
// colliders and bodies, Renderer, audio, text, Texture2D and WWWForm. Plain: no rendering, no sound.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    // Orthographic: the screen is 640 x 1136 pixels at 100 pixels a unit, centred on the camera; a
    // tk2dCamera.ZoomFactor on the same object scales it.
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (Component c in Engine.sComps)
                {
                    Camera cam = c as Camera;
                    if (cam != null && cam.mEnabled && cam.gameObject.tag == "MainCamera" && cam.gameObject.activeInHierarchy) { return cam; }
                }
                return null;
            }
        }

        private float PixelsPerUnit
        {
            get
            {
                tk2dCamera tk = GetComponent<tk2dCamera>();
                // The scale is fixed at 100 pixels a unit, times the zoom, and the camera's
                // rotation is not applied; Unity's orthographic camera derives the scale from
                // orthographicSize and the screen height and does take its rotation into account.
                return 100f * (tk != null ? tk.ZoomFactor : 1f);
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 _p)
        {
            Vector3 pos = transform.position;
            float ppu = PixelsPerUnit;
            return new Vector3(pos.x + (_p.x - Screen.width * 0.5f) / ppu, pos.y + (_p.y - Screen.height * 0.5f) / ppu, pos.z + _p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 _p)
        {
            Vector3 pos = transform.position;
            float ppu = PixelsPerUnit;
            return new Vector3((_p.x - pos.x) * ppu + Screen.width * 0.5f, (_p.y - pos.y) * ppu + Screen.height * 0.5f, _p.z - pos.z);
        }
    }

    // Enabling it, activating its object or Play starts a clip; after 0.5 s of scaled time it sends
    // the OnComplete animation event to its own object, once per start.
    public class Animator : Behaviour
    {
        private const float CLIP_LENGTH = 0.5f;
        public float speed = 1f;
        [NonSerialized] private float mLeft = -1f;

        private void OnEnable() { mLeft = CLIP_LENGTH; }

        public void Play(string _state) { mLeft = CLIP_LENGTH; }
        public void Play(string _state, int _layer, float _normalizedTime) { mLeft = CLIP_LENGTH; }

        internal void Tick()
        {
            if (mLeft < 0f) { return; }
            // Tick ignores speed; in Unity, Animator.speed scales how fast the clip plays.
            mLeft -= Time.deltaTime;
            if (mLeft <= 0f)
            {
                mLeft = -1f;
                Engine.Send(gameObject, "OnComplete", null, false);
            }
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity = Vector2.zero;
        public bool isKinematic;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;

        // The body on this object or above it.
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D rb = t.GetComponent<Rigidbody2D>();
                    if (rb != null) { return rb; }
                }
                return null;
            }
        }

        // World centre and half extents (x, y); a circle's radius is in halfSize.x.
        internal abstract void Bounds(out Vector2 _centre, out Vector2 _halfSize);
        internal abstract bool IsCircle { get; }

        internal Vector2 World(Vector2 _offset)
        {
            Vector3 s = transform.lossyScale;
            Vector3 p = transform.position;
            return new Vector2(p.x + _offset.x * s.x, p.y + _offset.y * s.y);
        }

        internal bool Contains(float _x, float _y)
        {
            Vector2 c, h;
            Bounds(out c, out h);
            if (IsCircle) { return (new Vector2(_x, _y) - c).magnitude <= h.x; }
            return Math.Abs(_x - c.x) <= h.x && Math.Abs(_y - c.y) <= h.y;
        }

        internal bool Overlaps(Collider2D _o)
        {
            Vector2 c1, h1, c2, h2;
            Bounds(out c1, out h1);
            _o.Bounds(out c2, out h2);
            if (IsCircle && _o.IsCircle) { return (c1 - c2).magnitude < h1.x + h2.x; }
            if (!IsCircle && !_o.IsCircle) { return Math.Abs(c1.x - c2.x) < h1.x + h2.x && Math.Abs(c1.y - c2.y) < h1.y + h2.y; }
            Vector2 cc = IsCircle ? c1 : c2, bc = IsCircle ? c2 : c1, bh = IsCircle ? h2 : h1;
            float r = IsCircle ? h1.x : h2.x;
            Vector2 near = new Vector2(Mathf.Clamp(cc.x, bc.x - bh.x, bc.x + bh.x), Mathf.Clamp(cc.y, bc.y - bh.y, bc.y + bh.y));
            return (cc - near).magnitude < r;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 center = Vector2.zero;

        internal override bool IsCircle { get { return false; } }
        internal override void Bounds(out Vector2 _centre, out Vector2 _halfSize)
        {
            // Rotation is ignored, so a box stays axis-aligned and its offset is only scaled;
            // Unity rotates both with the transform.
            Vector3 s = transform.lossyScale;
            _centre = World(center);
            _halfSize = new Vector2(Math.Abs(size.x * s.x) * 0.5f, Math.Abs(size.y * s.y) * 0.5f);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        public Vector2 center = Vector2.zero;

        internal override bool IsCircle { get { return true; } }
        internal override void Bounds(out Vector2 _centre, out Vector2 _halfSize)
        {
            Vector3 s = transform.lossyScale;
            _centre = World(center);
            _halfSize = new Vector2(radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)), 0f);
        }
    }

    // Seen or not by a camera, as the engine last found it.
    public class Renderer : Component
    {
        public bool castShadows = true;
        public bool receiveShadows = true;
        internal bool mVisible;
    }

    // A silent placeholder clip.
    public class AudioClip : Object
    {
        public float length;
    }

    // Play makes isPlaying true until Stop; nothing is heard.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        /// <summary>
        /// time is never advanced here, while Unity moves it on as the clip plays.
        /// </summary>
        public float time;
        [NonSerialized] private bool mPlaying;

        public bool isPlaying { get { return mPlaying; } }
        public void Play() { mPlaying = true; }
        public void Stop() { mPlaying = false; }
        public void PlayOneShot(AudioClip _clip) { }
    }

    public class AudioListener : Behaviour { }

    public class TextMesh : Component
    {
        public string text = string.Empty;
    }

    public class GUIText : Behaviour
    {
        public string text = string.Empty;
    }

    public enum TextureFormat
    {
        RGB24 = 3,
    }

    public class Texture2D : Object
    {
        private int mWidth, mHeight;
        private byte[] mPixels;

        public Texture2D(int _width, int _height, TextureFormat _format, bool _mipmap)
        {
            mWidth = _width;
            mHeight = _height;
            // Format and mipmap are ignored: every pixel takes three bytes whatever format is
            // asked, where Unity lays pixels out by the given format.
            mPixels = new byte[_width * _height * 3];
        }

        // Reads the screen, which the stand-in leaves blank (black).
        public void ReadPixels(Rect _source, int _destX, int _destY)
        {
            for (int y = 0; y < (int)_source.height && _destY + y < mHeight; y++)
            {
                Array.Clear(mPixels, ((_destY + y) * mWidth + _destX) * 3, Math.Min((int)_source.width, mWidth - _destX) * 3);
            }
        }

        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            for (int y = mHeight - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                raw.Write(mPixels, y * mWidth * 3, mWidth * 3);
            }
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) { raw.Position = 0; raw.CopyTo(zs); }

            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] ihdr = new byte[13];
            BigEndian(ihdr, 0, (uint)mWidth);
            BigEndian(ihdr, 4, (uint)mHeight);
            ihdr[8] = 8;    // bit depth
            ihdr[9] = 2;    // truecolour
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void BigEndian(byte[] _b, int _at, uint _v)
        {
            _b[_at] = (byte)(_v >> 24); _b[_at + 1] = (byte)(_v >> 16); _b[_at + 2] = (byte)(_v >> 8); _b[_at + 3] = (byte)_v;
        }

        private static void Chunk(Stream _s, string _type, byte[] _data)
        {
            byte[] head = new byte[8];
            BigEndian(head, 0, (uint)_data.Length);
            for (int i = 0; i < 4; i++) { head[4 + i] = (byte)_type[i]; }
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + _data.Length; i++)
            {
                crc ^= i < 8 ? head[i] : _data[i - 8];
                for (int k = 0; k < 8; k++) { crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1; }
            }
            byte[] tail = new byte[4];
            BigEndian(tail, 0, ~crc);
            _s.Write(head, 0, 8);
            _s.Write(_data, 0, _data.Length);
            _s.Write(tail, 0, 4);
        }
    }

    public class WWWForm
    {
        public readonly Dictionary<string, byte[]> mBinary = new Dictionary<string, byte[]>();

        /// <summary>
        /// The file name is dropped and a second call for the same field replaces the first;
        /// Unity's form keeps the file name with the data and adds each call as its own field.
        /// </summary>
        public void AddBinaryData(string _field, byte[] _data, string _fileName) { mBinary[_field] = _data; }
    }
}
