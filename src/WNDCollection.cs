/*
 * Drives a menu screen with two tabs: a grid of collection items and a scrolling list of
 * achievements. After a short lamp flicker intro, Update handles the Escape key, bobs the "new"
 * markers, and runs drag, fling and snap-back scrolling for whichever tab mTapIdx selects. The
 * mouse callbacks feed that scrolling through shared fields (mIsPress, mMoveY, mDir, mIsScroll,
 * mIsRepos, mDragLen), and a short tap opens a popup for an owned item or a completed achievement.
 * The achievement tab reuses a fixed pool of rows, and mAIdxs keeps them in on-screen order.
 */
using UnityEngine;
using System.Collections;

public class WNDCollection : MonoBehaviour 
{

    /// <summary>
    /// Number of pooled achievement rows. The list never creates more than this, and it recycles
    /// rows as they scroll out of range.
    /// </summary>
    private const int SHOW_ACHIEVEMENT_LIST_CNT = 8;
    /// <summary>
    /// Local Y of the first row when the list sits at its top resting position. The rows below it
    /// step down by ACHIEVEMENT_OFFSET, so eight rows span 1.0 down to 1.0 - 7*1.3 = -8.1.
    /// </summary>
    private const float ACHIEVEMENT_SY = 1.0f;
    private const float ACHIEVEMENT_OFFSET = 1.3f;

    Vector3 mPrevPos = Vector3.zero;
    Vector3 mClickPos = Vector3.zero;

    [SerializeField] tk2dSprite mBTNMemory;
    [SerializeField] tk2dSprite mBTNAchieve;

    [SerializeField] tk2dSprite mGamma;
    [SerializeField] GameObject mLamp;


    [SerializeField] Transform mScrollAchieve;
    [SerializeField] Transform mScrollCollection;
    [SerializeField] GameObject mDownArrow;

    /// <summary>
    /// Selects the active tab: 0 is the collection grid and 1 is the achievement list. Update,
    /// OnMouseDrag, OnMouseUp and UpdateDownArrow all branch on it.
    /// </summary>
    int mTapIdx = 0;


    /////////////////
    // COLLECTION
    [SerializeField] tk2dSprite mCursor;

    bool mIsPress;
    float mTime;
    /// <summary>
    /// Intro phase: 0 is the lamp flicker, 1 is a pause, 2 fades out the cursor hint, and 3 is
    /// idle. Escape and the marker bobbing only apply from 2 on.
    /// </summary>
    int mState;
    int mLampCnt;

    /// <summary>
    /// Snap-back direction while mIsRepos is set: 1 moves up, -1 moves down, and 0 means not yet
    /// decided.
    /// </summary>
    int mDir;
    float mMoveY;
    float mDelay;
    /// <summary>
    /// Vertical drag distance accumulated since the last press. OnMouseUp uses it to tell a fling
    /// from a tap.
    /// </summary>
    float mDragLen;
    bool mIsScroll;
    bool mIsRepos;

    ////////////
    // Achieve
    [SerializeField] Transform mAchieveText;

    AchieveList[] mAchieveList;
    /// <summary>
    /// Maps on-screen order to pool slots. mAIdxs[0] is the top row and mAIdxs[7] is the bottom
    /// row, and it is rotated when a row wraps to the other end.
    /// </summary>
    int[] mAIdxs;

    [SerializeField] Transform mNewCollection;
    [SerializeField] Transform mNewAchieve;

    Transform[] mCObjs;

    /// <summary>
    /// Per-frame Y steps for the bobbing "new" markers. Their sign flips at each end of the bob
    /// range.
    /// </summary>
    float mNewColY;
    float mNewAchY;

    bool mIsBack = false;

    string mStrLanguage = "_en";

