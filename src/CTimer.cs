/*
 * Counts down a time limit and shows it as minutes, seconds and hundredths in pairs of digit
 * sprites. While running it alternates between waiting and a half-second alert that shakes the
 * camera, plays a bomb sound, vibrates when enabled and passes the remaining whole seconds to
 * TimeAttack. When time runs out it shows zero, disables itself and calls GameOver(0). Awake
 * leaves it hidden and disabled; Init shows and loads it, and StartTimer enables the per-frame
 * countdown.
 */
using UnityEngine;

/// <summary>
/// 타이머, 00:00:00 형식이다.
/// </summary>
public class CTimer : MonoBehaviour {
    [SerializeField] private TimeAttack mTimeAttack;
    [SerializeField] private tk2dSprite[] mMins;
    [SerializeField] private tk2dSprite[] mSecs;
    [SerializeField] private tk2dSprite[] mMSecs;

    public static CTimer mInst = null;
    private float mTime;
    
    private float mDelay;
    private int mState;

    private bool mIsPause;
    private bool mCamShake;
    void Awake()
    {
        mInst = this;
        // Update stays off until StartTimer or ResumeTimer enables the component.
        this.enabled = false;
        this.gameObject.SetActive(false);
        mDelay = 0;
        mState = 0;
	}

    void Update()
    {
        // While paused the time does not advance.
        if (this.mIsPause) { return; }
        if (this.mTime > 0)
        {
            float dt = Time.deltaTime;
            this.mTime -= dt;
            this.Set(this.mTime);

            // State 0 waits out mDelay before the alert; state 1 holds the shake for 0.5 seconds,
            // then picks the next wait from the remaining time.
            if (this.mState == 0)
            {
                this.mDelay -= dt;
                if (this.mDelay <= 0)
                {
                    mDelay = 0.5f;
                    this.mState = 1;
                    GameCam.mIsShake = true;
                    Sound.Play(Sound.eSND.STORY_BOMB);
                    if (PopupConfig.IsVib)
                    {
                        DRARIRAUtil.Vib();
                    }
                    this.mTimeAttack.Init((int)this.mTime);
                }
            }
            else
            {
                this.mDelay -= dt;
                if (this.mDelay <= 0)
                {
                    GameCam.mIsShake = false;
                    mDelay = GetDelay((int)this.mTime);
                    mState = 0;
                }
            }
        }
        else
        {
            this.Set(0);
            this.enabled = false;
            // Disabling the component first stops Update, so GameOver is called only once.
            WNDPlay.mInst.GameOver(0);
        }
    }

    private void Init(int _t)
    {
        this.gameObject.SetActive(true);
        this.mState = 0;
        this.mTime = _t;
        Set(this.mTime);
        this.mDelay = GetDelay(_t);
    }

    private float GetDelay(int _t)
    {
        
        float v = 60;

        // Wait between alerts shrinks as time runs down: 25 seconds left gives 10, 11 or fewer
        // gives 1, and over 181 gives 60.
        if (_t <= 11)
        {
            v = 1;
        }
        else if (_t <= 31)
        {
            v = 10;
        }
        else if (_t <= 181)
        {
            v = 30;
        }
        return v;
    }

    public void StartTimer()
    {
        this.mIsPause = false;
        this.enabled = true;
        Sound.Play(Sound.eSND.TIMEATTACK, 0.3f);
    }

    public void PauseTimer()
    {
        // Shake state is saved so ResumeTimer can restore it.
        this.mCamShake = GameCam.mIsShake;
        GameCam.mIsShake = false;
        this.mIsPause = true;
        this.enabled = false;
        this.mTimeAttack.enabled = false;
        Sound.Stop(Sound.eSND.TIMEATTACK);
    }

    public void ResumeTimer()
    {
        GameCam.mIsShake = this.mCamShake;
        this.mIsPause = false;
        this.enabled = true;
        this.mTimeAttack.enabled = true;
        if (!Sound.IsPlaying(Sound.eSND.TIMEATTACK))
        {
            Sound.Play(Sound.eSND.TIMEATTACK, 0.3f);
        }
    }

    public void StopTimer()
    {
        this.enabled = false;
        Sound.Stop(Sound.eSND.TIMEATTACK);
    }
    /// <summary>
    /// 타이머의 시간 셋팅을 분, 초, 1/100초로 나누어 처리한다.
    /// </summary>
    /// <param name="_t">초 단위 시간</param>
    private void Set(float _t)
    {
        if (_t <= 0)
        {
            for (int i = 0; i < 2; i++)
            {
                mMins[i].SetSprite("s_n_0");
                mSecs[i].SetSprite("s_n_0");
                mMSecs[i].SetSprite("s_n_0");
            }
            return;
        }

        int n = (int)_t;
        int mins = n / 60;
        int secs = n % 60;
        // Hundredths come from the fractional part: 12.345 gives 1234.5, truncated to 1234, then
        // 34.
        float f = _t * 100f;
        int msecs = (int) f; 
        msecs %= 100;
        
        string s = "" + mins;
        int size = s.Length;
        
        if (mins < 10)
        {
            mMins[0].SetSprite("s_n_0");
        }
        // Digits go right to left: 5 minutes sets mMins[1] to 5, with mMins[0] set to 0 above.
        for (int i = 0; i < size; i++)
        {
            mMins[1-i].SetSprite("s_n_" + (mins % 10));
            mins /= 10;
        }
                
        if (secs < 10)
        {
            mSecs[0].SetSprite("s_n_0");
        }
        s = "" + secs;
        size = s.Length;
        for (int i = 0; i < size; i++)
        {
            mSecs[1-i].SetSprite("s_n_" + (secs % 10));
            secs /= 10;
        }

        if (msecs < 10)
        {
            mMSecs[0].SetSprite("s_n_0");
        }
        s = "" + msecs;
        size = s.Length;
        for (int i = 0; i < size; i++)
        {
            mMSecs[1-i].SetSprite("s_n_" + (msecs % 10));
            msecs /= 10;
        }
    }
}
