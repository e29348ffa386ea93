using UnityEngine;
using System.Collections;

public class MzPlayer : MonoBehaviour
{
    public Vector3 POS
    {
        get { return mGround.position; }
    }

    private const float mSpeed = 2.0f;
    private static Vector2[] mDirs = new Vector2[]
    {
        new Vector2(0f, 0f),
        new Vector2(0.5f, 0.9f),
        new Vector2(0.9f, 0.5f),
        new Vector2(1f, 0f),
        new Vector2(0.9f, -0.5f),
        new Vector2(0.5f, -0.9f),
        new Vector2(0f, -1f),
        new Vector2(-0.5f, -0.9f),
        new Vector2(-0.9f, -0.5f),
        new Vector2(-1f, 0f),
        new Vector2(-0.9f, 0.5f),
        new Vector2(-0.5f, 0.9f),
        new Vector2(0f, 1f),
    };
    private static Vector3[] mFireLocalPos = new Vector3[]
    {
        new Vector3(-0.16f, 0.50f, 0.1f),
        new Vector3( 0.19f, 0.50f, 0.1f),
        new Vector3( 0.20f, 0.485f, 0.1f),
        new Vector3( 0.17f, 0.45f, 0.1f),
        new Vector3(-0.02f, 0.485f, -0.1f),
        new Vector3(-0.03f, 0.485f, -0.1f),

        new Vector3(-0.16f, 0.50f, 0.1f),
        new Vector3(-0.15f, 0.54f, 0.1f),
        new Vector3(-0.135f, 0.54f, 0.1f),
        new Vector3(-0.11f, 0.56f, 0.1f),
        new Vector3( 0.10f, 0.56f, 0.1f),
        new Vector3( 0.12f, 0.56f, 0.1f),
        new Vector3( 0.185f, 0.55f, 0.1f),
    };

    private tk2dSpriteAnimator mAnim;
    [SerializeField] private Transform mShadow;
    private Vector3 mTeleportPos = Vector3.zero;
    public bool mIsTeleport = false;

    private Transform mFire = null;
    private Transform mGround = null;
    public Animator mAnimBubbleKey;
    public Animator mAnimBubbleHammer;
    public bool mIsBubbleOffReady = false;
    private bool mIsStayBubble = false;
    public static MzPlayer mInst = null;
    public Transform[] mCompass;

    private Transform mTrans = null;

    [SerializeField] private Transform mFlame;
    [SerializeField] private Animator mOpenFlame;
    private BoxCollider2D mTCol = null;
    private BoxCollider2D mCol = null;

    public bool mIsHammerPlay = false;

    [SerializeField] private GameObject mTail1;
    [SerializeField] private GameObject mTail2;

    private bool mIsMove = false;

    void Awake()
    {
        mInst = this;

        mTrans = transform;
        Vector3 pos = mTrans.position;
        pos.z = 30f;
        mTrans.position = pos;

        Transform t = transform.Find("Anim");
        mAnim = t.GetComponent<tk2dSpriteAnimator>();
        mAnim.Play("0");
        mAnim.Stop();

        mShadow.position = new Vector3(mShadow.position.x, mShadow.position.y, 79.9f);

        mFire = mTrans.Find("Fire");
        mGround = mTrans.Find("GroundCheck");

        SetDir(Vector2.zero);

        pos = mAnimBubbleKey.transform.position;
        pos.z = 20f;
        mAnimBubbleKey.transform.position = pos;
        mAnimBubbleKey.gameObject.SetActive(false);

        mAnimBubbleHammer.transform.position = pos;
        mAnimBubbleHammer.gameObject.SetActive(false);

        for (int i = 0; i < mCompass.Length; ++i)
        {
            mCompass[i].gameObject.SetActive(false);
        }

        mTCol = GetComponent<BoxCollider2D>();
        mCol = mAnim.GetComponent<BoxCollider2D>();

        mOpenFlame.enabled = false;
        mOpenFlame.gameObject.SetActive(false);

        mTail1.SetActive(true);
        mTail2.SetActive(false);

        UseCompass(true);
    }

