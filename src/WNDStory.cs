/*
 * Runs a story stage-select screen: a row of boards scrolls sideways, each showing one stage, and
 * tapping the centred board opens it. mLists holds the row from left to right as board indices and
 * stage numbers. MoveScroll shifts the boards, and when an end board passes 8 units out it moves
 * that board to the other end with the next stage and rotates mLists. After a release, Update
 * snaps the boards back to 4-unit spacing around the centre slot, and UpdateScroll sizes and dims
 * each board by its distance from x = 0. A state machine in Update runs the character's entrance
 * and, after a clear, the shake, board-break, achievement popup and class-up steps before SELECT
 * unlocks input; Start's fade calls OnStart, which begins that sequence.
 */
using UnityEngine;
using System.Collections;

public class WNDStory : MonoBehaviour {
	//============================================================
	// 内部定数定義
	//============================================================
	private const float			BOARD_MIN_SCALE				= 0.6f;						// 最小拡大縮小サイズ
	/// <summary>
	/// Grey level given to the background and text sprites of locked chapters.
	/// </summary>
	private const float			BOARD_MIN_COLOR				= 0.3f;						// 最小色味調整

	//============================================================
	// 内部型定義
	//============================================================
	//--------------------------------------------------------
	// リスト
	//--------------------------------------------------------
	private struct CList {
		/// <summary>
		/// Index into mBoards of the board placed in this slot; slots are kept in left-to-right
		/// screen order.
		/// </summary>
		public int					mIdx;						// インデックス
		/// <summary>
		/// Stage number this slot shows; 0 or anything above GameData.MAX_STORY_MAP_CNT makes
		/// SetBoard hide the board.
		/// </summary>
		public int					mStage;						// ステージ
	}

	//--------------------------------------------------------
	// 状態定義
	//--------------------------------------------------------
	private enum eSTATE {
		/// <summary>
		/// Screen flow: CHAR_IN, then either SELECT or CLEAR_STAGE, break animation, optional
		/// popup, optional CLASS_UP, then SELECT; CHAR_OUT follows ClickStart.
		/// </summary>
		NONE = 0,
		CHAR_IN,													// キャラ登場
		CLEAR_STAGE,												// ステージクリア時
		CLEAR_STAGE_FINISH,											// ステージクリア終了時
		CLASS_UP,													// クラスアップ時
		SELECT,														// 選択
		CHAR_OUT,													// キャラ退場
	}

	//============================================================
	// 外部共有変数
	//============================================================
	[SerializeField]
	private tk2dSprite		mTitle;					// タイトル
	[SerializeField]
	private Animator		mAnimTitle;				// アニメタイトル
	[SerializeField]
	private Transform		mPlayer;				// プレイヤー
	[SerializeField]
	private tk2dSpriteAnimator	mAnimPlayer;		// アニメプレイヤー
	[SerializeField]
	private Transform		mArrow;					// 矢印
	[SerializeField]
	private Transform[]		mChapters = null;		// チャプター
	[SerializeField]
	private StoryList[]		mBoards;				// 掲示板
	[SerializeField]
	private	Transform		mPoint;					// ポイント
	[SerializeField]
	private Animator		mAnimBoard;				// アニメ掲示板(破壊)
	[SerializeField]
	private	tk2dSprite		mLeftArrow;				// 左矢印
	[SerializeField]
	private	tk2dSprite		mRightArrow;			// 右矢印
	
	//============================================================
	// 内部型定義
	//============================================================
	private int				mDir					= 0;			// 方向
	/// <summary>
	/// Set by a flick in OnMouseUp; the next Update without a drag clears it and starts the snap.
	/// </summary>
	private bool			mIsScroll				= false;		// スクロール中か
	/// <summary>
	/// Copied once from GameData.ClearStage in Awake; every stage bound below is worked out from
	/// it.
	/// </summary>
	private int				mClearStage;							// クリア済みステージ
	/// <summary>
	/// Set when the centre board is tapped; once set, every mouse handler here returns early.
	/// </summary>
	private bool			mIsPress				= false;		// 押下中か
	private bool			mIsDrag					= false;		// ドラッグ中か
	/// <summary>
	/// Holds the press time from OnMouseDown for flick timing, and also serves as the shake timer
	/// in CLEAR_STAGE and CLASS_UP.
	/// </summary>
	private float			mDelay;									// 遅延
	
	/// <summary>
	/// Counts the distance scrolled in CLEAR_STAGE_FINISH; cleared on press and after flicks.
	/// </summary>
	private float			mMoveX;									// 移動X
	/// <summary>
	/// Signed drag distance in world units since the last press; negative means leftward.
	/// </summary>
	private float			mDragLen;								// ドラッグ時移動長

	private CList[]			mLists;									// リスト
	private eSTATE			mState;									// 状態
	/// <summary>
	/// True during the clear and class-up shakes: it blocks mouse input and makes the full-size
	/// board 1.1 in UpdateScroll and SetChapter.
	/// </summary>
	private bool			mClearAction;							// クリア時アクション
	/// <summary>
	/// Angle in degrees of the spinning chapter arrow; it wraps to 0 at 360.
	/// </summary>
	private float			mRotation;								// 回転
	/// <summary>
	/// Requests the snap in Update; set on every release and after a flick.
	/// </summary>
	private bool			mIsRepos;								// リポジション中か
	/// <summary>
	/// Set by ClickBack so that a second Escape press during the fade is ignored.
	/// </summary>
	private bool			mIsBack;								// 戻るか
	private Vector3			mPrevPos 				= Vector3.zero;	// 前回座標
	
