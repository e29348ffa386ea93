/*
 * Runs the play-screen HUD: two item buttons (index 0 for oil, 1 for teleport) with their
 * counters, the joystick, the focus sprite, and the key and hammer icons. Awake caches references
 * and depths. Init resets flags, syncs counters from GameData and collapses both buttons until
 * ShowInput pops them out. Using oil starts a 15-second countdown ticked by a once-per-second
 * coroutine. Teleport enters a zoomed target-selection mode, left by a second click through
 * ClearTeleport or by ApplyTeleport, which spends the charge.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UI : MonoBehaviour {
    public static UI mInst = null;
    [SerializeField]
    tk2dCamera mCam;

    public GameObject mKeyIcon;

    public GameObject mHammerIcon;

    [SerializeField]
    Transform[] mItemBtns;

    [SerializeField]
    CNum[] mItemNums;
    
    [SerializeField]
    Transform mJoystick;

    [SerializeField]
    Transform mFocus;

    [SerializeField]
    MzPlayer mPlayer;

    int mOilTime;

    private float mScaleFocus = 1;

    [SerializeField]
    Transform mTimer;

    void Awake()
    {
        mInst = this;

        Vector3 pos = transform.position;
        // Puts the HUD at z 10 and the focus sprite at z 40, fixing their depths.
        pos.z = 10;
        transform.position = pos;

        pos = mFocus.transform.position;
        pos.z = 40;
        mFocus.transform.position = pos;
        mFocus.Find("anim_focus").GetComponent<Animator>().speed = 1.3f;

        // Base focus scale, read once here. UseScaleFocus doubles or restores it, while
        // RescaleFocus overrides the sprite's scale without changing this value.
        mScaleFocus = mFocus.localScale.x;

        mKeyIcon = transform.Find("key").gameObject;
        mHammerIcon = transform.Find("hammer").gameObject;
    }

	// Use this for initialization
	void Start () {
        Init();
	}

    public void Init()
    {
        IsMoveSelect = false;
        IsKeyLock = false;

        mKeyIcon.SetActive(false);
        mHammerIcon.SetActive(false);

        SetItemNum(GameData.Oil, GameData.Teleport);

        for (int i = 0; i < 2; i++)
        {
            // Buttons start at scale 0; ShowInput grows them from there.
            mItemBtns[i].localScale = new Vector3(0, 0, 1);
        }
    }

    public bool IsVisibleKeyIcon {
        get { return mKeyIcon.activeSelf; }
        set { mKeyIcon.SetActive(value); }
    }

    public bool IsVisibleHammerIcon
    {
        get { return mHammerIcon.activeSelf; }
        set { mHammerIcon.SetActive(value); }
    }

    public bool IsMoveSelect { get; set; }

    public bool IsKeyLock { get; set; }

    public bool IsPauseOilTime { get; set; }

    public void ShowInput()
    {
        mStateIcon = 0;
        for (int i = 0; i < 2; i++)
            mItemBtns[i].gameObject.SetActive(true);
        StartCoroutine(UpdateInput());
    }

    public void HideInput()
    {
        mStateIcon = 2;
        StartCoroutine(UpdateInput());
    }

    private int mStateIcon; // 0 : up, 1 : spread, 2 : down

    /// <summary>
    /// Per-frame state machine driven by mStateIcon. It reads the scale of mItemBtns[0] and copies
    /// it to both buttons. Showing grows by 0.1 a frame up to 1.2 (about 12 frames), then settles
    /// by 0.025 a frame to 1 (about 8 frames). Hiding shrinks by 0.1 a frame until 0, then
    /// deactivates both buttons.
    /// </summary>
    IEnumerator UpdateInput()
    {
        yield return new WaitForEndOfFrame();

        if (mStateIcon == 0)
        {
            float val = mItemBtns[0].localScale.x + 0.1f;
            if (val >= 1.2f)
            {
                val = 1.2f;
                mStateIcon = 1;
            }

            for (int i = 0; i < 2; i++)
                mItemBtns[i].localScale = new Vector3(val, val, 1);

            StartCoroutine(UpdateInput());
        }
        else if (mStateIcon == 1)
        {
            float val = mItemBtns[0].localScale.x - 0.025f;
            if (val > 1)
            {
                for (int i = 0; i < 2; i++)
                    mItemBtns[i].localScale = new Vector3(val, val, 1);
                StartCoroutine(UpdateInput());
            }
            else
            {
                for (int i = 0; i < 2; i++)
                    mItemBtns[i].localScale = new Vector3(1, 1, 1);
                StopCoroutine("UpdateInput");
                yield break;
            }
        }
        else {
            float val = mItemBtns[0].localScale.x - 0.1f;
            if (val > 0)
            {
                for (int i = 0; i < 2; i++)
                    mItemBtns[i].localScale = new Vector3(val, val, 1);
                StartCoroutine(UpdateInput());
            }
            else
            {
                for (int i = 0; i < 2; i++)
                {
                    mItemBtns[i].gameObject.SetActive(false);
                    mItemBtns[i].localScale = new Vector3(0, 0, 1);
                }
                StopCoroutine("UpdateInput");
                yield break;
            }
        }
    }

    public void SetVisibleInput(bool _b)
    {
        if(_b)
            ShowInput();
        else
            HideInput();
    }

    public void SetInputLock(bool _b)
    {
        // True locks input: colliders on both buttons and the joystick go off, the joystick is
        // flagged locked and monster movement pauses. False undoes each step.
        bool b = !_b;
        for (int i = 0; i < 2; i++)
        {
            mItemBtns[i].collider2D.enabled = b;
        }
        mJoystick.GetComponent<CJoystick>().IsLock = _b;
        mJoystick.collider2D.enabled = b;
        
        if (_b)
            MonMgr.PauseMove();
        else
            MonMgr.ResumeMove();
    }

    void ClickItem2()
    {
        // Returns while an oil countdown is running, so uses cannot stack. With no oil left, the
        // shop popup opens instead.
        if (GameData.UseOil)
            return;

        if (GameData.Oil <= 0)
        {
            WNDPlay.mInst.ShowPopupShop();
            return;
        }

        GameData.UseOil = true;
        GameData.Oil--;
        GameData.UseOilCnt++;

        WNDPlay.mUseOil = true;
        if (AchieveData.Check(AchieveData.eTYPE.USE_OIL_10))
            AchieveData.Add(AchieveData.eTYPE.USE_OIL_10);
        if (AchieveData.Check(AchieveData.eTYPE.USE_OIL_30))
            AchieveData.Add(AchieveData.eTYPE.USE_OIL_30);
        if (AchieveData.IsOpenPopup())
            WNDPlay.mInst.ShowPopupAchieve();

        GameData.SaveStageItem();

        MzPlayer.mInst.UseOil(true);

        mItemBtns[0].collider2D.enabled = false;

        mItemNums[0].Set(GameData.Oil);

        // Fifteen one-second ticks. Ticks that fall while IsPauseOilTime is set are not counted,
        // so pausing extends the effect.
        mOilTime = 15;
        IsPauseOilTime = false;

        StartCoroutine(UpdateOilTime());
    }

    IEnumerator UpdateOilTime()
    {
        yield return new WaitForSeconds(1);

        if(!IsPauseOilTime)
            --mOilTime;

        if (mOilTime <= 0)
        {
            mOilTime = 0;

            mItemBtns[0].collider2D.enabled = true;

            MzPlayer.mInst.UseOil(false);

            GameData.UseOil = false;

            StopCoroutine("UpdateOilTime");
            yield break;
        }

        // Not expired yet, so it schedules the next one-second tick.
        StartCoroutine(UpdateOilTime());
    }

    void ClickItem3()
    {
        if (GameData.Teleport <= 0)
        {
            WNDPlay.mInst.ShowPopupShop();
            return;
        }

        // A first click, taken only in PLAY state, enters target selection. A click while
        // selecting cancels without spending a teleport.
        if(!IsMoveSelect)
        {
            if (WNDPlay.state == WNDPlay.eSTATE.PLAY)
            {
                // Kinematic, so physics stops moving the player while a tile is picked.
                mPlayer.rigidbody2D.isKinematic = true;

                // 0.667 is about 1 / 1.5, the reciprocal of the camera zoom set below.
                transform.localScale = new Vector3(0.667f, 0.667f, 1);

                IsKeyLock = true;
                IsMoveSelect = true;

                mCam.ZoomFactor = 1.5f;

                CMap.mInst.MakeMoveTileGrid(mPlayer.POS);
                WNDPlay.state = WNDPlay.eSTATE.MOVE_SELECT;

                mItemBtns[0].collider2D.enabled = false;
                mJoystick.collider2D.enabled = false;

            }
        }
        else {
            ClearTeleport();

            WNDPlay.state = WNDPlay.eSTATE.PLAY;
        }
    }

    void ClearTeleport()
    {
        transform.localScale = new Vector3(1, 1, 1);

        IsKeyLock = false;
        IsMoveSelect = false;

        mCam.ZoomFactor = 1;
        CMap.mInst.SetVisibleMoveTileGrid(false);
        // An oil countdown that is still running keeps its button disabled; UpdateOilTime
        // re-enables it when the countdown expires.
        if (!GameData.UseOil)
            mItemBtns[0].collider2D.enabled = true;
        mJoystick.collider2D.enabled = true;
        mPlayer.rigidbody2D.isKinematic = false;
    }

    public void ApplyTeleport()
    {
        // Leaves selection mode first, then spends one charge. At zero charges, the teleport
        // button's collider is switched off.
        ClearTeleport();

        GameData.Teleport--;
        if (GameData.Teleport <= 0)
        {
            mItemBtns[1].collider2D.enabled = false;
        }
            

        GameData.UseTelCnt++;

        WNDPlay.mUseTele = true;
        if (AchieveData.Check(AchieveData.eTYPE.USE_TELEPORT_10))
            AchieveData.Add(AchieveData.eTYPE.USE_TELEPORT_10);
        if (AchieveData.Check(AchieveData.eTYPE.USE_TELEPORT_30))
            AchieveData.Add(AchieveData.eTYPE.USE_TELEPORT_30);
        if (AchieveData.IsOpenPopup())
            WNDPlay.mInst.ShowPopupAchieve();

        GameData.SaveStageItem();

        mItemNums[1].Set(GameData.Teleport);
    }

    public void UseScaleFocus(bool _b)
    {
        if (_b)
            mFocus.localScale = new Vector3(mScaleFocus * 2, mScaleFocus * 2, 1);
        else
            mFocus.localScale = new Vector3(mScaleFocus, mScaleFocus, 1);
    }

    public void RescaleFocus(float _scale)
    {
        mFocus.localScale = new Vector3(_scale, _scale, 1);
    }

    public void InitLimitTime(int _t)
    {
        mTimer.gameObject.SetActive(true);
        // SendMessage calls Init with _t on every component of mTimer's object that defines it.
        mTimer.SendMessage("Init", _t);
    }
    public void SetItemNum(int _oil, int _tele)
    {
        mItemNums[0].Set(_oil);
        mItemNums[1].Set(_tele);
    }
}
