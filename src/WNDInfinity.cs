/*
 * Runs the infinity-mode screen between runs. Awake reads GameData to see whether the player just
 * cleared a stage. On every fourth clear count it grants and saves a box reward, and it sets the
 * compass pin and stage digits. Start fades in, and OnStart walks the player down. Update then
 * steps a state machine: after a clear, the pin turns 90 degrees, the number group falls away, an
 * optional box drops, an achievement popup or class-up may show, and it ends in SELECT, where keys
 * unlock. mClearAction, mDropDown, mVel and mRotAngle are reused by several phases, and each phase
 * resets them on entry.
 */
using UnityEngine;
using System.Collections;

public class WNDInfinity : MonoBehaviour
{
    /// <summary>
    /// Phases in the order a cleared run passes through them; a plain visit goes CHAR_IN then
    /// SELECT.
    /// </summary>
    private enum eSTATE {
        NONE,
        CHAR_IN,
        CLEAR_STAGE,
        CLEAR_STAGE_FINISH,
        DROP_BOX,
        SELECT,
        CLASS_UP,
        CHAR_OUT,
    }

    [SerializeField] private tk2dSprite mTitle;
    [SerializeField] private Animator mAnimTitle;
    [SerializeField] private Transform mPlayer;
    private tk2dSpriteAnimator mAnimPlayer;
    [SerializeField] private Transform mCompass;
    /// <summary>
    /// Rest height of the compass; it bobs 0.05 above and below this.
    /// </summary>
    private float mCompassY;
    /// <summary>
    /// 0 while the compass moves up, 1 while it moves down.
    /// </summary>
    private int mCompassState;
    [SerializeField] private Transform mCompassPin;
    /// <summary>
    /// Pin heading in degrees, advanced by 90 for each cleared stage; mRotAngle is the extra turn
    /// during the clear animation and later the box tilt.
    /// </summary>
    private float mAngle;
    private float mRotAngle;
    [SerializeField] private Transform mMazeText;
    [SerializeField] private Transform mGroupNum;
    [SerializeField] private Transform mSubGroupNum;
    [SerializeField] private tk2dSprite[] mNums;

    private eSTATE mState;

    [SerializeField] private Transform mNBox, mRBox, mReward;
    [SerializeField] private tk2dSprite mRewardIcon, mRewardNum;

    private Transform mBox;
    /// <summary>
    /// Gates the per-frame work of the clear, drop and class-up phases; it is set false while a
    /// popup waits for its callback.
    /// </summary>
    private bool mClearAction;
    private bool mIsDropBox;
    /// <summary>
    /// In the number drop, 0 means not started and 1 means falling; in the box drop, it counts
    /// landings.
    /// </summary>
    private int mDropDown;
    private float mVel;
    private float mDelay;

    private bool mIsBack;