	//============================================================
	// Unityイベント
	//============================================================
	//--------------------------------------------------------
	// 生成)
	//--------------------------------------------------------
	private void Awake() {
		// クラスタイトル
		int cls = (int)GameData.TClass;
		// The class title is shown at once, but its animator stays off until a class-up plays
		// "break class".
		SetTitle(cls);
		mAnimTitle.gameObject.SetActive(false);
		mAnimTitle.enabled = false;
		
		// リスト指定
		int len = mBoards.Length;
		// Slot i starts with board i; SetChapter below overwrites every stage number.
		mLists = new CList[len];
		for ( int i = 0; i < len; ++i ) {
			mLists[i].mIdx = i;
			mLists[i].mStage = i;
		}
		
		// クリア済みステージ
		mClearStage = GameData.ClearStage;

		// クリアポイント生成
		GameObject base_point = (GameObject)DRARIRAUtil.LoadRes("Prefab/sui_point_2");
		GameObject point = base_point;
		// One marker per cleared stage, 0.11 apart from x = -2.69; with 12 cleared the last sits
		// at -2.69 + 11 * 0.11 = -1.48.
		for ( int i = 0; i < mClearStage; ++i ) {
			point = (GameObject)Object.Instantiate(base_point);
			point.name = "" + (i + 1);
			point.transform.parent = mPoint;
			point.transform.localPosition = new Vector3(-2.69f + (i * 0.11f), 0f, -0.1f);
		}
		
		// プレイヤーの位置
		mPlayer.gameObject.SetActive(false);
		// The player starts above the screen at y 4.5 and walks down to 2.25 in CHAR_IN.
		mPlayer.position = new Vector3(mPlayer.position.x, 4.5f, mPlayer.position.z);
		mAnimPlayer.Play("6");
		
		// 変数
		mDir 			= 0;
		mMoveX 			= 0f;
		mIsScroll 		= false;
		mIsPress		= false;
		mIsDrag 		= false;
		mPrevPos		= Vector3.zero;
		mDelay			= 0f;
		
		// スクロールボード初期化
		InitChapter();

		// ステージ更新
		mClearAction = false;
		// 表示するステージ
		int stage = GameData.Stage;
		// クリア
		if ( GameData.IsClearStage ) {
			// Clearing the flag makes the clear sequence play only once per clear.
			GameData.IsClearStage = false;
			mClearAction = true;
			// Newest stage just cleared: the arrow stays on that stage's chapter even at a chapter
			// boundary.
			if ( stage == mClearStage ) {
				SetChapterArrow((mClearStage - 1) / 10);
				SetChapter(stage);
			} else {
				// Chapter index of the last cleared stage, moved on when that stage ends a
				// chapter; for 20 cleared, 19 / 10 = 1 and 19 % 10 = 9, so idx = 2.
				int idx = (mClearStage - 1) / 10;
				if ( ((mClearStage - 1) % 10) == 9 ) idx++;
				SetChapterArrow(idx);
				SetChapter(stage - 1);
			}
			// The break overlay sits over slot 1, which SetChapter's else branch places at x = 0;
			// z is one unit nearer and the 1.1 scale matches the enlarged board.
			Vector3 pos = mBoards[1].transform.localPosition;
			pos.z -= 1;
			mAnimBoard.transform.localPosition = pos;
			mAnimBoard.transform.localScale = new Vector3(1.1f, 1.1f, 1f);
			// アニメ掲示板
			mAnimBoard.gameObject.SetActive(false);
			mAnimBoard.enabled = false;
			
			// トロフィーパーフェクトチェック
			// The stage and chapter achievements, FIRST_STAGE_CLEAR through CHAPTER_5_CLEAR, are
			// checked once here after each clear. The class is recalculated afterwards.
			for ( int i = (int)AchieveData.eTYPE.FIRST_STAGE_CLEAR; i <= (int)AchieveData.eTYPE.CHAPTER_5_CLEAR; ++i ) {
				// Only achievements whose Check passes are added; the class is recomputed
				// afterwards so FinishPopupAchieve can detect a class-up.
				if ( AchieveData.Check((AchieveData.eTYPE)i) ) {
					AchieveData.Add((AchieveData.eTYPE)i);
				}
			}
			GameData.TClass = GameData.GetTClass();
		} else {
			mAnimBoard.gameObject.SetActive(false);
			mAnimBoard.enabled = false;
			int idx = (mClearStage - 1) / 10;
			if ( ((mClearStage - 1) % 10) == 9 ) idx++;
			SetChapterArrow(idx);
			SetChapter(stage);
		}
		
		mIsRepos = false;
		// Input stays locked until SetState(SELECT), the only place in this class that releases
		// it.
		KeyLock.mInst.SetLock(true);
		// On first entry both tracks start, the title track at volume 0 and the menu track at 1;
		// otherwise App's volume helpers lower the title track and raise the menu track.
		if ( !Sound.IsPlaying(Sound.eSND.MENU_BGM) ) {
			Sound.Play(Sound.eSND.TITLE_BGM, 0f);
			Sound.Play(Sound.eSND.MENU_BGM, 1f);
		} else {
			App.mInst.VolumeDown(Sound.eSND.TITLE_BGM);
			App.mInst.VolumeUp(Sound.eSND.MENU_BGM);
		}
		
		mIsBack = false;
		UpdateArrowLR();
		// Starts the blinking of the side arrows, which swaps sprites every second.
		StartCoroutine(AnimArrowLR(1));
		
		ADMgr.Init();
	}
	