    void Awake()
    {
        // Picks the suffix for the localized button sprite names. Anything other than Korean or
        // Spanish uses the English suffix.
        mStrLanguage = "_en";

        SystemLanguage lang = Application.systemLanguage;
        if (lang == SystemLanguage.Korean)
        {
            mStrLanguage = "_ko";
        }
        else if (lang == SystemLanguage.Spanish)
        {
            mStrLanguage = "_es";
        }

        // Both inits must run before Update, because Update and UpdateDownArrow index mAchieveList
        // and mAIdxs.
        Collection_Init();
        Achieve_Init();

        mIsPress = false;
        mPrevPos = Vector3.zero;
        mTime    = 0.0f;
        mState   = 0;
        mLampCnt = 0;

        mDir = 0;
        mMoveY = 0.0f;
        mDelay = 0.0f;
        mIsScroll = false;

        mCursor.gameObject.SetActive(false);

        // Starts the screen fully black under mGamma. The lamp stays hidden and its collider stays
        // off until state 1 ends.
        mGamma.gameObject.SetActive(true);
        mGamma.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
        mGamma.color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
        mLamp.SetActive(false);
        mLamp.GetComponent<BoxCollider2D>().enabled = false;

        mTapIdx = 0;

        mNewAchieve.gameObject.SetActive(GameData.IsNewAchieve);
        mNewCollection.gameObject.SetActive(GameData.IsNewCollection);

        mBTNMemory.SetSprite("collec_button_on" + mStrLanguage);
        mBTNAchieve.SetSprite("achi_button" + mStrLanguage);

        mNewColY = 0.001f;
        mNewAchY = 0.001f;
        mIsBack  = false;

        // Calls KeyLock.mInst.SetLock(true) here, and the call with false comes at the end of
        // state 1 in Update.
        KeyLock.mInst.SetLock(true);
    }

    void Resume()
    {
        
    }

    void SetEnable(bool _b)
    {
        enabled = _b;
    }