    private void Awake()
    {
        int currClass = (int)GameData.TClass;
        // A negative class hides the title sprite.
        if (currClass >= 0) {
            mTitle.SetSprite("dn_"+currClass);
        }
        else {
            mTitle.gameObject.SetActive(false);
        }
        mAnimTitle.gameObject.SetActive(false);
        mAnimTitle.enabled = false;
        mPlayer.gameObject.SetActive(false);

        // The player starts at y 4.5, off the top, and CHAR_IN walks it down to 2.2.
        mPlayer.position = new Vector3(mPlayer.position.x,4.5f,mPlayer.position.z);
        mAnimPlayer = mPlayer.Find("Anim").GetComponent<tk2dSpriteAnimator>();

        mCompassY = mCompass.localPosition.y;
        mCompassState = 0;
        mAngle = 0;
        mRotAngle = 0;

        mIsDropBox = false;
        mReward.gameObject.SetActive(false);

        int currInf = GameData.ClearInf;
        // After a clear, the digits first show ClearInf, which was already incremented when the
        // run finished, and animate to ClearInf+1 later; otherwise the next stage, ClearInf+1,
        // shows at once. Example: ClearInf 3 after a clear shows 3, then 4.
        if (GameData.IsClearStage) {
            GameData.IsClearStage = false;
            mClearAction = true;

            // Walks every achievement value from INFI_CLEAR_50 to INFI_CLEAR_200 inclusive, so
            // that range must stay contiguous in the enum.
            for (int i=(int)AchieveData.eTYPE.INFI_CLEAR_50; i<=(int)AchieveData.eTYPE.INFI_CLEAR_200; i++) {
                if (AchieveData.Check((AchieveData.eTYPE)i)) {
                    AchieveData.Add((AchieveData.eTYPE)i);
                }
            }
            GameData.TClass = GameData.GetTClass();

            // A reward box is granted when ClearInf is a multiple of 4. GetRand(1,100) <= 20 picks
            // the rare box, and a second such roll picks teleports over oil inside either box.
            if (GameData.ClearInf % 4 == 0) {
                mIsDropBox = true;
                if (DRARIRAUtil.GetRand(1, 100) <= 20) {
                    mBox = mRBox;
                    if (DRARIRAUtil.GetRand(1, 100) <= 20) {
                        GameData.Teleport += 2;
                        SetGiftIcon(1, 2);
                    }
                    else {
                        int num = DRARIRAUtil.GetRand(4, 6);
                        GameData.Oil += num;
                        SetGiftIcon(0, num);
                    }
                }
                else {
                    mBox = mNBox;
                    if (DRARIRAUtil.GetRand(1, 100) <= 20) {
                        GameData.Teleport += 1;
                        SetGiftIcon(1, 1);
                    }
                    else {
                        int num = DRARIRAUtil.GetRand(1, 3);
                        GameData.Oil += num;
                        SetGiftIcon(0, num);
                    }
                }
                // The reward is added and saved here, before the box animation shows it.
                GameData.SaveStageItem();
            }
        }
        else {
            currInf++;
        }
        // Example: currInf 2 gives 90 and currInf 5 gives (4*90)%360 = 0. Resetting to identity
        // first makes the Rotate absolute.
        mAngle = ((currInf-1)*90)%360;
        mCompassPin.rotation = Quaternion.identity;
        mCompassPin.Rotate(Vector3.back, 180+mAngle);
        SetStageNum(currInf);

        // Keys stay locked until SetState(SELECT) unlocks them.
        KeyLock.mInst.SetLock(true);
        // If the menu music is already playing, the volumes are shifted instead of the tracks
        // being restarted.
        if (!Sound.IsPlaying(Sound.eSND.MENU_BGM)) {
            Sound.Play(Sound.eSND.TITLE_BGM, 0);
            Sound.Play(Sound.eSND.MENU_BGM, 1f);
        }
        else {
            App.mInst.VolumeDown(Sound.eSND.TITLE_BGM);
            App.mInst.VolumeUp(Sound.eSND.MENU_BGM);
        }

        mIsBack = false;
    }

    private void Start()
    {
        SetState(eSTATE.NONE);
        // Update stays off until the fade finishes and OnStart turns it back on.
        enabled = false;
        CFadeBG.mInst.SetState(CFadeBG.eSTATE.FADE_OUT, Camera.main, OnStart);
    }

    private void Pause()
    {

    }

    private void Resume()
    {

    }

    private void SetEnable(bool _b)
    {
        enabled = _b;
    }