	//--------------------------------------------------------
	// 開始)
	//--------------------------------------------------------
	private void Start() {
		// Update stays off until the fade-out ends and OnStart re-enables the component.
		SetState(eSTATE.NONE);
		enabled = false;
		CFadeBG.mInst.SetState(CFadeBG.eSTATE.FADE_OUT, Camera.main, OnStart, 0.1f);
	}
	
	//--------------------------------------------------------
	// ポーズ時)
	//--------------------------------------------------------
	private void Pause() {
	}
	
	//--------------------------------------------------------
	// レジューム時)
	//--------------------------------------------------------
	private void Resume() {
	}

	//--------------------------------------------------------
	// 有効無効設定)
	//--------------------------------------------------------
	private void SetEnable(bool _b) {
		enabled = _b;
	}
	
	//--------------------------------------------------------
	// マウス押下時)
	//--------------------------------------------------------
	private void OnMouseDown() {
		// Both guards are shared by every mouse handler: a tapped board or a running clear
		// sequence blocks all scrolling.
		if ( mIsPress ) return;
		if ( mClearAction ) return;
		
		mIsDrag = false;
		// Position and time are stored so that OnMouseUp can tell a flick and OnMouseUpAsButton a
		// tap.
		mPrevPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		mDelay = Time.realtimeSinceStartup;
		
		mIsScroll = false;
		mMoveX = 0f;
		
		mDragLen = 0f;
	}
	
	//--------------------------------------------------------
	// マウス押上時)
	//--------------------------------------------------------
	private void OnMouseUp() {
		if ( mIsPress ) return;
		if ( mClearAction ) return;

		mIsDrag = false;

		// Every release asks for a snap, flick or not.
		mIsRepos = true;
		
		// A flick is more than 0.1 units of drag within 0.2 s of the press; for a -0.3 drag in
		// 0.15 s, mDir = -1 and MoveScroll(-2) jumps half a slot left before the snap finishes the
		// move.
		if ( Mathf.Abs(mDragLen) > 0.1f && (Time.realtimeSinceStartup - mDelay) < 0.2f ) {
			mIsScroll = true;
			if ( mDragLen < 0f ) {
				mDir = -1;
			} else {
				mDir = 1;
			}
			mMoveX = 0f;
			mDragLen = 0f;
			
			MoveScroll(mDir * 2f);
		}
	}
	
	//--------------------------------------------------------
	// ボタンとしてマウスが押し上げ時)
	//--------------------------------------------------------
	private void OnMouseUpAsButton() {
		if ( mIsPress ) return;
		if ( mClearAction ) return;
		if ( mIsScroll ) return;
		
		mIsDrag = false;
		
		// A tap barely moved and its last pointer x lies within ±2.275 of centre; mPrevPos holds
		// the last drag point or the press point.
		if ( Mathf.Abs(mDragLen) < 0.1f &&
			 mPrevPos.x >= -2.275f && mPrevPos.x <= 2.275f) {
			// The centre board gets a press and then, 0.1 s later, a release through SendMessage,
			// as if it had been clicked.
			mIsPress = true;
			mBoards[mLists[GetCenterListIdx()].mIdx].SendMessage("OnMouseDown");
			StartCoroutine(ClickBoard());
		}
	}
	
	//--------------------------------------------------------
	// ボードクリック)
	//--------------------------------------------------------
	private IEnumerator ClickBoard() {
		yield return new WaitForSeconds(0.1f);
		// The centre is looked up again after the wait rather than taken from the press.
		mBoards[mLists[GetCenterListIdx()].mIdx].SendMessage("OnMouseUpAsButton");
	}

	//--------------------------------------------------------
	// ドラッグ時)
	//--------------------------------------------------------
	private void OnMouseDrag() {
		if ( mIsPress ) return;
		if ( mClearAction ) return;
		
		mIsDrag = true;

		// 移動を制限している
		Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		// Movement is the change since the previous drag frame, so mDragLen adds up the whole
		// drag.
		float move = pos.x - mPrevPos.x;
		mDragLen += move;

		// スクロール
		MoveScroll(move);
		
		// The sound and arrow updates run only on frames with real horizontal movement.
		if ( pos.x != mPrevPos.x ) {
			if ( !Sound.IsPlaying(Sound.eSND.THUMB_PASS) ) {
				Sound.Play(Sound.eSND.THUMB_PASS);
			}
			
			UpdateArrowLR();
		}

		mPrevPos = pos;
	}

