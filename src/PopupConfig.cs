/*
 * A settings popup that keeps volume (0 to 100) and vibration (0 or 1) in static fields, loads
 * them from PlayerPrefs in Awake and writes them back when it closes. Show pauses time, places the
 * popup in front of the given camera, works out the gauge bar's world X range from that position,
 * and redraws the icons, gauge and dial from the stored values. SetVolume is where volume gets
 * clamped, passed to Sound as a 0 to 1 rate, and drawn; SetGaugeVol turns a gauge bar position
 * back into a volume through it. ClickExit restores time, saves and then runs the callback given
 * to Show.
 */
using UnityEngine;

/// <summary>
/// 環境設定ポップアップ
/// </summary>
public class PopupConfig : MonoBehaviour {

	/// <summary>
	/// 音量用ゲージバーのX座標（左端）
	/// </summary>
	private const float GAUGE_BAR_MIN_X = -1.9f;

	/// <summary>
	/// 音量用ゲージバーのX座標（右端）
	/// </summary>
	private const float GAUGE_BAR_MAX_X = 1.9f;

	/// <summary>
	/// 設定ファイル名
	/// </summary>
	private const string CONFIG_FILE_NAME = "config.dat";

	/// <summary>
	/// The type passed to Show sets where this group sits and whether the privacy and terms buttons
	/// are visible; they are shown only for type 0.
	/// </summary>
	[SerializeField] private Transform mGroupSetting = null;
	[SerializeField] private GameObject mBtnPrivacy = null;
	[SerializeField] private GameObject mBtnTerms = null;
	/// <summary>
	/// Each array needs two entries: index 0 is shown for muted or vibration off, index 1 for
	/// audible or vibration on.
	/// </summary>
	[SerializeField] private Transform[] mImgSnds = null;
	[SerializeField] private Transform[] mImgVibs = null;
	[SerializeField] private Transform mGaugeBar = null;
	[SerializeField] private Transform mDialog = null;

	/// <summary>
	/// 音量
	/// </summary>
	private static int mSnd = 0;

	/// <summary>
	/// 以前の音量
	/// </summary>
	private static int mPrevSnd = 0;

	/// <summary>
	/// バイブレーション（0:OFF 1:ON）
	/// </summary>
	private static int mVib = 0;

	/// <summary>
	/// 自分自身への参照
	/// </summary>
	public static PopupConfig mInst = null;

	/// <summary>
	/// タイプ（0:タイトル 1:ゲーム）
	/// </summary>
	private static int mType = 0;

	/// <summary>
	/// 閉じるイベント
	/// </summary>
	private System.Action mClose = null;

	/// <summary>
	/// カメラ
	/// </summary>
	public static Camera mCam = null;

	/// <summary>
	/// 音量用ゲージバーの位置（最小値）
	/// </summary>
	private float mBarMinX;

	/// <summary>
	/// 音量用ゲージバーの位置（最大値）
	/// </summary>
	private float mBarMaxX;

	/// <summary>
	/// Any nonzero mVib reads as on.
	/// </summary>
	public static bool IsVib {
		get { return mVib == 0 ? false : true; }
	}
	
	//============================================================
	// UnityEvent
	//============================================================
	
	private void Awake()
	{
		mInst = this;
		// The popup starts hidden and disabled, so its Escape check in Update stays idle until
		// Show.
		enabled = false;
		gameObject.SetActive(false);
		transform.position = Vector3.zero;

		// These defaults match the fallbacks in Load, so a missing PlayerPrefs key gives the same
		// result.
		mVib = 1;
		mSnd = 100;

		Load();
	}

	private void Update()
	{
		// 戻るをチェック
		if (Input.GetKeyUp(KeyCode.Escape)) { ClickExit(); }
	}

	//============================================================
	// 環境設定
	//============================================================

	/// <summary>
	/// 読み込み
	/// </summary>
	private void Load()
	{
		// The keys "vib" and "snd" must match the ones in Save.
		mVib = PlayerPrefs.GetInt("vib", 1);
		mSnd = PlayerPrefs.GetInt("snd", 100);
	}

	/// <summary>
	/// 保存
	/// </summary>
	private void Save()
	{
		PlayerPrefs.SetInt("vib", PopupConfig.mVib);
		PlayerPrefs.SetInt("snd", PopupConfig.mSnd);
	}

