// Stand-in for 2D Toolkit's sprites, animator, text mesh and camera: a sprite keeps its name (no
// art) and colour, an animator keeps its clip, frame and playing state.
using System;
using UnityEngine;

public class tk2dSpriteDefinition
{
    public string name;
}

public class tk2dSpriteCollectionData
{
    public string[] spriteNames;
    public Vector2 spriteSize = Vector2.one;
}

[RequireComponent(typeof(Renderer))]
public class tk2dSprite : MonoBehaviour
{
    [SerializeField] private string mSpriteName = string.Empty;
    [SerializeField] private Color mColor = Color.white;
    [SerializeField] private Vector2 mSize = Vector2.one;

    public tk2dSpriteDefinition CurrentSprite
    {
        get
        {
            tk2dSpriteDefinition def = new tk2dSpriteDefinition();
            def.name = mSpriteName;
            return def;
        }
    }

    public Color color { get { return mColor; } set { mColor = value; } }

    public void SetSprite(string _name) { mSpriteName = _name; }

    public void SetSprite(tk2dSpriteCollectionData _collection, int _id)
    {
        mSpriteName = _collection.spriteNames[_id];
        mSize = _collection.spriteSize;
    }

    // Gives the sprite a box collider of its size when it has none.
    public void Build()
    {
        if (GetComponent<BoxCollider2D>() == null) { gameObject.AddComponent<BoxCollider2D>().size = mSize; }
    }
}

public class tk2dSpriteAnimationClip
{
    public string name;
}

public class tk2dSpriteAnimator : MonoBehaviour
{
    [NonSerialized] private tk2dSpriteAnimationClip mClip;
    [NonSerialized] private int mFrame;
    [NonSerialized] private bool mPlaying;

    public tk2dSpriteAnimationClip CurrentClip { get { return mClip; } }
    public int CurrentFrame { get { return mFrame; } }

    public void Play(string _name) { PlayFromFrame(_name, 0); }

    public void PlayFromFrame(string _name, int _frame)
    {
        mClip = new tk2dSpriteAnimationClip();
        mClip.name = _name;
        mFrame = _frame;
        mPlaying = true;
    }

    public void Stop() { mPlaying = false; mFrame = 0; }
    // No frames run, so pausing changes nothing.
    public void Pause() { }
    public void Resume() { }
    public bool IsPlaying(string _name) { return mPlaying && mClip != null && mClip.name == _name; }
}

public class tk2dTextMesh : MonoBehaviour { }

public class tk2dCamera : MonoBehaviour
{
    public float ZoomFactor = 1f;
}