    public void Init()
    {
        SetDir(Vector2.zero);

        mAnimBubbleKey.gameObject.SetActive(false);
        mAnimBubbleHammer.gameObject.SetActive(false);

        mOpenFlame.enabled = false;
        mOpenFlame.gameObject.SetActive(false);

        mTail1.SetActive(true);
        mTail2.SetActive(false);

        UseCompass(true);
    }

    void FixedUpdate()
    {
        if (!mIsMove)
        {
            rigidbody2D.velocity = Vector2.zero;
        }
    }

    void LateUpdate()
    {
        Vector3 p = Vector3.zero;
        Vector3 pos = mTrans.position;
        Vector3 tPos = pos + new Vector3(mTCol.center.x, mTCol.center.y, 0f);
        Vector3 cPos = pos + new Vector3(mCol.center.x, mCol.center.y, 0f);

        if (!GameData.HaveKey)
        {
            p = CMap.mInst.KeyPos;
            p.z = 0f;
            pos = tPos;
            pos.z = 0f;
            if (Vector3.Distance(p, pos) <= 0.15f)
            {
                GameData.HaveKey = true;
                Sound.Play(Sound.eSND.ITEM);
                GameObject t = (GameObject)Instantiate(DRARIRAUtil.LoadRes("Anim/get_key"), new Vector3(p.x, p.y, 20f), Quaternion.identity);
                t.name = "get_key";
                Destroy(CMap.mInst.mKey);
            }
        }

        if (!GameData.HaveHammer)
        {
            p = CMap.mInst.HammerPos;
            p.z = 0f;
            pos = tPos;
            pos.z = 0f;
            if (Vector3.Distance(p, pos) <= 0.15f)
            {
                GameData.HaveHammer = true;
                Sound.Play(Sound.eSND.ITEM);
                GameObject t = (GameObject)Instantiate(DRARIRAUtil.LoadRes("Anim/get_hammer"), new Vector3(p.x, p.y, 20f), Quaternion.identity);
                t.name = "get_hammer";
                Destroy(CMap.mInst.mHammer);
            }
        }

        if (!mIsTeleport)
        {
            pos = cPos;
            int i = CMap.mInst.GetCurrWarpPos(pos, out p);
            if (i >= 0)
            {
                p.z = 0f;
                StartWarp(p, CMap.mInst.GetNextWarpPos(i));
            }
        }

        if (mIsBubbleOffReady && !mIsStayBubble)
        {
            mIsBubbleOffReady = false;
            mAnimBubbleHammer.enabled = false;
            mAnimBubbleHammer.gameObject.SetActive(false);
            mAnimBubbleKey.enabled = false;
            mAnimBubbleKey.gameObject.SetActive(false);
        }

        pos = cPos;
        p = CMap.mInst.ExitGatePos;
        Vector2 dir = DRARIRAUtil.GetLookAt(new Vector2(pos.x, pos.y), new Vector2(p.x, p.y));
        float angle = Vector2.Angle(Vector2.right, dir);
        mCompass[1].rotation = Quaternion.identity;
        if (pos.y < p.y)
        {
            mCompass[1].Rotate(Vector3.forward, 90f + angle);
        }
        else
        {
            mCompass[1].Rotate(Vector3.forward, 90f - angle);
        }
    }

    public void SetDir(Vector2 _dir)
    {
        SetDir(_dir, 1f);
    }