    private void Update()
    {
        // Escape only leaves from SELECT, but in any other state it still ends this frame's
        // update.
        if (enabled && !mIsBack && Input.GetKeyUp(KeyCode.Escape)) {
            if (mState == eSTATE.SELECT) {
                ClickBack();
            }
            return;
        }

        // A zero time scale freezes all the animation below.
        if (Time.timeScale <= 0) {
            return;
        }

        UpdateCompass();

        if (mState == eSTATE.CHAR_IN) {
            Vector3 pos = mPlayer.position;
            // Moves 0.02 per frame, so the walk from 4.5 to 2.2 takes about 115 frames regardless
            // of frame time.
            pos.y -= 0.02f;
            if (pos.y <= 2.2f) {
                pos.y = 2.2f;
                mAnimPlayer.Play("0");
                Sound.Stop(Sound.eSND.WALK);
                if (mClearAction) {
                    SetState(eSTATE.CLEAR_STAGE);
                    Sound.Play(Sound.eSND.INFI_2);
                }
                else {
                    SetState(eSTATE.SELECT);
                }
            }
            mPlayer.position = pos;
        }
        else if (mState == eSTATE.CHAR_OUT) {
            // Walks off the bottom, stopping at -2, while ClickStart's fade runs.
            Vector3 pos = mPlayer.position;
            pos.y -= 0.02f;
            if (pos.y <= -2f) {
                pos.y = -2;
                mAnimPlayer.Play("0");
            }
            mPlayer.position = pos;
        }
        else if (mState == eSTATE.CLEAR_STAGE_FINISH) {
            UpdateStageNum();
        }
        else if (mState == eSTATE.DROP_BOX) {
            UpdateDropBox();
        }
        else if (mState == eSTATE.CLASS_UP && mClearAction) {
            if (mDelay > 0.5f) {
                mClearAction = false;
                transform.localPosition = new Vector3(0, 0, transform.localPosition.z);
                StartCoroutine(StartBreakClass());
            }
            else {
                transform.position = new Vector3(DRARIRAUtil.GetRand(-0.1f, 0.1f), DRARIRAUtil.GetRand(-0.1f, 0.1f), 0);
            }
            mDelay += Time.deltaTime;
        }
    }

    private void UpdateCompass()
    {
        if (mCompassState == 0) {
            // At 0.001 per frame, the first leg up takes 50 frames, and each later full swing
            // takes 100.
            mCompass.localPosition += Vector3.up * 0.001f;
            if (mCompass.localPosition.y >= mCompassY+0.05f) {
                mCompassState = 1;
            }
        }
        else {
            mCompass.localPosition += Vector3.down * 0.001f;
            if (mCompass.localPosition.y <= mCompassY-0.05f) {
                mCompassState = 0;
            }
        }

        mCompassPin.rotation = Quaternion.identity;

        // The pin turns 1 degree per frame for 90 frames. Then mAngle absorbs the turn and the
        // counters are reset for the number drop.
        if (mState == eSTATE.CLEAR_STAGE && mClearAction) {
            mCompassPin.Rotate(Vector3.back, 180+mAngle+mRotAngle);
            mRotAngle++;
            if (mRotAngle >= 90) {
                mAngle += 90f;
                mRotAngle = 0;
                mClearAction = true;
                mDropDown = 0;
                mVel = 0;
                SetState(eSTATE.CLEAR_STAGE_FINISH);
            }
        }
        else {
            // Outside the clear animation, the pin jitters within ±2 degrees of its heading.
            mCompassPin.Rotate(Vector3.back, 180+mAngle+DRARIRAUtil.GetRand(-2f,2f));
        }
    }

    private void OnStart()
    {
        enabled = true;

        mPlayer.gameObject.SetActive(true);
        SetState(eSTATE.CHAR_IN);
    }

    private void ClickBack()
    {
        mIsBack = true;
        CFadeBG.mInst.SetState(CFadeBG.eSTATE.FADE_IN, Camera.main, () => {
            App.SetState(App.eSTATE.TITLE);
        });
    }

    private void ClickStart()
    {
        // Rerolls until the new stage differs from the last one played.
        int rand = GameData.StageInf;
        while (rand == GameData.StageInf) {
            rand = DRARIRAUtil.GetRand(11, 49);
        }
        GameData.StageInf = rand;

        SetState(eSTATE.CHAR_OUT);
        GameData.GameMode = GameData.eGAME_MODE.INFINITY;
        CFadeBG.mInst.SetState(CFadeBG.eSTATE.FADE_IN, Camera.main, () => {
            App.SetState(App.eSTATE.PLAY);
        });
        App.mInst.VolumeDown(Sound.eSND.MENU_BGM);
    }