	//--------------------------------------------------------
	// 毎フレーム)
	//--------------------------------------------------------
	private void Update() {
		//----------------------------------
		// 戻る
		//----------------------------------
		// アンドロイド用(戻るキー)
		if ( enabled && !mIsBack && Input.GetKeyUp(KeyCode.Escape)) {
			// Escape returns on every frame it is released, but leaves the screen only in SELECT.
			if ( mState == eSTATE.SELECT ) {
				ClickBack();
			}
			return;
		}
		
		// A zero time scale freezes the state machine, the scrolling and the arrow spin.
		if ( Time.timeScale <= 0f ) return;
		
		//----------------------------------
		// ステータス
		//----------------------------------
		//-----------------
		// 次の状態へ
		//-----------------
		switch ( mState ) {
		//-----------------
		// キャラ登場
		//-----------------
		case eSTATE.CHAR_IN: {
				// Walks 0.02 per frame; from 4.5 to 2.25 that takes 113 frames. This case uses
				// break, so scrolling and the arrow spin still run while it plays.
				Vector3 pos = mPlayer.position;
				pos.y -= 0.02f;
				if ( pos.y <= 2.25f ) {
					pos.y = 2.25f;
					mAnimPlayer.Play("0");
					Sound.Stop(Sound.eSND.WALK);
					if ( mClearAction ) {
						SetState(eSTATE.CLEAR_STAGE);
						Sound.Play(Sound.eSND.STORY_BOMB);
					} else {
						SetState(eSTATE.SELECT);
					}
				}
				mPlayer.position = pos;
			}break;
		//-----------------
		// ステージクリア時
		//-----------------
		case eSTATE.CLEAR_STAGE: {
			// The screen shakes by up to ±0.1 each frame for just over 0.5 s; mClearAction is then
			// cleared so the break runs once, while the state stays CLEAR_STAGE until the
			// animation callbacks move on.
			if ( mClearAction ) {
				if ( mDelay > 0.5f ) {
					mClearAction = false;
					// The shake writes world position with z = 0, so the reset uses localPosition
					// to restore x and y and keep z.
					transform.localPosition = new Vector3(0f, 0f, transform.localPosition.z);
					StartCoroutine(StartAnimBoard());
				} else {
					transform.position = new Vector3(DRARIRAUtil.GetRand(-0.1f, 0.1f), DRARIRAUtil.GetRand(-0.1f, 0.1f), 0f);
				}
				mDelay += Time.deltaTime;
			}
			}return;
		//-----------------
		// ステージクリア終了時
		//-----------------
		case eSTATE.CLEAR_STAGE_FINISH: {
			// 0.5 per frame to the left for 8 frames moves the row by 4 units, exactly one slot.
			mMoveX += 0.5f;
			MoveScroll(-0.5f);
			if ( mMoveX >= 4f ) {
				mMoveX = 0f;
				SetState(eSTATE.SELECT);
			}
			}return;
		//-----------------
		// クラスアップ時
		//-----------------
		case eSTATE.CLASS_UP: {
			// Same shake as CLEAR_STAGE; FinishPopupAchieve has reset mDelay to 0 before entering
			// this state.
			if ( mClearAction ) {
				if ( mDelay > 0.5f ) {
					mClearAction = false;
					transform.localPosition = new Vector3(0f, 0f, transform.localPosition.z);
					StartCoroutine(StartBreakClass());
				} else {
					transform.position = new Vector3(DRARIRAUtil.GetRand(-0.1f, 0.1f), DRARIRAUtil.GetRand(-0.1f, 0.1f), 0f);
				}
				mDelay += Time.deltaTime;
			}
			
			}return;
		//-----------------
		// キャラ退場
		//-----------------
		case eSTATE.CHAR_OUT: {
				// Walks down to y = -2 and stays there; the fade callback OnFadeIn then leaves the
				// screen.
				Vector3 pos = mPlayer.position;
				pos.y -= 0.02f;
				if ( pos.y <= -2f ) {
					pos.y = -2f;
					mAnimPlayer.Play("0");
				}
				mPlayer.position = pos;
			}return;
		}
		
		//-----------------
		// スクロール
		//-----------------
		if ( !mIsDrag ) {
			// スクロール中止
			if ( mIsScroll ) {
				// A flick holds for one frame only; after that it turns into a snap.
				mIsScroll = false;
				mMoveX = 0f;
				mDir = 0;
				mIsRepos = true;
			// 位置調整中
			} else if ( mIsRepos ) {
				// Snap: slot i's target x is (i - centre) * 4; with centre 2, slot 0 goes to -8
				// and slot 3 to 4. The sign of the centre board's x picks one direction for all
				// boards.
				Vector3 v = Vector3.zero;
				int center_idx = GetCenterListIdx();
				v = mBoards[mLists[center_idx].mIdx].transform.localPosition;
				float x = 0f;
				float base_x = center_idx * -4f;
				if ( v.x < 0f ) {
					mDir = 1;
				} else if ( v.x > 0f ) {
					mDir = -1;
				}
				int finish = 0;
				for ( int i = 0; i < mLists.Length; ++i ) {
					x = base_x + (i * 4f);
					v = mBoards[mLists[i].mIdx].transform.localPosition;
					// Boards move 0.05 per frame and are clamped at their targets; a board already
					// past its target in that direction clamps at once.
					if ( mDir == 1 ) {
						v.x += 0.05f;
						if ( v.x >= x ) {
							v.x = x;
							finish++;
						}
					} else if ( mDir == -1 ) {
						v.x -= 0.05f;
						if ( v.x <= x ) {
							v.x = x;
							finish++;
						}
					}
					mBoards[mLists[i].mIdx].transform.localPosition = v;
					UpdateScroll(mLists[i].mIdx);
				}
				// The snap ends once at least four slots have reached their targets.
				if ( finish >= 4 ) {
					mDir = 0;
					mIsRepos = false;
				}
			}
		}
		
		//-----------------
		// 矢印回転
		//-----------------
		mArrow.localRotation = Quaternion.identity;
		mRotation += 360f * Time.deltaTime;
		if ( mRotation >= 360f ) {
			mRotation = 0f;
		}
		mArrow.Rotate(Vector3.up * mRotation);
	}
	
