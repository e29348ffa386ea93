/*
 * Drives one maze run. Awake clears the per-run flags in GameData and its statics, then LoadMap
 * builds the stage prefab. Start places the player and camera, sets the time limit and fades in;
 * GoStart then enables input, the timer and monsters. SetEnable pauses or resumes the timer and
 * monsters together for popups. A clear goes through GoNext and a fade to Finish, which records
 * progress and returns to the story or infinity screen. GameOver fades to GoBack, and Init resets
 * everything and reruns Start for a retry.
 */
using UnityEngine;

public class WNDPlay : MonoBehaviour
{
    /// <summary>
    /// Z depths used for placement: the map goes at 80, and effects snap to ITEM_LAYER.
    /// </summary>
    public const float UI_LAYER		= 10;
    public const float ITEM_LAYER   = 20;
    public const float PLAYER_LAYER = 30;
    public const float FOCUS_LAYER  = 40;
    public const float MONSTER_LAYER= 50;
    public const float MAP_LAYER	= 80;

    public enum eSTATE {
        NONE,
        PLAY,
        MOVE_SELECT,    // 텔레포트 선택대기
    }

    /// <summary>
    /// When true, stone effects keep the z passed in instead of ITEM_LAYER.
    /// </summary>
    public bool mIsBackStone;

    [SerializeField] private PopupRetry mPopupRetry;

    public static WNDPlay mInst;
    public static eSTATE state { get; set; }
    public static Camera mCam = null;

    public Animator mAnimStoneEff1;
    public Animator mAnimStoneEff2;
    public Animator mAnimWarpEff;

    private bool mIsTimerPlay;
    private bool mIsBack;
    /// <summary>
    /// Set while any popup or end fade is up; it stops Escape from reopening the pause popup.
    /// </summary>
    public static bool mIsPopup;

    /// <summary>
    /// Record whether oil or teleport was used this run, for the chapter 5 achievements in Finish.
    /// </summary>
    public static bool mUseOil;
    public static bool mUseTele;

	private GameObject mMap;
	public static bool mIsTimeAttack;
	public static bool mIsClear;

    private void Awake()
    {
        mInst = this;
		mCam = transform.Find("GameCam").GetComponent<Camera>();

        mAnimStoneEff1.gameObject.SetActive(false);
        mAnimStoneEff2.gameObject.SetActive(false);
        mAnimWarpEff.gameObject.SetActive(false);
        GameData.UseCompass = true;
        GameData.UseOil = false;
        GameData.HaveKey = false;
        GameData.HaveHammer = false;
        GameData.IsClearStage = false;

        mIsTimerPlay = false;
        mIsBack = false;
        mIsPopup = false;

        mUseOil = false;
        mUseTele = false;

		mIsTimeAttack = false;
		mIsClear = false;

        Sound.StopAll();

        LoadMap();
    }

    private void LoadMap()
    {
        MonMgr.Init(transform);

		// Removes the previous map when Init reloads for a retry.
		if (mMap != null) {
			Destroy(mMap);
		}

		int stage = 0;
		if (GameData.GameMode == GameData.eGAME_MODE.STORY) {
			stage = GameData.Stage;
			// Wraps the stage onto the available maps, so stage count+1 loads map 1.
			stage = 1+(stage-1)%GameData.MAX_STORY_MAP_CNT;
		}
		else {
			stage = GameData.StageInf;
			stage = 1+(stage-1)%GameData.MAX_INFINITY_MAP_CNT;
		}

		// Example: stage 7 loads "MapData/stage007".
		string path = string.Format("MapData/stage{0:000}", stage);
		GameObject map = (GameObject)Instantiate(DRARIRAUtil.LoadRes(path), new Vector3(0,0,MAP_LAYER), Quaternion.identity);
		map.transform.parent = transform;
		map.AddComponent<CMap>();
		mMap = map; 

		// 콜렉션
		int cStage = GameData.GetCollectionStage(GameData.GameMode, stage);
		// The collection box is removed if the stage has no collection (negative) or it is already
		// owned.
		if (cStage >= 0) {
			if (GameData.HaveCollection(cStage)) {
				CMap.mInst.DeleteCBox();
			}
		}
		else {
			CMap.mInst.DeleteCBox();
		}
		
		// On the last story map, the key is given and the gate opened up front.
		if (GameData.GameMode == GameData.eGAME_MODE.STORY && stage >= GameData.MAX_STORY_MAP_CNT) {
			GameData.HaveKey = true;
			CMap.mInst.OpenGate();
		}
	}

