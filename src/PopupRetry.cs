/*
 * A pause popup for the play screen. Showing it freezes time and plays the popup sound. Exit and
 * retry unfreeze time and start a CFadeBG fade that finishes with WNDPlay.GoBack or WNDPlay.Init.
 * Back resumes play by re-enabling WNDPlay and the input UI. The config button opens PopupConfig
 * in game mode, and CloseConfig freezes time again because PopupConfig sets it back to 1 on exit.
 */
using UnityEngine;

public class PopupRetry : MonoBehaviour {

	[SerializeField] private WNDPlay mWNDPlay = null;
	[SerializeField] private tk2dSprite mSetting = null;

	//============================================================
	// UnityEvent
	//============================================================

	private void Awake()
	{
		enabled = false;
		gameObject.SetActive(false);
	}
	
	//============================================================
	// 表示/非表示
	//============================================================

	public void SetVisible(bool _b)
	{
		enabled = _b;
		gameObject.SetActive(_b);

		if (_b) {
			Time.timeScale = 0f;
			Sound.Play(Sound.eSND.POPUP);
		}
	}
	
	//============================================================
	// UIイベント
	//============================================================

	/// <summary>
	/// 終了ボタンを押した
	/// </summary>
	private void ClickExit()
	{
		Time.timeScale = 1f;
		enabled = false;
		gameObject.SetActive(false);

		CFadeBG.mInst.SetState(CFadeBG.eSTATE.FADE_IN, WNDPlay.mCam, mWNDPlay.GoBack, 0.1f);
	}

	/// <summary>
	/// リトライボタンを押した
	/// </summary>
	private void ClickRetry()
	{
		Time.timeScale = 1f;
		enabled = false;
		gameObject.SetActive(false);

		CFadeBG.mInst.SetState(CFadeBG.eSTATE.FADE_IN, WNDPlay.mCam, mWNDPlay.Init, 0.1f);
	}

	/// <summary>
	/// もどるボタンを押した
	/// </summary>
	private void ClickBack()
	{
		Time.timeScale = 1f;
		enabled = false;
		gameObject.SetActive(false);
		mWNDPlay.enabled = true;
		// Play is resumed by clearing the popup flag and unlocking input together with re-enabling
		// WNDPlay.
		WNDPlay.mIsPopup = false;

		UI.mInst.SetInputLock(false);
		UI.mInst.SetVisibleInput(true);

		mWNDPlay.SetEnable(true);
	}
	
	private void Update()
	{
		// 戻るをチェック
		if (enabled) {
			if (Input.GetKeyUp(KeyCode.Escape)) {
				ClickBack();
			}
		}
	}

	private void ClickConfig()
	{
		// Disabling this component stops its Escape handler while the config popup is open, so
		// only PopupConfig reacts to Escape.
		enabled = false;
		mSetting.gameObject.SetActive(false);
		// Type 1 chooses the game layout and the menu BGM handling in PopupConfig.
		PopupConfig.mInst.Show(1, WNDPlay.mCam, CloseConfig);
	}

	private void CloseConfig()
	{
		Time.timeScale = 0f;
		enabled = true;
		mSetting.gameObject.SetActive(true);
	}
}