	//============================================================
	// 内部関数
	//============================================================

	//--------------------------------------------------------
	// 最大ステージ取得)
	//--------------------------------------------------------
	private int GetMaxStage() {
		// Highest stage any slot may hold: two past the last cleared stage, so with 5 cleared it
		// is 7. GetCenterListIdx never centres it, so 6 is the furthest playable; at the map limit
		// max is clearStage + 1, which SetBoard hides.
		int max = mClearStage + 2;
		if ( mClearStage >= GameData.MAX_STORY_MAP_CNT ) {
			max = mClearStage + 1;
		}
		return max;
	}
	
	//--------------------------------------------------------
	// 中央リストインテックス取得)
	//--------------------------------------------------------
	private int GetCenterListIdx() {
		// Picks the slot nearest x = 0; <= makes a tie go to the later slot.
		float x = Mathf.Abs(mBoards[mLists[0].mIdx].transform.localPosition.x);
		float px = 0f;
		int idx = 0;
		int max = GetMaxStage();
		for ( int i = 0; i < mLists.Length; ++i ) {
			px = Mathf.Abs(mBoards[mLists[i].mIdx].transform.localPosition.x);
			if ( px <= x ) {
				x = px;
				idx = i;
			}
		}
		// Steps off the hidden end slots, so the result always holds a stage from 1 to max - 1.
		if ( mLists[idx].mStage == 0 ) {
			idx++;
		} else if ( mLists[idx].mStage == max ) {
			idx--;
		}
		return idx;
	}

	//--------------------------------------------------------
	// スクロール可能か)
	//--------------------------------------------------------
	private bool CanMoveScroll(float _mx) {
		// Finds the slots holding stage 0 and max; if none holds them, the end slots are used and
		// their stage checks below fail, leaving scrolling free.
		CList left = mLists[0];
		CList right = mLists[mLists.Length - 1];
		int max = GetMaxStage();
		for ( int i = 0; i < mLists.Length; ++i ) {
			if ( mLists[i].mStage == 0 ) {
				left = mLists[i];
			} else if ( mLists[i].mStage == max ) {
				right = mLists[i];
			}
		}
		// Dragging right stops once the stage-0 board is at -4 or beyond, which puts stage 1 at or
		// right of centre; dragging left is the mirror case with the max board at 4.
		if ( _mx > 0 && left.mStage <= 0 ) {
			if ( mBoards[left.mIdx].transform.localPosition.x >= -4f ) {
				return false;
			}
		}
		if ( _mx < 0 && right.mStage >= max ) {
			if ( mBoards[right.mIdx].transform.localPosition.x <= 4f ) {
				return false;
			}
		}
		return true;
	}

	//--------------------------------------------------------
	// スクロール移動)
	//--------------------------------------------------------
	private bool MoveScroll(float _mx) {
		bool ret = true;
		
		float mx = _mx;
		Vector3 pos = Vector3.zero;
		CList left = mLists[0];
		CList right = mLists[mLists.Length - 1];
		
		// At an end the boards still move, but each is clamped 1 unit past its snapped slot
		// position, giving a rubber-band stop; the result becomes false when a clamp is hit.
		if ( !CanMoveScroll(mx) ) {
			int center_idx = GetCenterListIdx();
			float base_x = center_idx * -4f;
			Transform trans = null;
			for ( int i = 0; i < mLists.Length; ++i ) {
				trans = mBoards[mLists[i].mIdx].transform;
				pos = trans.localPosition;
				pos.x += mx;
				if ( mx < 0 ) {
					if ( pos.x <= (base_x + (i * 4f) - 1f) ) {
						pos.x = (base_x + (i * 4f) - 1f);
						ret = false;
					}
				} else if ( mx > 0 ) {
					if ( pos.x >= (base_x + (i * 4f) + 1f) ) {
						pos.x = (base_x + (i * 4f) + 1f);
						ret = false;
					}
				}
				trans.localPosition = pos;
				UpdateScroll(mLists[i].mIdx);
			}
		} else {
			for ( int i = 0; i < mBoards.Length; ++i ) {
				pos = mBoards[i].transform.localPosition;
				pos.x += mx;
				mBoards[i].transform.localPosition = pos;
				UpdateScroll(i);
			}
		}

		// Recycling covers only moves up to 4 units and at most one board per call; left and right
		// are copies taken before the move, and the board positions are read again here.
		if ( mx >= -4f && mx < 0 ) {
			pos = mBoards[left.mIdx].transform.localPosition;
			// Example: stages 3,4,5,6 at -8.2,-4.2,-0.2,3.8 with max 7: the board at -8.2 becomes
			// stage 7 at 7.8, and mLists rotates to 4,5,6,7.
			if ( pos.x < -8f && right.mStage < GetMaxStage() ) {
				left.mStage = right.mStage + 1;
				SetBoard(left.mIdx, left.mStage, mBoards[right.mIdx].transform.localPosition.x + 4f, BOARD_MIN_SCALE);
				
				int tmp_idx = left.mIdx;
				int tmp_stage = left.mStage;
				for ( int i = 0; i < mLists.Length - 1; ++i ) {
					mLists[i].mIdx = mLists[i+1].mIdx;
					mLists[i].mStage = mLists[i+1].mStage;
				}
				mLists[mLists.Length - 1].mIdx = tmp_idx;
				mLists[mLists.Length - 1].mStage = tmp_stage;
			}
		} else if ( mx > 0 && mx <= 4f ) {
			pos = mBoards[right.mIdx].transform.localPosition;
			// Mirror case: the right board past 8 becomes the stage before the left board, 4 units
			// further left, and mLists rotates right.
			if ( pos.x > 8f && left.mStage > 0 ) {
				right.mStage = left.mStage - 1;
				SetBoard(right.mIdx, right.mStage, mBoards[left.mIdx].transform.localPosition.x - 4f, BOARD_MIN_SCALE);
				
				int tmp_idx = right.mIdx;
				int tmp_stage = right.mStage;
				for ( int i = mLists.Length - 1; i >= 1; --i ) {
					mLists[i].mIdx = mLists[i-1].mIdx;
					mLists[i].mStage = mLists[i-1].mStage;
				}
				mLists[0].mIdx = tmp_idx;
				mLists[0].mStage = tmp_stage;
			}
		}
		
		return ret;
	}