	/// <summary>
	/// 文字列を返す
	/// </summary>
	/// <returns>詳細文字列</returns>
	public string ToStr()
	{
		// For example, vibration on with volume 80 gives "1\n80\n".
		return string.Empty + mVib + "\n" + mSnd + "\n";
	}

	/// <summary>
	/// 表示
	/// </summary>
	/// <param name="_type">表示タイプ</param>
	/// <param name="_cam">カメラ</param>
	/// <param name="_close">閉じるイベント</param>
	public void Show(int _type, Camera _cam, System.Action _close)
	{
		mType = _type;

		// Time is frozen while the popup is open; ClickExit sets the scale back to 1.
		Time.timeScale = 0f;
		enabled = true;
		gameObject.SetActive(true);

		mCam = _cam;
		// The popup goes one unit further along Z than the camera and at the camera's X and Y.
		Vector3 pos = mCam.transform.position;
		pos.z += 1f;
		transform.position = pos;

		// The gauge range follows the popup's X; for a camera at x = 10 it runs from 8.1 to 11.9.
		// SetVolume's gauge update relies on these values, so they must be set before it runs.
		mBarMinX = GAUGE_BAR_MIN_X + this.transform.position.x;
		mBarMaxX = GAUGE_BAR_MAX_X + this.transform.position.x;

		mPrevSnd = mSnd;
		SetVib(IsVib);
		SetVolume(mSnd);

		mClose = _close;

		// TITLE move
		if (_type == 0) {
			mGroupSetting.localPosition = new Vector3(0f, 1.3f, 0.0f);
			mBtnPrivacy.SetActive(true);
			mBtnTerms.SetActive(true);
		}
		// GAME move
		else {
			mGroupSetting.localPosition = new Vector3(0f, 0f, 0.0f);
			mBtnPrivacy.SetActive(false);
			mBtnTerms.SetActive(false);
		}
	}

	/// <summary>
	/// サウンドボタンを押した
	/// </summary>
	private void ClickSnd()
	{
		mPrevSnd = PopupConfig.mSnd;
		// This is a toggle that drops the previous level: any volume above 0 becomes 0, and 0
		// becomes 100.
		SetVolume(PopupConfig.mSnd <= 0 ? 100 : 0);
	}

	/// <summary>
	/// バイブボタンを押した
	/// </summary>
	private void ClickVib()
	{
		// DRARIRAUtil.Vib is called only when this click turns vibration on.
		SetVib(mVib == 0 ? true : false);
		if (mVib == 1) { DRARIRAUtil.Vib(); }
	}

	/// <summary>
	/// その他のアプリ
	/// </summary>
	private void ClickMore()
	{
		DRARIRAUtil.OpenURL("https://play.google.com/store/apps/developer?id=ExampleDeveloper");
	}

	/// <summary>
	/// 閉じるボタンを押した
	/// </summary>
	private void ClickExit()
	{
		Time.timeScale = 1f;
		enabled = false;
		gameObject.SetActive(false);

		// A muted volume stops every sound on exit. In game mode (type 1) the menu BGM is stopped
		// as well.
		if (mSnd <= 0) { Sound.StopAll(); }
		if (mType == 1) { Sound.Stop(Sound.eSND.MENU_BGM); }

		Save();

		// The callback runs last, so it can override the time scale set above, as
		// PopupRetry.CloseConfig does.
		if (null != mClose) { mClose(); }
	}

	/// <summary>
	/// 音量を設定（0 〜 100）
	/// </summary>
	/// <param name="_rate">割合</param>
	public void SetVolume(float _rate)
	{
		// The float is truncated and then clamped; 150.7 becomes 100 and -5 becomes 0.
		mSnd = (int)_rate;

		if (mSnd <= 0) { mSnd = 0; } else if (mSnd >= 100) { mSnd = 100; }

		Sound.SetVolume(GetVolume());
		SetSndIcon(mSnd);
		ResetGaugePos();
		RotateDialog(mSnd);

		// When the volume is audible, missing BGM is started. For type 0, TITLE_BGM starts at full
		// volume and MENU_BGM starts at volume 0 together. For type 1, MENU_BGM starts. A track
		// that is already playing is not restarted.
		if (mSnd > 0) {
			if (mType == 0) {
				if (!Sound.IsPlaying(Sound.eSND.TITLE_BGM)) {
					Sound.Play(Sound.eSND.TITLE_BGM, 1f);
					Sound.Play(Sound.eSND.MENU_BGM, 0f);
				}
			}
			else if (mType == 1) {
				if (!Sound.IsPlaying(Sound.eSND.MENU_BGM)) { Sound.Play(Sound.eSND.MENU_BGM); }
			}
		}
	}