    private void FinishPopupAchieve()
    {
        // A newly opened class plays the class-up sequence, which reaches SELECT via
        // FinishBreakClass; otherwise SELECT is entered directly.
        if (GameData.IsOpenClass()) {
            KeyLock.mInst.SetLock(true);
            GameData.CloseClass();
            int currClass = (int)GameData.TClass;

            mTitle.gameObject.SetActive(true);
            mTitle.SetSprite("dn_"+currClass);
            mAnimTitle.gameObject.SetActive(true);
            mDelay = 0;
            mClearAction = true;
            Sound.Play(Sound.eSND.STORY_BOMB);
            SetState(eSTATE.CLASS_UP);
        }
        else {
            SetState(eSTATE.SELECT);
        }
    }

    private IEnumerator StartBreakClass()
    {
        yield return new WaitForSeconds(0.1f);
        mAnimTitle.enabled = true;
        mAnimTitle.Play("break class");
    }

    private void FinishBreakClass()
    {
        SetState(eSTATE.SELECT);
    }

    private void SetStageNum(int _num)
    {
        // Clamps to three digits. Example: 42 has len 2, so the maze text sits at -0.41, the group
        // at 1.01, mNums[2] shows 2, mNums[1] shows 4, and mNums[0] is hidden.
        if (_num >= 999) _num = 999;
        
        string str = string.Empty+_num;
        int len = str.Length;

        // Each missing digit shifts the text right and the group left by 0.19 to keep the pair
        // centred.
        mMazeText.localPosition = new Vector3(-0.6f+0.19f*(3-len), 0, 0);
        mGroupNum.localPosition = new Vector3(1.2f-0.19f*(3-len), 0, mGroupNum.localPosition.z);
        mSubGroupNum.localRotation = Quaternion.identity;
        // Resets the colour, rotation and group height left by UpdateStageNum's fall.
        for (int i=0; i<3; i++) {
            mNums[2-i].color = Color.white;
            mNums[2-i].gameObject.SetActive(false);
        }
        for (int i=0; i<len; i++) {
            mNums[2-i].SetSprite("s_n_" + (_num%10));
            mNums[2-i].gameObject.SetActive(true);
            _num /= 10;
        }
    }

    private void UpdateStageNum()
    {
        if (!mClearAction) return;

        // The first frame only plays the sound and seeds the fall speed.
        if (mDropDown == 0) {
            Sound.Play(Sound.eSND.INFI_3);
            mDropDown = 1;
            mVel = 0.0098f;
        }
        else {
            Vector3 pos = mGroupNum.localPosition;
            pos += new Vector3(0, -mVel, 0);
            mGroupNum.localPosition = pos;
            // Speed grows by 0.0098 each frame, so the fall accelerates.
            mVel += 0.0098f;

            // Fades linearly over 4 units. Example: y -2 gives alpha 0.5, and y -4 or lower gives
            // 0.
            float a = 1-(-pos.y/4);
            if (a <= 0) a = 0;
            else if (a >= 1) a = 1;

            for (int i=0; i<3; i++) {
                mNums[i].color = new Color(1,1,1,a);
            }

            // Spins the digits 15 degrees per frame while they fall.
            mSubGroupNum.Rotate(Vector3.back, -15);
            if (pos.y < -4.2f) {
                // Once the group is past -4.2, the digits jump back into place showing the next
                // stage.
                SetStageNum(GameData.ClearInf+1);

                if (mIsDropBox) {
                    SetState(eSTATE.DROP_BOX);
                    InitDropBox();
                }
                else {
                    if (AchieveData.IsOpenPopup()) {
                        mClearAction = false;
                        Vector3 popupPos = Camera.main.transform.position;
                        popupPos.z += 5f;
                        PopupAchieve.mInst.Init(popupPos, FinishPopupAchieve);
                    }
                    else {
                        FinishPopupAchieve();
                    }
                }
            }
        }
    }

    private void InitDropBox()
    {
        Sound.Play(Sound.eSND.INFI_4);
        mBox.gameObject.SetActive(true);
        Vector3 pos = mBox.localPosition;
        // Starts the box high above the screen; UpdateDropBox pulls it down with gravity.
        pos.y = 11.36f;
        mBox.localPosition = pos;
        mDropDown = 0;
        mVel = 0;
        mClearAction = true;
    }