	//--------------------------------------------------------
	// スクロールに応じた更新処理)
	//--------------------------------------------------------
	private void UpdateScroll(int _idx) {
		Transform trans = mBoards[_idx].transform;
		float scale = 0f;
		float x = 0;
		Vector3 pos = trans.localPosition;
		x = Mathf.Abs(pos.x);
		// Scale falls linearly from 1 at x = 0 to 0.6 at 4 units; at x = 2, 1 - 0.4 * 0.5 = 0.8.
		scale = 1f - ((1f - BOARD_MIN_SCALE) * (x / 4f));
		if ( scale < BOARD_MIN_SCALE ) scale = BOARD_MIN_SCALE;
		else if ( scale > 1f ) scale = 1f;
		// During a clear sequence a full-size board is raised to 1.1, matching the break overlay.
		if ( mClearAction && scale >= 1f ) {
			scale = 1.1f;
		}
		trans.localScale = new Vector3(scale, scale, 1f);
		// Gamma rises from 0 at the centre to 0.5 at 4 units or more; x = 2 gives 0.25.
		float color = 0.5f * (x / 4f);
		if ( color < 0f ) color = 0f;
		else if ( color > 0.5f ) color = 0.5f;
		mBoards[_idx].SetGamma(color);
	}
	
	//--------------------------------------------------------
	// チャプター初期化)
	//--------------------------------------------------------
	private void InitChapter() {
		SetLockChapter(false);
	}

	//--------------------------------------------------------
	// チャプターロックON/OFF)
	//--------------------------------------------------------
	private void SetLockChapter(bool _b) {
		int max = mChapters.Length;
		// Chapter of the last cleared stage, moved on when it ends a chapter: 20 cleared gives 19
		// / 10 + 1 = 2, so chapters 0 to 2 unlock; 0 cleared gives -1 / 10 = 0 by C# truncation,
		// so chapter 0 stays open.
		int cls_idx = GameData.ClearStage;
		int cls = (cls_idx - 1) / 10;
		if ( cls_idx > 0 && (cls_idx % 10) == 0 ) cls++;
		Transform chapter = null;
		for ( int i = 0; i < max; ++i ) {
			chapter = mChapters[i];
			if ( i <= cls ) {
				// Unlocked chapters are clickable only when _b is false; InitChapter passes false.
				chapter.GetComponent<BoxCollider2D>().enabled = !_b;
				chapter.Find("bg").GetComponent<tk2dSprite>().color = Color.white;
				chapter.Find("text").GetComponent<tk2dSprite>().color = Color.white;
			} else {
				chapter.GetComponent<BoxCollider2D>().enabled = false;
				chapter.Find("bg").GetComponent<tk2dSprite>().color = new Color(BOARD_MIN_COLOR, BOARD_MIN_COLOR, BOARD_MIN_COLOR, 1f);
				chapter.Find("text").GetComponent<tk2dSprite>().color = new Color(BOARD_MIN_COLOR, BOARD_MIN_COLOR, BOARD_MIN_COLOR, 1f);
			}
		}
	}

	//--------------------------------------------------------
	// チャプター矢印設定)
	//--------------------------------------------------------
	private void SetChapterArrow(int _idx) {
		Vector3 pos = mArrow.position;
		// Chapters sit 1.2 apart from x = -2.4; chapter 4 puts the arrow at 2.4.
		pos.x = -2.4f + (_idx * 1.2f);
		mArrow.position = pos;
	}