	public static float GetVolume()
	{
		// For example, 75 gives 0.75.
		float snd = mSnd;
		float rate = snd / 100f;

		return rate;
	}

	/// <summary>
	/// サウンドのアイコンを設定
	/// </summary>
	/// <param name="_rate">割合</param>
	private void SetSndIcon(int _rate)
	{
		if (_rate <= 0) {
			mImgSnds[0].gameObject.SetActive(true);
			mImgSnds[1].gameObject.SetActive(false);
		}
		else {
			mImgSnds[0].gameObject.SetActive(false);
			mImgSnds[1].gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// バイブレーションを設定
	/// </summary>
	/// <param name="_b">バイブレーション設定</param>
	private void SetVib(bool _b) {
		if (_b) {
			mVib = 1;
			mImgVibs[0].gameObject.SetActive(false);
			mImgVibs[1].gameObject.SetActive(true);
		}
		else {
			mVib = 0;
			mImgVibs[0].gameObject.SetActive(true);
			mImgVibs[1].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// ゲージバーの位置を再設定
	/// </summary>
	private void ResetGaugePos()
	{
		// 音量用ゲージバーのX座標（最大）- X座標（最小）
		float temp = mBarMaxX - mBarMinX;

		// 1%分のピクセル量
		float plusPos = temp / 100;

		// With the range 8.1 to 11.9, one percent is 0.038, so volume 50 puts the bar at 8.1 + 1.9
		// = 10.0.
		SetGaugePos(mBarMinX + (mSnd * plusPos));
	}

	/// <summary>
	/// ゲージバーの位置をセット
	/// </summary>
	/// <param name="_x">X座標</param>
	public void SetGaugePos(float _x)
	{
		Vector3 pos = mGaugeBar.position;

		// The X value is clamped to the gauge range. The bar keeps its current Y and Z.
		if (_x <= mBarMinX) { _x = mBarMinX; }
		else if (_x >= mBarMaxX) { _x = mBarMaxX; }
		pos.x = _x;

		mGaugeBar.position = pos;
	}

	/// <summary>
	/// ゲージバーからボリュームを設定
	/// </summary>
	public void SetGaugeVol()
	{
		// 音量用ゲージバーのX座標（最大）- X座標（最小）
		float temp = mBarMaxX - mBarMinX;

		// mGaugeBar.position.xからゲージの最小地点を引いたピクセル量
		float calcPos = mGaugeBar.position.x - mBarMinX;

		// 0～100に変換した値
		float putRate = (calcPos / temp) * 100;

		// This is the inverse of ResetGaugePos: a bar at 10.0 in 8.1 to 11.9 gives 1.9 / 3.8 * 100
		// = 50. Fractions are truncated, so 49.99 becomes 49.
		SetVolume((int)putRate);
	}

	/// <summary>
	/// ダイアルを回転
	/// </summary>
	/// <param name="_rate">割合</param>
	private void RotateDialog(int _rate)
	{
		// Resetting first makes the angle absolute instead of adding up over calls. Each volume
		// unit turns the dial 3 degrees clockwise about Z, so 100 gives -300 degrees.
		mDialog.localRotation = Quaternion.identity;
		float rate = _rate;
		float bai = 3f;
		mDialog.Rotate(Vector3.forward, -(rate * bai));
	}

    /// <summary>
    /// Privacy Policy
    /// </summary>
    private void ClickPrivacy()
    {
		DRARIRAUtil.OpenURL("http://terms.game.example/stipulation_eng02.html");
    }

    /// <summary>
    /// Terms of Service
    /// </summary>
    private void ClickTerms()
    {
		DRARIRAUtil.OpenURL("http://terms.game.example/stipulation_eng01.html");
    }
}