    public void SetDir(Vector2 _dir, float _rate)
    {
        int i = 0;
        if (_rate >= 1f)
        {
            _rate = 1f;
        }
        if (_dir != Vector2.zero)
        {
            float a = Vector2.Angle(Vector2.up, _dir);
            if (a < 15f)
            {
                i = 12;
            }
            else if (a < 45f)
            {
                if (_dir.x < 0f)
                    i = 11;
                else
                    i = 1;
            }
            else if (a < 75f)
            {
                if (_dir.x < 0f)
                    i = 10;
                else
                    i = 2;
            }
            else if (a < 105f)
            {
                if (_dir.x < 0f)
                    i = 9;
                else
                    i = 3;
            }
            else if (a < 135f)
            {
                if (_dir.x < 0f)
                    i = 8;
                else
                    i = 4;
            }
            else if(a < 165f)
            {
                if (_dir.x < 0f)
                    i = 7;
                else
                    i = 5;
            }
            else
            {
                i = 6;
            }
        }

        #if UNITY_IPHONE || UNITY_ANDROID
        // Movement 'Touch'
        rigidbody2D.velocity = mDirs[i] * mSpeed * _rate;
        #else
        // Movement 'Keyboard'
        rigidbody2D.velocity = mDirs[i] * mSpeed * _rate;
        #endif

        string s = string.Empty + i;
        int n = mAnim.CurrentFrame;
        if (s != mAnim.CurrentClip.name)
        {
            mAnim.PlayFromFrame(s, n);
        }
        else
        {
            if (!mAnim.IsPlaying(s))
                mAnim.PlayFromFrame(s, n);
        }

        Vector3 v = mFireLocalPos[i];
        v.y -= 0.01f;
        mFire.localPosition = v;

        if (i > 0)
        {
            mIsMove = true;
            rigidbody2D.isKinematic = false;
            if (!Sound.IsPlaying(Sound.eSND.WALK))
            {
                Sound.Play(Sound.eSND.WALK, 0.2f);
            }
        }
        else
        {
            mIsMove = false;
            Sound.Stop(Sound.eSND.WALK);
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        string sName = other.gameObject.name;
        GameObject obj = null;
        Vector3 p = other.gameObject.transform.position;
        if (sName.IndexOf("cbox") >= 0)
        {
            Destroy(other.gameObject);
            StartCoroutine(GetCollection());
        }
        else if (sName.IndexOf("rock") >= 0)
        {
            if (GameData.HaveHammer)
            {
                mIsBubbleOffReady = false;
                mAnimBubbleHammer.enabled = false;
                mAnimBubbleHammer.gameObject.SetActive(false);

                if (!mIsHammerPlay)
                {
                    mIsHammerPlay = true;
                    p = other.gameObject.transform.position;
                    Destroy(other.gameObject);
                    Pause();
                    if (p.y >= mTrans.position.y)
                    {
                        WNDPlay.mInst.mIsBackStone = true;
                    }
                    else
                    {
                        WNDPlay.mInst.mIsBackStone = false;
                    }
                    WNDPlay.mInst.PlayStoneEff1(p);
                    UI.mInst.SetInputLock(true);
                }
            }
            else
            {
                mIsBubbleOffReady = false;
                mIsStayBubble = true;
                mAnimBubbleHammer.enabled = true;
                mAnimBubbleHammer.gameObject.SetActive(true);
                mAnimBubbleHammer.Play("needhammer", 0, -0.1f);
            }
        }
        else if (sName == "gate0")
        {
            if (!WNDPlay.mIsClear)
            {
                SetDir(Vector2.zero);
                UI.mInst.SetInputLock(true);
                WNDPlay.mInst.GoNext();
            }
        }
        else if (sName == "gate2")
        {
            if (GameData.HaveKey)
            {
                if (!CMap.mInst.IsOpenGate())
                {
                    SetDir(Vector2.zero);
                    UI.mInst.SetInputLock(true);
                    CMap.mInst.OpenGate();
                    p = CMap.mInst.ExitGatePos;
                    obj = (GameObject)Instantiate(DRARIRAUtil.LoadRes("Anim/open door"), new Vector3(p.x, p.y, 20f), Quaternion.identity);
                    obj.name = "open door";
                    WNDPlay.mIsClear = true;
                    WNDPlay.mIsPopup = true;
                    if (WNDPlay.mIsTimeAttack)
                    {
                        CTimer.mInst.StopTimer();
                    }
                    Sound.Play(Sound.eSND.OPENDOOR);
                }
            }
            else
            {
                mIsBubbleOffReady = false;
                mIsStayBubble = true;
                mAnimBubbleKey.enabled = true;
                mAnimBubbleKey.gameObject.SetActive(true);
                mAnimBubbleKey.Play("needkey", 0, -0.1f);
            }
        }
        else if (sName.IndexOf("mon") >= 0)
        {
            other.SendMessage("StopMove");
            WNDPlay.mInst.GameOver(1);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        string sName = other.gameObject.name;
        Vector3 p = Vector3.zero;
        if (sName.IndexOf("rock") >= 0)
        {
            mIsStayBubble = false;
        }
        else if (sName.IndexOf("gate") >= 0)
        {
            mIsStayBubble = false;
        }
        else if (sName.IndexOf("red") >= 0 || sName.IndexOf("blue") >= 0 || sName.IndexOf("purple") >= 0)
        {
            p = other.gameObject.transform.position;
            if (DRARIRAUtil.IsInRect(mTeleportPos.x - 0.18f, mTeleportPos.y - 0.18f, 0.36f, 0.36f, p.x - 0.18f, p.y - 0.18f, 0.36f, 0.36f))
            {
                mIsTeleport = false;
                mTeleportPos = Vector3.zero;
            }
        }
    }

    public void SetPos(Vector3 _pos)
    {
        _pos.y += 0.115f;
        _pos.z = transform.position.z;
        transform.position = _pos;
    }

    public void StartWarp(Vector3 _start, Vector3 _end)
    {
        mIsTeleport = true;
        WNDPlay.mInst.PlayWarpEff(_start);
        SetDir(Vector2.zero);
        rigidbody2D.isKinematic = true;
        gameObject.SetActive(false);
        mTeleportPos = _end;
        UI.mInst.SetInputLock(true);
    }

    public void FinishWarp()
    {
        gameObject.SetActive(true);
        SetPos(mTeleportPos);
        WNDPlay.mInst.PlayWarpEff(mTeleportPos);
    }

    private void Pause()
    {
        rigidbody2D.velocity = Vector2.zero;
        mAnim.Stop();
        Sound.Stop(Sound.eSND.WALK);
    }

    public void UseCompass(bool _b)
    {
        for (int i = 0; i < mCompass.Length; ++i)
        {
            mCompass[i].gameObject.SetActive(_b);
        }
    }

    public void UseOil(bool _b)
    {
        mOpenFlame.enabled = true;
        mOpenFlame.gameObject.SetActive(true);
        if (_b)
        {
            mOpenFlame.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
            mFlame.localScale = new Vector3(0.4f, 0.4f, 1f);
            mFlame.localPosition = new Vector3(0f, 0.34f, mFlame.localPosition.z);
            mTail1.SetActive(false);
            mTail2.SetActive(true);
            Sound.Play(Sound.eSND.OIL1);
        }
        else
        {
            mOpenFlame.transform.localScale = new Vector3(0.2f, 0.2f, 1f);
            mFlame.localScale = new Vector3(0.2f, 0.2f, 1f);
            mFlame.localPosition = new Vector3(0f, 0f, mFlame.localPosition.z);
            mTail1.SetActive(true);
            mTail2.SetActive(false);
            Sound.Play(Sound.eSND.OIL2);
        }
        UI.mInst.UseScaleFocus(_b);
    }

    private IEnumerator GetCollection()
    {
        WNDPlay.mIsPopup = true;
        UI.mInst.SetInputLock(true);
        SetDir(Vector2.zero);
        yield return new WaitForEndOfFrame();

        if (WNDPlay.mIsTimeAttack)
        {
            CTimer.mInst.PauseTimer();
        }

        Vector3 cam_pos = WNDPlay.mCam.transform.position;
        cam_pos.z += 5f;
        if (GameData.GameMode == GameData.eGAME_MODE.STORY)
        {
            PopupCollection.mInst.Init(true, GameData.GetCollectionStage(GameData.GameMode, GameData.Stage), cam_pos, ClearCollection);
        }
        else
        {
            PopupCollection.mInst.Init(true, GameData.GetCollectionStage(GameData.GameMode, GameData.StageInf), cam_pos, ClearCollection);
        }
    }

    private void ClearCollection()
    {
        if (WNDPlay.mIsTimeAttack)
        {
            CTimer.mInst.ResumeTimer();
        }
        UI.mInst.SetInputLock(false);
        UI.mInst.SetItemNum(GameData.Oil, GameData.Teleport);
        UI.mInst.SetVisibleInput(true);
        SetDir(Vector2.zero);
        WNDPlay.mIsPopup = false;
    }
}