	public void Init()
	{
		mPopupRetry.SetVisible(false);
		mAnimStoneEff1.gameObject.SetActive(false);
		mAnimStoneEff2.gameObject.SetActive(false);
		mAnimWarpEff.gameObject.SetActive(false);
		GameData.UseCompass = true;
		GameData.UseOil = false;
		GameData.HaveKey = false;
		GameData.HaveHammer = false;
		GameData.IsClearStage = false;
		mIsTimerPlay = false;
		mIsBack = false;
		mIsPopup = false;
		mUseOil = false;
		mUseTele = false;
		MzPlayer.mInst.Init();
		UI.mInst.Init();
		mIsTimeAttack = false;
		mIsClear = false;
		Sound.StopAll();

        LoadMap();
        
		// Start is called directly, so a retry repeats placement, timer setup, the fade-in and the
		// ad check.
		Start();
	}

    private void Start()
    {
        // The player spawns one tile below the start gate.
        MzPlayer.mInst.SetPos(CMap.mInst.StartGatePos + Vector3.down * CMap.mInst.TH);
        GameCam.mInst.SetMapInfo(CMap.mInst.TW, CMap.mInst.TH, CMap.mInst.W, CMap.mInst.H);
        state = eSTATE.NONE;
        // Update stays off until the fade-in reaches GoStart.
        enabled = false;

        if (GameData.GameMode == GameData.eGAME_MODE.STORY) {
            UI.mInst.InitLimitTime(GameData.GetLimitTime(GameData.Stage));
			mIsTimeAttack = true;
        }
        else if (GameData.GameMode == GameData.eGAME_MODE.INFINITY) {
            UI.mInst.InitLimitTime(GameData.GetLimitTime(GameData.StageInf));
			mIsTimeAttack = true;
        }

		CFadeBG.mInst.SetState(CFadeBG.eSTATE.FADE_OUT, mCam, GoStart, 1f);

		// An ad shows on every fourth play, for counts 4, 8 and so on, and never on 0. Finish and
		// GoBack, which GameOver fades to, add to the count.
		if (App.PLAY_CNT > 0 && App.PLAY_CNT % 4 == 0) {
			ADMgr.Show();
		}
    }

    private void Update()
    {
        // PC 전용 코드
        if (!mIsPopup && Input.GetKeyUp(KeyCode.Escape)) {
            ClickBack();
            return;
        }

        // 마우스 눌러서 곡괭이 텔레포트 워프상자 사용
        if (state == eSTATE.MOVE_SELECT && Input.GetMouseButtonDown(0)) {
            Vector3 v = mCam.ScreenToWorldPoint(Input.mousePosition);
            Vector3 pos = Vector3.zero;

            // A valid target costs a teleport. If it lands on a warp, the player warps to the next
            // one; otherwise it is placed there directly with the warp effect.
            if (CMap.mInst.CanMovePos(v, out pos)) {
                UI.mInst.ApplyTeleport();

                Vector3 sPos = pos;
                int idx = CMap.mInst.GetCurrWarpPos(pos, out sPos);
                if (idx >= 0) {
                    state = eSTATE.PLAY;
                    sPos.z = 0;
                    MzPlayer.mInst.StartWarp(sPos, CMap.mInst.GetNextWarpPos(idx));
                }
                else {
                    MzPlayer.mInst.mIsTeleport = false;
                    MzPlayer.mInst.SetPos(pos);
                    PlayWarpEff(pos);
                }
            }
        }
    }