	//--------------------------------------------------------
	// チャプター設定)
	//--------------------------------------------------------
	private void SetChapter(int _stage) {
		int idx = _stage;
		float scale = 1f;
		if ( mClearAction ) {
			scale = 1.1f;
		}
		// The same as _stage > mClearStage: the row is pinned so the second-last slot holds
		// mClearStage + 1. With four boards and 5 cleared: stages 4,5,6,7 at -8,-4,0,4.
		if ( (idx + 2) > (mClearStage + 2) ) {
			for ( int i = 0; i < mLists.Length; ++i ) {
				mLists[i].mStage = mClearStage + 3 - mLists.Length + i;
				SetBoard(mLists[i].mIdx, mLists[i].mStage, -8f + (i * 4f), i == mLists.Length - 2 ? scale : BOARD_MIN_SCALE);
			}
		} else {
			for ( int i = 0; i < mLists.Length; ++i ) {
				// Slot 1 at x = 0 holds the requested stage; SetChapter(11) gives stages
				// 10,11,12,13 at -4,0,4,8.
				mLists[i].mStage = idx - 1 + i;
				SetBoard(mLists[i].mIdx, mLists[i].mStage, -4f + (i * 4f), i == 1 ? scale : BOARD_MIN_SCALE);
			}
		}
	}

	//--------------------------------------------------------
	// チャプタークリック)
	//--------------------------------------------------------
	private void ClickChapter(Object _sender) {
		// Reads N from the sender's "chapterN" name. A chapter holding the next playable stage
		// centres on it; any other chapter centres on its first stage, N * 10 - 9, e.g. 21 for
		// chapter 3.
		int idx = DRARIRAUtil.ToInt(_sender.name.Replace("chapter", string.Empty).Trim());
		int stage = GameData.ClearStage + 1;
		int tmpstage = (idx * 10) - 9;
		if ( stage <= 0 ) {
			SetChapter(1);
		} else if ( idx - 1 == (stage - 1) / 10 ) {
			SetChapter(stage);
		} else {
			SetChapter(tmpstage);
		}
	}
	
	//--------------------------------------------------------
	// ボード設定)
	//--------------------------------------------------------
	private void SetBoard(int _idx, int _stage, float _x, float _scale) {
		Transform trans = mBoards[_idx].transform;
		Vector3 pos = trans.localPosition;
		pos.x = _x;
		trans.localPosition = pos;
		trans.localScale = new Vector3(_scale, _scale, 1f);
		tk2dSprite sprite = trans.GetComponent<tk2dSprite>();
		// Stages outside 1 to MAX_STORY_MAP_CNT hide the board but still take the position.
		if ( _stage <= 0 || _stage > GameData.MAX_STORY_MAP_CNT ) {
			trans.gameObject.SetActive(false);
		} else {
			trans.gameObject.SetActive(true);
			if ( _stage <= mClearStage ) {
				// During the clear sequence the just-cleared stage is shown as not cleared;
				// StartAnimBoard calls SetBoard again after mClearAction is off, which switches it
				// to the cleared form.
				if ( mClearAction && _stage == mClearStage ) {
					mBoards[_idx].Set(_stage, false);
				} else {
					mBoards[_idx].Set(_stage, true);
				}
			} else {
				mBoards[_idx].Set(_stage, false);
			}
		}
		// UpdateScroll recomputes the scale from x, so the final scale follows position rather
		// than _scale.
		UpdateScroll(_idx);
	}

	//--------------------------------------------------------
	// 戻る)
	//--------------------------------------------------------
	private void OnBack() {
		App.SetState(App.eSTATE.TITLE);
	}

	//--------------------------------------------------------
	// 戻るボタンクリック)
	//--------------------------------------------------------
	private void ClickBack() {
		// The flag blocks Escape while the fade runs; OnBack then switches to the title.
		mIsBack = true;
		CFadeBG.mInst.SetState(CFadeBG.eSTATE.FADE_IN, Camera.main, OnBack, 0.1f);
	}

	//--------------------------------------------------------
	// STARTボタンクリック)
	//--------------------------------------------------------
	private void ClickStart() {
		// The player walks out while the fade runs; OnFadeIn then reads the centred slot's stage.
		SetState(eSTATE.CHAR_OUT);
		CFadeBG.mInst.SetState(CFadeBG.eSTATE.FADE_IN, Camera.main, OnFadeIn, 0.1f);
		App.mInst.VolumeDown(Sound.eSND.MENU_BGM);
	}
	
	//--------------------------------------------------------
	// フェードイン)
	//--------------------------------------------------------
	private void OnFadeIn() {
		// ゲームを開始する
		GameData.GameMode = GameData.eGAME_MODE.STORY;
		GameData.Stage = mLists[GetCenterListIdx()].mStage;
		App.SetState(App.eSTATE.PLAY);
	}

	//--------------------------------------------------------
	// スタート)
	//--------------------------------------------------------
	private void OnStart() {
		enabled = true;

		mPlayer.gameObject.SetActive(true);
		SetState(eSTATE.CHAR_IN);
	}

	//--------------------------------------------------------
	// アニメ掲示板開始)
	//--------------------------------------------------------
	private IEnumerator StartAnimBoard() {
		yield return new WaitForSeconds(0.1f);
		// Centres the board at full size, hides its thumbnail and starts the overlay's "break
		// window" animation.
		int idx = mLists[GetCenterListIdx()].mIdx;
		SetBoard(idx, mClearStage, 0f, 1f);
		mBoards[idx].HideThumbnail();
		mAnimBoard.gameObject.SetActive(true);
		mAnimBoard.enabled = true;
		mAnimBoard.Play("break window");
	}
	
