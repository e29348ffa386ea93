/*
 * A static wrapper over the AudioSource components on this GameObject, each reached by casting an
 * eSND value to an array index, so the component order must follow the enum order. Awake collects
 * the sources and Start applies PopupConfig's stored volume. The master volume mVolume scales the
 * volume given to Play and caps each source's volume; a master of 0 turns on mute, and Play then
 * returns without playing.
 */
using UnityEngine;

public class Sound : MonoBehaviour {

	public enum eSND {
		TITLE_BGM = 0,
		HAMMER1,
		HAMMER2,
		ITEM,
		MAINFLAME,
		OIL1,
		OIL2,
		OPENDOOR,
		STARTDOOR,
		TELEPORT,
		WALK,
		WARPZONE,
		BOXMOVE,
		ACHIEVEMENT,
		BUBBLE,
		COLLEC_DRAG,
		COLLEC_FIND,
		INFI_1,
		INFI_2,
		INFI_3,
		INFI_4,
		INFI_BOX,
		POPUP,
		STORY_BOMB,
		STORY_SELECT,
		THUMB_ON,
		THUMB_PASS,
		TIMEATTACK,
		MENU_BGM,
		BUTTON_CLICK,
		GAMEOVER1,
		GAMEOVER2,
	}

	/// <summary>
	/// 音量
	/// </summary>
	public static float mVolume;

	/// <summary>
	/// オーディオリスト
	/// </summary>
	private static AudioSource[] arrSnd = null;

	/// <summary>
	/// ミュート中か
	/// </summary>
	private static bool IsMute{ get; set; }

	void Awake()
	{
		mVolume = 1.0f;
		IsMute = false;

		// Source i is the sound for eSND value i.
		arrSnd = GetComponents<AudioSource>();
	}

	void Start()
	{
		SetVolume(PopupConfig.GetVolume());
	}

	public static void Play(eSND _idx)
	{
		// The sound starts from the beginning at full relative volume.
		Play(_idx, 1.0f);
	}

	public static void Play(eSND _idx, float _time, float _volume)
	{
		if (IsMute) { return; }

		int idx = (int)_idx;
		arrSnd[idx].time = _time;
		// For example, playing at 0.5 with a master of 0.8 gives 0.4.
		arrSnd[idx].volume = _volume * mVolume;
		arrSnd[idx].Play();
	}

	public static void Play(eSND _idx, float _volume)
	{
		Play(_idx, 0.0f, _volume);
	}

	public static void StopAll()
	{
		for (int i = 0; i < arrSnd.Length; i++){
			Sound.Stop((eSND)i);
		}
	}

	public static void Stop(eSND _idx)
	{
		int idx = (int)_idx;
		arrSnd[idx].Stop();
	}

	public static bool IsPlaying(eSND _idx)
	{
		int idx = (int)_idx;
		bool b = arrSnd[idx].isPlaying;
		return b;
	}

	public static void SetVolume(float _volume)
	{
		if (_volume <= 0f){ _volume = 0f; }
		else if (_volume >= 1f){ _volume = 1f; }

		mVolume = _volume;
		// Mute is set only by this method.
		IsMute = (_volume <= 0f) ? true : false;

		for (int i = 0; i < arrSnd.Length; i++) {
			SetVolume((eSND)i, mVolume);
		}
	}

	public static void SetVolume(eSND _idx, float _volume)
	{
		// A request above the master is capped; 1.0 with a master of 0.6 gives 0.6.
		if (_volume > mVolume) { _volume = mVolume; }
		int idx = (int)_idx;
		arrSnd[idx].volume = _volume;
	}

	public static float GetVolume(eSND _idx)
	{
		int idx = (int)_idx;
		float vol = arrSnd[idx].volume;
		return vol;
	}

	public static float GetCurrTime(eSND _idx)
	{
		int idx = (int)_idx;
		float time = arrSnd[idx].time;
		return time;
	}

	public static float GetLength(eSND _idx)
	{
		int idx = (int)_idx;
		float length = arrSnd[idx].clip.length;
		return length;
	}
}