    public void SetEnable(bool _b)
    {
        enabled = _b;
        UI.mInst.SetInputLock(!_b);
        if (mIsTimeAttack) {
            if (_b) {
                if (mIsTimerPlay) {
                    CTimer.mInst.ResumeTimer();
                }
            }
            else {
                // Remembers whether the timer was running so that re-enabling only resumes a timer
                // that was active.
                mIsTimerPlay = CTimer.mInst.enabled;
                CTimer.mInst.PauseTimer();
            }
        }

        if (_b) {
            MonMgr.ResumeMove();
        }
        else {
            MonMgr.PauseMove();
        }
    }

    private void GoStart()
    {
        enabled = true;
        state = eSTATE.PLAY;

        if (mIsTimeAttack) {
            CTimer.mInst.StartTimer();
        }
        UI.mInst.SetVisibleInput(true);
        UI.mInst.SetInputLock(false);

        MonMgr.StartMove();
    }

    public void GoNext()
    {
        MonMgr.StopMove();
        // Marks the run as leaving and locks input before the fade, so nothing moves during the
        // transition.
        mIsBack = true;
        UI.mInst.SetVisibleInput(false);
        UI.mInst.SetInputLock(true);
        enabled = false;

        CFadeBG.mInst.SetState(CFadeBG.eSTATE.FADE_IN, mCam, Finish);
    }

    private void Finish()
    {
        MonMgr.Free();
        Sound.StopAll();

        if (GameData.GameMode == GameData.eGAME_MODE.STORY) {

			GameData.IsClearStage = false;

            int currStage = GameData.Stage;
			// Story stages 41 to 50 record whether the run avoided oil or teleports and award
			// those achievements.
			if (currStage >= 41 && currStage <= 50) {
				if (!mUseOil) {
					GameData.NonuseOil = true;
                    if (AchieveData.Check(AchieveData.eTYPE.NOT_USE_OIL_CHAPTER_5_CLEAR)) {
           				AchieveData.Add(AchieveData.eTYPE.NOT_USE_OIL_CHAPTER_5_CLEAR);
                    }
				}
				if (!mUseTele) {
					GameData.NonuseTele = true;
                    if (AchieveData.Check(AchieveData.eTYPE.NOT_USE_TELEPORT_CHAPTER_5_CLEAR)) {
						AchieveData.Add(AchieveData.eTYPE.NOT_USE_TELEPORT_CHAPTER_5_CLEAR);
                    }
				}
			} 

			// Only a new best stage advances. Example: ClearStage 10 and Stage 11 give ClearStage
			// 11 and Stage 12, capped at the last map; replaying stage 5 keeps Stage at 5.
			if (currStage > GameData.ClearStage) {
                GameData.ClearStage = currStage;
				GameData.IsClearStage = true;
                currStage += 1;
			}
            if (currStage > GameData.MAX_STORY_MAP_CNT) currStage = GameData.MAX_STORY_MAP_CNT;
            GameData.Stage = currStage;
            GameData.SaveStageItem();
            App.SetState(App.eSTATE.STORY);
        }
        else {
            // The infinity screen reads IsClearStage to play its clear animation and count
            // ClearInf.
            GameData.ClearInf += 1;
			GameData.IsClearStage = true;
           	GameData.SaveStageItem();
            App.SetState(App.eSTATE.INFINITY);
        }

		App.PLAY_CNT++;
    }
	public void PlayStoneEff1(Vector3 _pos)
	{
		Sound.Play(Sound.eSND.HAMMER1);

		mAnimStoneEff1.enabled = true;
		mAnimStoneEff1.gameObject.SetActive(true);
        // The effect snaps to ITEM_LAYER depth unless mIsBackStone is set.
        if (!mIsBackStone)
		    _pos.z = ITEM_LAYER;
		mAnimStoneEff1.transform.position = _pos;
		mAnimStoneEff1.Play("stone_ef_1", 0, -0.1f);
	}
	public void PlayStoneEff2(Vector3 _pos)
	{
		// The second stone effect ends the hammer action.
		MzPlayer.mInst.mIsHammerPlay = false;
		Sound.Play(Sound.eSND.HAMMER2);

		mAnimStoneEff2.enabled = true;
		mAnimStoneEff2.gameObject.SetActive(true);
        if (!mIsBackStone)
		    _pos.z = ITEM_LAYER;
		mAnimStoneEff2.transform.position = _pos;
		mAnimStoneEff2.Play("stone_ef_2", 0, -0.1f);
	}
	public void PlayWarpEff(Vector3 _pos)
	{
		mAnimWarpEff.enabled = true;
		mAnimWarpEff.gameObject.SetActive(true);
		// Lifts the warp effect 0.68 above the landing point.
		_pos.y += 0.68f;
		_pos.z = ITEM_LAYER;
		mAnimWarpEff.transform.position = _pos;
		mAnimWarpEff.Play("warp_effect", 0, -0.1f);

        Sound.Play(Sound.eSND.TELEPORT);
	}