    void Update() 
	{
        // Escape is checked before the timeScale test, so it still works while time is paused.
        // mIsBack stops a second fade from starting.
        if (enabled && mState >= 2 && !mIsBack)
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                ClickBack();
                return;
            }
        }
        if (Time.timeScale <= 0.0f)
        {
            return;
        }

        // Each 0.05 s the lamp toggles and the overlay alpha switches between 1.0 and 0.8. After
        // 10 toggles (about 0.5 s) the lamp is forced off and state 1 begins.
        if (mState == 0)
        {
            mTime += Time.deltaTime;
            if (mTime >= 0.05f)
            {
                ++mLampCnt;
                mTime = 0.0f;
                if (mLamp.activeSelf)
                {
                    mGamma.color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
                    mLamp.SetActive(false);
                }
                else
                {
                    mGamma.color = new Color(0.0f, 0.0f, 0.0f, 0.8f);
                    mLamp.SetActive(true);
                }
            }

            if (mLampCnt >= 10)
            {
                mGamma.color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
                mLamp.SetActive(false);
                mTime = 0.0f;
                mState = 1;
            }
            return;
        }

	    // Waits 0.5 s, then removes the overlay, shows the lamp with its collider on, and shows
	    // the cursor hint.
	    if (mState == 1)
        {
            mTime += Time.deltaTime;
            if (mTime > 0.5f)
            {
                mGamma.gameObject.SetActive(false);
                mLamp.SetActive(true);
                mLamp.GetComponent<BoxCollider2D>().enabled = true;
                mCursor.gameObject.SetActive(true);
                mState = 2;
                mTime = 0.0f;

                KeyLock.mInst.SetLock(false);
            }
            return;
        }

	    if (mState == 2)
        {
            // Fades the cursor alpha linearly over 3 s. For example, at mTime 1.5 the alpha is
            // 0.5. Unlike the earlier states, this block does not return, so scrolling still runs
            // during the fade.
            float c = 1.0f - (mTime / 3.0f);
            if (c < 0.0f)
            {
                c = 0.0f;
            }

            mCursor.color = new Color(1.0f, 1.0f, 1.0f, c);
            mTime += Time.deltaTime;
            if (c <= 0.0f)
            {
                mTime = 0.0f;
                mCursor.gameObject.SetActive(false);
                mState = 3;
            }
	    }

	    if (mState >= 2)
        {
            Vector3 v = Vector3.zero;
            // Moves each "new" marker 0.001 per frame between 0.12 and 0.18 (collection) or 0.27
            // and 0.33 (achievement), reversing at the limits.
            if (GameData.IsNewCollection)
            {
                v = mNewCollection.localPosition;
                v.y += mNewColY;
                if (v.y >= 0.18f)
                {
                    v.y = 0.18f;
                    mNewColY = -0.001f;
                }
                else if (v.y <= 0.12f)
                {
                    v.y = 0.12f;
                    mNewColY = 0.001f;
                }
                mNewCollection.localPosition = v;
            }
            if (GameData.IsNewAchieve)
            {
                v = mNewAchieve.localPosition;
                v.y += mNewAchY;
                if (v.y >= 0.33f)
                {
                    v.y = 0.33f;
                    mNewAchY = -0.001f;
                }
                else if (v.y <= 0.27f)
                {
                    v.y = 0.27f;
                    mNewAchY = 0.001f;
                }
                mNewAchieve.localPosition = v;
            }
        }
        // While a finger is held, OnMouseDrag moves the content directly, so Update does nothing
        // here.
        if (mIsPress)
        {
        }
	    else if (mIsScroll)
        {
            if (mTapIdx == 0)
            {
                // Collection
                Vector3 v = mScrollCollection.position;
                // Fling motion for the grid. It is clamped to the -1.0 to 8.7 band, and hitting
                // either end stops the fling at once.
                v.y += mMoveY;
                if (v.y <= -1.0f)
                {
                    v = new Vector3(v.x, -1.0f, v.z);
                    mIsScroll = false;
                    mMoveY = 0.0f;
                    mDir = 0;
                }
                else if (v.y >= 8.7f)
                {
                    v = new Vector3(v.x, 8.7f, v.z);
                    mIsScroll = false;
                    mMoveY = 0.0f;
                    mDir = 0;
                }

                mScrollCollection.position = v;
            }
            else
            {
                // Achievement
                Achieve_Drag(mMoveY);
            }

            // Friction applied per frame rather than per second. A fling of 1.0 becomes 0.95, then
            // 0.9025, and so on, until it drops below 0.0001 and hands off to snap-back.
            mMoveY *= 0.95f;
            
            if (Mathf.Abs(mMoveY) < 0.0001f)
            {
                mIsScroll = false;
                mMoveY    = 0.0f;
                mDir      = 0;
                mIsRepos = true;
            }
        }
	    else if (mIsRepos)
        {
            if (mTapIdx == 0)
            {
                // Collection
                Vector3 v = mScrollCollection.position;
                // The grid may overshoot to the -1.0 to 8.7 band, but it rests within 0.0 to 7.7.
                // The first pass picks a direction, and later frames move 0.05 per frame until the
                // edge is reached.
                if (mDir == 0)
                {
                    if (v.y < 0.0f)
                    {
                        mDir = 1;
                    }
                    else if (v.y > 7.7f)
                    {
                        mDir = -1;
                    }
                    else
                    {
                        mIsRepos = false;
                    }
                }
                else if (mDir == 1)
                {
                    if (v.y < 0.0f)
                    {
                        v.y += 0.05f;
                        if (v.y >= 0.0f)
                        {
                            mIsRepos = false;
                            v = new Vector3(v.x, 0.0f, v.z);
                            mDir = 0;
                        }
                    }
                }
                else if (mDir == -1)
                {
                    if (v.y > 7.7f)
                    {
                        v.y -= 0.05f;
                        if (v.y <= 7.7f)
                        {
                            mIsRepos = false;
                            v = new Vector3(v.x, 7.7f, v.z);
                            mDir = 0;
                        }
                    }
                }

                mScrollCollection.position = v;
            }
            else
            {
                // The achievement list snaps so that the top row rests at ACHIEVEMENT_SY, or so
                // that the bottom row rests at -3.1.
                AchieveList first = mAchieveList[mAIdxs[0]];
                AchieveList last = mAchieveList[mAIdxs[SHOW_ACHIEVEMENT_LIST_CNT - 1]];

                if (mDir == 0)
                {
                    if (first.transform.localPosition.y < ACHIEVEMENT_SY)
                    {
                        mDir = 1;
                    }
                    else if (last.transform.localPosition.y > -3.1f)
                    {
                        mDir = -1;
                    }
                    else
                    {
                        mIsRepos = false;
                    }
                }
                else if (mDir == 1)
                {
                    // When one more 0.05 step would reach the rest line, the whole pool is laid
                    // out exactly from ACHIEVEMENT_SY, which avoids cumulative float drift.
                    if (first.transform.localPosition.y + 0.05f >= ACHIEVEMENT_SY)
                    {
                        mDir = 0;
                        mIsRepos = false;
                        AchieveList_SetPos(ACHIEVEMENT_SY);
                    }
                    else
                    {
                        Achieve_Drag(0.05f);
                    }
                }
                else if (mDir == -1)
                {
                    if (last.transform.localPosition.y - 0.05f <= -3.1f)
                    {
                        mDir = 0;
                        mIsRepos = false;
                        // 5.9999995 - 7*1.3 is about -3.1, so this puts the bottom row exactly on
                        // its rest line.
                        AchieveList_SetPos(5.9999995f);
                    }
                    else
                    {
                        Achieve_Drag(-0.05f);
                    }
                }
            }
        }

        UpdateDownArrow();
    }


    void UpdateDownArrow()
    {
        // Shown by default and hidden only when the content is at its lower end.
        mDownArrow.SetActive(true);
        if (mTapIdx == 0)
        {
            if (mScrollCollection.position.y >= 7.7f)
            {
                mDownArrow.SetActive(false);
            }
        }
        else
        {
            AchieveList first = mAchieveList[mAIdxs[0]];
            AchieveList last = mAchieveList[mAIdxs[SHOW_ACHIEVEMENT_LIST_CNT - 1]];
            // 21 is treated as the highest achievement ID here and in Achieve_Drag. The arrow
            // hides only once that row is in the pool and at or above -3.1.
            int j = 21;

            if (last.mID >= j)
            {
                if (last.transform.localPosition.y >= -3.1f)
                {
                    mDownArrow.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Unity calls these mouse callbacks only when this object has a collider. The press position
    /// is kept in mClickPos so that a tap counts only if the press and the release land in the same
    /// item.
    /// </summary>
    void OnMouseDown()
    {
        mIsPress = true;
        mPrevPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        mClickPos = mPrevPos;
        // Uses real time, so the fling timing is independent of Time.timeScale.
        mDelay   = Time.realtimeSinceStartup;
        mDragLen = 0.0f;
        mIsScroll = false;
    }

    void OnMouseUp()
    {
        mIsPress = false;
        // Snap-back is always requested on release. When a fling is also started, Update handles
        // mIsScroll first and sets mIsRepos again once the fling dies out.
        mIsRepos = true;
        // A fling needs a release within 0.2 s and at least 0.1 of vertical travel. Example: a
        // drag of 2.0 in 0.15 s gives mMoveY = 1.0, and a drag of -8 is halved to -4, then clamped
        // to -3.
        if ((Time.realtimeSinceStartup - mDelay) < 0.2f && Mathf.Abs(mDragLen) >= 0.1f)
        {
            mIsScroll = true;
            mDragLen *= 0.5f;
            if (mDragLen < -3.0f)
            {
                mDragLen = -3.0f;
            }
            else if (mDragLen > 3.0f)
            {
                mDragLen = 3.0f;
            }
            mMoveY    = mDragLen;
            mDragLen  = 0.0f;
        }
        else
        {
            Vector3 wldpos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector3 v = Vector3.zero;

            // In the tap path, only owned items are tested, and the first match opens its popup.
            // Each item's hit box is 0.98 wide, centred on the item's X, and 1.28 high from its Y.
            if (mTapIdx == 0)
            {
                for (int i = 0; i < GameData.MAX_COLLECTION_CNT; ++i)
                {
                    if (GameData.HaveCollection(i))
                    {
                        v = mCObjs[i].position;

                        if (DRARIRAUtil.IsInRect(mClickPos.x, mClickPos.y, v.x-0.49f, v.y, 0.98f, 1.28f) &&
                            DRARIRAUtil.IsInRect(wldpos.x, wldpos.y, v.x - 0.49f, v.y, 0.98f, 1.28f))
                        {
                            StartCoroutine(ShowPopupCollection(i));
                            break;
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < SHOW_ACHIEVEMENT_LIST_CNT; ++i)
                {
                    // Only completed achievements respond to taps. Each row's box is 5.07 by 1.2,
                    // centred on the row's local position.
                    if (AchieveData.IsComplete((AchieveData.eTYPE)(mAchieveList[mAIdxs[i]].mID)))
                    {
                        v = mAchieveList[mAIdxs[i]].transform.localPosition;
                        if (DRARIRAUtil.IsInRect(mClickPos.x, mClickPos.y, v.x - 5.07f * 0.5f, v.y - 0.6f, 5.07f, 1.2f) &&
                            DRARIRAUtil.IsInRect(wldpos.x, wldpos.y, v.x - 5.07f * 0.5f, v.y - 0.6f, 5.07f, 1.2f))
                        {
                            StartCoroutine(ShowPopupAchieve(mAchieveList[mAIdxs[i]].mID));
                            break;
                        }
                    }
                }
            }
        }
    }

    IEnumerator ShowPopupCollection(int _idx)
    {
        // Disabling the component stops Update, including Escape and scrolling, while the popup is
        // open. The Hide callbacks turn it back on.
        enabled = false;
        KeyLock.mInst.SetLock(true);
        Sound.Play(Sound.eSND.BUTTON_CLICK);
        // The popup is opened only after the current frame finishes. It sits 5 units in front of
        // the camera along Z.
        yield return new WaitForEndOfFrame();
        Vector3 v = Camera.main.transform.position;
        v.z += 5.0f;
        PopupCollection.mInst.Init(_idx, v, HidePopupCollection);
    }

    void HidePopupCollection()
    {
        enabled = true;
        KeyLock.mInst.SetLock(false);
    }

    IEnumerator ShowPopupAchieve(int _idx)
    {
        enabled = false;
        KeyLock.mInst.SetLock(true);
        Sound.Play(Sound.eSND.BUTTON_CLICK);
        yield return new WaitForEndOfFrame();
        Vector3 v = Camera.main.transform.position;
        v.z += 5.0f;
        PopupAchieve.mInst.Init(_idx, v, HidePopupAchieve);
    }

    void HidePopupAchieve()
    {
        enabled = true;
        KeyLock.mInst.SetLock(false);
    }

	void OnMouseDrag()
	{
        // Moves the content by the pointer's Y change since the last drag event. The grid is
        // clamped to the -1.0 to 8.7 band, and the list goes through Achieve_Drag, which handles
        // its limits and row recycling.
        Vector3 v = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        if (mTapIdx == 0)
        {
            // Collection
            Vector3 v2 = mScrollCollection.position;
            v2.y += v.y - mPrevPos.y;
            if (v2.y <= -1.0f)
            {
                v2 = new Vector3(v2.x, -1.0f, v2.z);
            }
            else if (v2.y >= 8.7f)
            {
                v2 = new Vector3(v2.x, 8.7f, v2.z);
            }
            mScrollCollection.position = v2;
        }
        else
        {
            // Achievement
            Achieve_Drag( v.y - mPrevPos.y );
        }

        // The drag sound starts only if it is not already playing, so continuous dragging does not
        // restart it every frame.
        if (v.y != mPrevPos.y)
        {
            if (Sound.IsPlaying(Sound.eSND.COLLEC_DRAG) == false)
            {
                Sound.Play(Sound.eSND.COLLEC_DRAG);
            }
        }

        // mPrevPos must update after the delta is used, or the next drag event would measure from
        // a stale point.
        mDragLen += (v.y - mPrevPos.y);
        mPrevPos = v;
	}

    void OnBack()
    {
        App.SetState(App.eSTATE.TITLE);
    }

    void ClickBack()
    {
        // Clears both "new" flags before the fade, so the markers will not show next time. The
        // state change happens in OnBack once CFadeBG calls back.
        mIsBack = true;
        GameData.IsNewAchieve    = false;
        GameData.IsNewCollection = false;
        CFadeBG.mInst.SetState(CFadeBG.eSTATE.FADE_IN, Camera.main, OnBack, 0.1f);
    }

	void ClickAchievement()
	{
        // Switching tabs cancels any fling or snap-back in progress, so leftover motion does not
        // carry into the other tab.
        if (mTapIdx != 1)
        {
            mIsScroll = false;
            mMoveY = 0.0f;
            mDir = 0;
            mIsRepos = false;

            mTapIdx = 1;
            mScrollAchieve.gameObject.SetActive(true);
            mScrollCollection.gameObject.SetActive(false);

            mBTNMemory.SetSprite("collec_button" + mStrLanguage);
            mBTNAchieve.SetSprite("achi_button_on" + mStrLanguage);
        }
	}

	void ClickCollection()
	{
        if (mTapIdx != 0)
        {
            mIsScroll = false;
            mMoveY = 0.0f;
            mDir = 0;
            mIsRepos = false;

            mTapIdx = 0;
            mScrollAchieve.gameObject.SetActive(false);
            mScrollCollection.gameObject.SetActive(true);

            mBTNMemory.SetSprite("collec_button_on" + mStrLanguage);
            mBTNAchieve.SetSprite("achi_button" + mStrLanguage);
        }
	}

    //--------------------------------------------------------------------------------

    void Collection_Init()
    {
        // Expects children named "1" to "8" under mScrollCollection, each holding "obj1" to
        // "obj5", which gives indices i*5+j. Unowned items get a "_2" sprite: rows 0-3 use A_1 to
        // A_20 and rows 4-7 use B_1 to B_20. For example, i=5, j=2 gives B_8_2.
        Transform group = mScrollCollection;
        Transform obj = group;
        int idx = 0;
        string spr_name = string.Empty;
        tk2dSprite spr = null;
        mCObjs = new Transform[GameData.MAX_COLLECTION_CNT];

        for (int i = 0; i < 8; ++i)
        {
            obj = group.Find(string.Empty + (i + 1));
            for (int j = 0; j < 5; ++j)
            {
                spr = obj.Find("obj" + (j + 1)).GetComponent<tk2dSprite>();
                mCObjs[i * 5 + j] = spr.transform;

                if (!GameData.HaveCollection(idx))
                {
                    if (i < 4)
                    {
                        spr_name = "A_" + (i * 5 + j + 1) + "_2";
                    }
                    else
                    {
                        spr_name = "B_" + ((i - 4) * 5 + j + 1) + "_2";
                    }
                    spr.SetSprite(spr_name);
                }
                // idx advances in the same order as i*5+j, so HaveCollection(idx) matches the
                // entry in mCObjs.
                ++idx;
            }
        }
    }

    void Achieve_Init()
    {
        // Builds the pool once. Row i gets ID i at Y 1.0 - i*1.3, and mAIdxs starts as the
        // identity order.
        GameObject prefab = (GameObject)DRARIRAUtil.LoadRes("Prefab/achieve_list");
        GameObject obj = prefab;
        float sy = ACHIEVEMENT_SY;

        mAchieveList = new AchieveList[SHOW_ACHIEVEMENT_LIST_CNT];
        mAIdxs       = new int[SHOW_ACHIEVEMENT_LIST_CNT];

        for (int i = 0; i < SHOW_ACHIEVEMENT_LIST_CNT; ++i)
        {
            obj = (GameObject)Instantiate(prefab, Vector3.zero, Quaternion.identity);
            obj.name = string.Empty + (i + 1);
            obj.transform.parent = mScrollAchieve;
            obj.transform.localPosition = new Vector3(0.0f, sy, 0.0f);
            sy -= ACHIEVEMENT_OFFSET;

            mAchieveList[i] = obj.GetComponent<AchieveList>();
            mAchieveList[i].Set(i, AchieveData.IsComplete((AchieveData.eTYPE)i));
            mAIdxs[i] = i;
        }
    }

    void AchieveList_Move(float _my)
    {
        // Shifts every pooled row by the same amount, which keeps their 1.3 spacing. The title
        // text follows only while ID 0 is the top row, staying 1 unit above it.
        Vector3 v = Vector3.up * _my;
        for (int i = 0; i < SHOW_ACHIEVEMENT_LIST_CNT; ++i)
        {
            mAchieveList[mAIdxs[i]].transform.localPosition = mAchieveList[mAIdxs[i]].transform.localPosition + v;
        }

        if (mAchieveList[mAIdxs[0]].mID == 0)
        {
            mAchieveText.localPosition = mAchieveList[mAIdxs[0]].transform.localPosition + Vector3.up;
        }
    }

    void AchieveList_SetPos(float _sy)
    {
        // Re-lays out the whole pool from _sy downward in mAIdxs order and puts the title 1 unit
        // above the top row.
        mAchieveText.localPosition = new Vector3(0.0f, _sy + 1.0f, 0.0f);
        for (int i = 0; i < SHOW_ACHIEVEMENT_LIST_CNT; ++i)
        {
            mAchieveList[mAIdxs[i]].transform.localPosition = new Vector3(0.0f, _sy, 0.0f);
            _sy -= ACHIEVEMENT_OFFSET;
        }
    }

    // 어치브먼트는 밑으로 내리면 어치브먼트 타이틀을 출력,, 
    void Achieve_Drag(float _my)
    {
        // Downward motion. When ID 0 is on top, the list stops with that row at Y 0, leaving room
        // above it for the title. Any other motion just shifts the rows.
        if (_my < 0.0f)
        {
            int i;
            AchieveList first = mAchieveList[mAIdxs[0]];
            AchieveList last = mAchieveList[mAIdxs[SHOW_ACHIEVEMENT_LIST_CNT - 1]];

            if (first.mID <= 0)
            {
                if (first.transform.localPosition.y + _my <= 0.0f)
                {
                    mIsScroll = false;
                    mMoveY = 0.0f;
                    mDir = 0;
                    AchieveList_SetPos(0.0f);
                }
                else
                {
                    AchieveList_Move(_my);
                }
            }
            else
            {
                AchieveList_Move(_my);
            }

            first = mAchieveList[mAIdxs[0]];
            last = mAchieveList[mAIdxs[SHOW_ACHIEVEMENT_LIST_CNT - 1]];
            // Once the bottom row falls to -5.5 or lower, it is moved 1.3 above the top row and
            // given the previous ID. mAIdxs is then rotated right, and the loop repeats for large
            // steps until ID 0 is reached.
            while (first.mID > 0 && last.transform.localPosition.y <= -5.5f)
            {
                last.transform.localPosition = first.transform.localPosition + Vector3.up * ACHIEVEMENT_OFFSET;
                last.Set(first.mID - 1, AchieveData.IsComplete((AchieveData.eTYPE)(first.mID - 1)));
                i = mAIdxs[SHOW_ACHIEVEMENT_LIST_CNT - 1];
                for (int j = SHOW_ACHIEVEMENT_LIST_CNT - 1; j > 0; --j)
                {
                    mAIdxs[j] = mAIdxs[j - 1];
                }
                mAIdxs[0] = i;

                first = mAchieveList[mAIdxs[0]];
                last = mAchieveList[mAIdxs[SHOW_ACHIEVEMENT_LIST_CNT - 1]];
            }
        }
        else if (_my > 0.0f)
        {
            int i;
            AchieveList first = mAchieveList[mAIdxs[0]];
            AchieveList last = mAchieveList[mAIdxs[SHOW_ACHIEVEMENT_LIST_CNT - 1]];
            int j = 21;

            // Upward motion. When ID 21 is at the bottom, the list stops with it at -2.1, because
            // 6.9999995 - 9.1 is about -2.1.
            if (last.mID >= j)
            {
                if (last.transform.localPosition.y + _my >= -2.1f)
                {
                    mIsScroll = false;
                    mMoveY = 0.0f;
                    mDir = 0;
                    AchieveList_SetPos(6.9999995f);
                }
                else
                {
                    AchieveList_Move(_my);
                }
            }
            else
            {
                AchieveList_Move(_my);
            }

            first = mAchieveList[mAIdxs[0]];
            last = mAchieveList[mAIdxs[SHOW_ACHIEVEMENT_LIST_CNT - 1]];
            // Mirrors the downward case. Once the top row reaches 4.7, it moves 1.3 below the
            // bottom row with the next ID, and mAIdxs rotates left, until ID 21 is in the pool.
            while (last.mID < j && first.transform.localPosition.y >= 4.7f)
            {
                first.transform.localPosition = last.transform.localPosition + Vector3.down * ACHIEVEMENT_OFFSET;
                first.Set(last.mID + 1, AchieveData.IsComplete((AchieveData.eTYPE)(last.mID + 1)));
                i = mAIdxs[0];
                for (int k = 0; k < SHOW_ACHIEVEMENT_LIST_CNT - 1; ++k)
                {
                    mAIdxs[k] = mAIdxs[k + 1];
                }
                mAIdxs[SHOW_ACHIEVEMENT_LIST_CNT - 1] = i;

                first = mAchieveList[mAIdxs[0]];
                last = mAchieveList[mAIdxs[SHOW_ACHIEVEMENT_LIST_CNT - 1]];
            }
        }
    }
}