	//--------------------------------------------------------
	// アニメ掲示板終了)
	//--------------------------------------------------------
	private void FinishAnimBoard() {
		Sound.Play(Sound.eSND.THUMB_ON);
		// Clears mMoveX and has the centre board show its thumbnail, continuing in
		// FinishShowThumbnail.
		mMoveX = 0f;
		mBoards[mLists[GetCenterListIdx()].mIdx].ShowThumbnail(FinishShowThumbnail);
	}
	
	//--------------------------------------------------------
	// サムネイル登場終了)
	//--------------------------------------------------------
	private void FinishShowThumbnail() {
		// A pending achievement popup disables the component so Update stops; the popup sits 5
		// units in front of the camera in z, and its callback re-enables it.
		if ( AchieveData.IsOpenPopup() ) {
			enabled = false;
			Vector3 wpos = Camera.main.transform.position;
			wpos.z += 5;
			PopupAchieve.mInst.Init(wpos, FinishPopupAchieve);
		} else {
			FinishPopupAchieve();
		}
	}
	
	//--------------------------------------------------------
	// ポップアップ終了)
	//--------------------------------------------------------
	private void FinishPopupAchieve() {
		enabled = true;

		// クラス
		if ( GameData.IsOpenClass() ) {
			KeyLock.mInst.SetLock(true);
			GameData.CloseClass();
			int cls = (int)GameData.TClass;
			SetTitle(cls);
			mAnimTitle.gameObject.SetActive(true);
			mDelay = 0f;
			mClearAction = true;
			Sound.Play(Sound.eSND.STORY_BOMB);
			SetState(eSTATE.CLASS_UP);
		} else {
			SetState(eSTATE.SELECT);
		}
	}
	
	//--------------------------------------------------------
	// アニメ数字開始)
	//--------------------------------------------------------
	private IEnumerator StartBreakClass() {
		yield return new WaitForSeconds(0.1f);
		mAnimTitle.enabled = true;
		mAnimTitle.Play("break class");
	}

	//--------------------------------------------------------
	// クラス破壊終了)
	//--------------------------------------------------------
	private void FinishBreakClass() {
		SetState(eSTATE.SELECT);
	}

	//--------------------------------------------------------
	// 状態設定)
	//--------------------------------------------------------
	private void SetState(eSTATE _state) {
		mState = _state;
		// Both walking states start animation "6" and the walk sound; CHAR_IN stops the sound when
		// it lands.
		if ( mState == eSTATE.CHAR_IN || mState == eSTATE.CHAR_OUT ) {
			mAnimPlayer.Play("6");
			Sound.Play(Sound.eSND.WALK, 0.3f);
		} else if ( mState == eSTATE.SELECT ) {
			KeyLock.mInst.SetLock(false);
		}
	}
	
	//--------------------------------------------------------
	// 左右矢印更新)
	//--------------------------------------------------------
	private void UpdateArrowLR() {
		int stage = mLists[GetCenterListIdx()].mStage;
		// Only the arrow at the limit is hidden at stage 1 or at the map maximum; the other arrow
		// keeps its last state.
		if ( stage <= 1 ) {
			mLeftArrow.gameObject.SetActive(false);
		} else if ( stage >= GameData.MAX_STORY_MAP_CNT ) {
			mRightArrow.gameObject.SetActive(false);
		} else {
			mLeftArrow.gameObject.SetActive(true);
			mRightArrow.gameObject.SetActive(true);
		}
	}
	
	//--------------------------------------------------------
	// 左右矢印アニメ)
	//--------------------------------------------------------
	private IEnumerator AnimArrowLR(int _idx) {
		// Once a second it re-checks the arrows and swaps their sprites between arrow_1 and
		// arrow_2 (only in the middle range), then starts a fresh copy of itself, so it keeps
		// running for as long as the object can run coroutines.
		yield return new WaitForSeconds(1f);
		int stage = mLists[GetCenterListIdx()].mStage;
		if ( stage <= 1 ) {
			mLeftArrow.gameObject.SetActive(false);
		} else if ( stage >= GameData.MAX_STORY_MAP_CNT ) {
			mRightArrow.gameObject.SetActive(false);
		} else {
			mLeftArrow.gameObject.SetActive(true);
			mRightArrow.gameObject.SetActive(true);
			mLeftArrow.SetSprite("arrow_" + _idx);
			mRightArrow.SetSprite("arrow_" + _idx);
		}
		
		if ( _idx == 1 ) {
			_idx = 2;
		} else {
			_idx = 1;
		}
		StartCoroutine(AnimArrowLR(_idx));
	}
	
	//--------------------------------------------------------
	// タイトル設定)
	//--------------------------------------------------------
	private void SetTitle(int _idx) {
		mTitle.gameObject.SetActive(false);
		// A negative index leaves the title hidden; Korean and Spanish get their own sprites, and
		// every other language uses the _en sprite.
		if ( _idx >= 0 ) {
			mTitle.gameObject.SetActive(true);
			SystemLanguage lang = Application.systemLanguage;
			if ( lang == SystemLanguage.Korean ) {
				mTitle.SetSprite("dn_" + _idx + "_ko");
			} else if ( lang == SystemLanguage.Spanish ) {
				mTitle.SetSprite("dn_" + _idx + "_es");
			} else {
				mTitle.SetSprite("dn_" + _idx + "_en");
			}
		}
	}
}