	public void ClickBack()
	{
		mIsPopup = true;
		// Freezing the time scale stops time-scaled movement until the popup resumes it.
		Time.timeScale = 0;
		SetEnable(false);
		UI.mInst.SetVisibleInput(false);
		UI.mInst.SetInputLock(true);
		enabled = false;

		mPopupRetry.SetVisible(true);
		Sound.Stop(Sound.eSND.WARPZONE);
	}

	public void GoBack()
	{
		MonMgr.Free();
		Sound.StopAll();
		if (GameData.GameMode == GameData.eGAME_MODE.STORY) {
			App.SetState(App.eSTATE.STORY);
		}
		else {
			App.SetState(App.eSTATE.INFINITY);
		}

		App.PLAY_CNT++;
	}

	public void ShowPopupShop()
	{
		// The timer is paused before SetEnable, and the matching hide callback re-enables the game
		// and resumes it.
		if (mIsTimeAttack) {
			CTimer.mInst.PauseTimer();
		}

		mIsPopup = true;
		SetEnable(false);

		Vector3 pos = mCam.transform.position;
		pos.z += 1;
		PopupShop.mInst.Init(pos, HidePopupShop);
	}

	private void HidePopupShop()
	{
		mIsPopup = false;
		SetEnable(true);

		if (mIsTimeAttack) {
			CTimer.mInst.ResumeTimer();
		}
	}

	public void ShowPopupAchieve()
	{
		if (mIsTimeAttack) {
			CTimer.mInst.PauseTimer();
		}

		mIsPopup = true;
		SetEnable(false);
		UI.mInst.SetInputLock(true);

        Vector3 pos = mCam.transform.position;
        pos.z += 1;
        PopupAchieve.mInst.Init(pos, HidePopupAchieve);
	}

	private void HidePopupAchieve()
	{
		mIsPopup = false;
		SetEnable(true);
		UI.mInst.SetInputLock(false);

		if (mIsTimeAttack) {
			CTimer.mInst.ResumeTimer();
		}
	}

    // _type : 0 = 더듬이, 1 = 열쇠
	public void GameOver(int _type)
	{
        if (_type == 0) {
            Sound.Play(Sound.eSND.GAMEOVER1, 0.5f);
        }
        else {
            Sound.Play(Sound.eSND.GAMEOVER2, 0.5f);
        }
		// Stops the timer, locks input and halts the player before fading to GoBack, which returns
		// to the mode's menu and counts a play.
		CTimer.mInst.StopTimer();
		mIsPopup = true;
		enabled = false;
		UI.mInst.SetVisibleInput(false);
		UI.mInst.SetInputLock(true);
		MzPlayer.mInst.SetDir(Vector2.zero);

		CFadeBG.mInst.SetState(CFadeBG.eSTATE.FADE_IN, mCam, GoBack);
	}
}