    private void UpdateDropBox()
    {
        if (!mClearAction) return;

        Vector3 pos = mBox.localPosition;
        // After the first landing, the box tilts by 0.5 degrees per frame, up to 15 degrees, in
        // the direction chosen at the last bounce.
        if (mDropDown > 0) {
            mBox.rotation = Quaternion.identity;

            if (mRotAngle < 0) {
                mRotAngle -= 0.5f;
                if (mRotAngle <= -15) mRotAngle = -15;
            }
            else {
                mRotAngle += 0.5f;
                if (mRotAngle >= 15) mRotAngle = 15;
            }

            mBox.Rotate(Vector3.back, mRotAngle);
        }

        // Gravity of 0.0098 per frame is subtracted from the vertical speed.
        mVel -= 0.0098f;
        pos.y += mVel;
        if (pos.y < -4.2f) {
            pos.y = -4.2f;
            if (mDropDown == 0) mDropDown = 1;
            else mDropDown++;
            // Bounce speeds are 0.15, 0.1 and 0.05 after landings 1 to 3; landing 4 gives 0, which
            // ends the drop.
            mVel = 0.2f-mDropDown*0.05f;
            mBox.rotation = Quaternion.identity;

            // A popup or the class-up check runs, and the reward icon pops out of the resting box.
            if (mVel <= 0) {
                if (AchieveData.IsOpenPopup()) {
                    mClearAction = false;
                    Vector3 popupPos = Camera.main.transform.position;
                    popupPos.z += 5f;
                    PopupAchieve.mInst.Init(popupPos, FinishPopupAchieve);
                }
                else {
                    FinishPopupAchieve();
                }
						
				InitGiftIconAni();
            }
            else {
                // Each bounce picks a random tilt direction.
                if (DRARIRAUtil.GetRand(0,1) == 0) {
                    mRotAngle = -0.5f;
                }
                else {
                    mRotAngle = 0.5f;
                }
            }
            Sound.Play(Sound.eSND.INFI_BOX);
        }
        mBox.localPosition = pos;
    }

    private void SetState(eSTATE _state)
    {
        mState = _state;
        // Entering or leaving starts the walk animation and sound.
        if (mState == eSTATE.CHAR_IN || mState == eSTATE.CHAR_OUT) {
            mAnimPlayer.Play("6");
            Sound.Play(Sound.eSND.WALK, 0.3f);
        }
        else if (mState == eSTATE.SELECT) {
            enabled = true;
            KeyLock.mInst.SetLock(false);
        }
    }

    private void SetGiftIcon(int _type, int _num)
    {
        if (_type == 0) {		// oil
            mRewardIcon.SetSprite("achi_oil");
        }
        else {				// tele
            mRewardIcon.SetSprite("achi_tele");
        }
        // The reward count picks a "num_" sprite, so only counts with matching sprites display.
        mRewardNum.SetSprite("num_"+_num);
    }

    private void InitGiftIconAni()
    {
        // The icon starts at 0.1 scale at the box's position, keeping its own depth.
        mReward.localScale = new Vector3(0.1f,0.1f,1);
        mReward.gameObject.SetActive(true);
        Vector3 pos = mBox.position;
        pos.z = mReward.position.z;
        mReward.position = pos;
        StartCoroutine(ShowGiftIcon());

        Sound.Play(Sound.eSND.ITEM);
    }

    private IEnumerator ShowGiftIcon()
    {
        yield return new WaitForEndOfFrame();

        // Grows by 0.1 per frame, restarting itself each frame, until the scale reaches 1.3. It
        // then holds for one second and hides.
        float scale = mReward.localScale.x+0.1f;
        mReward.localScale = new Vector3(scale,scale,1);
        if (scale >= 1.3f) {
            yield return new WaitForSeconds(1f);
            mReward.gameObject.SetActive(false);
        }
        else {
            StartCoroutine(ShowGiftIcon());
        }
    }
}
