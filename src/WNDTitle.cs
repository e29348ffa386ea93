/*
 * Drives the title screen as a small state machine stepped in Update: state 0 waits for Start, 1
 * fades a black overlay out and starts the title music, 2 fades the logo in, 3 reveals the left
 * buttons and releases the key lock, and 4 pulses the focus sprite. In states 3 and 4, Escape
 * toggles an exit popup and freezes time. Button handlers disable the component, then either open
 * a popup whose close callback re-enables it, or start a fade whose callback switches the app
 * state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WNDTitle : MonoBehaviour
{

    [SerializeField]
    GameObject          mExitPopup;
    [SerializeField]
    tk2dSprite          mFocus;
    [SerializeField]
    tk2dSprite          mGamma;
    [SerializeField]
    Transform           mOpenFlame;
    [SerializeField]
    Transform           mFire;
    [SerializeField]
    tk2dSprite          mLogo;
    [SerializeField]
    Transform           mLeftBtns;
    [SerializeField]
    Transform           mCBOX_BTN;
    [SerializeField]
    tk2dSprite          mInfiniteBTN;


    /// <summary>
    /// Title sequence step from 0 to 4; Start moves it from 0 to 1 and Update advances the rest.
    /// </summary>
    int                 mState;
    /// <summary>
    /// Direction of the focus pulse: 0 fades out, 1 fades in.
    /// </summary>
    int                 mStateFocus;
    /// <summary>
    /// True while the Escape exit popup is shown and time is frozen; Update toggles it and the
    /// click and config handlers reset it.
    /// </summary>
    bool                mIsBackKeyPress;

    /// <summary>
    /// When true at Start, the flame intro plays; when true at state 3, game service login runs.
    /// Awake clears it.
    /// </summary>
    public static bool  mIsFirst = false;


    void Awake ()
    {
        mIsFirst            = false;

        mState              = 0;
        mStateFocus         = 0;
        mIsBackKeyPress     = false;    
        transform.position  = new Vector3( 0, 0, 10 );
        mGamma.transform.position   = new Vector3( 0, 0, 10 );
        // The flame animator stays off until the intro or ClickStory turns it on.
        mOpenFlame.GetComponent< Animator >().enabled   = false;
        // The collider stays off until state 3, so it can't be clicked during the fade-ins.
        mCBOX_BTN.GetComponent< BoxCollider2D >().enabled   = false;

        // Key input stays locked until state 3 unlocks it.
        KeyLock.mInst.SetLock( true );
    }

    IEnumerator Start ()
    {
        // Update does nothing until this delay ends and mState becomes 1.
        yield return  new WaitForSeconds( 0.5f );

        if( mIsFirst )
        {
            Sound.Play( Sound.eSND.MAINFLAME );
            mOpenFlame.GetComponent< Animator >().enabled   = true;
            mOpenFlame.position = new Vector3( 0, mOpenFlame.position.y, 5 );
            yield return new WaitForSeconds( 0.5f );
            mFire.position      = new Vector3( 0, 0, 15 );
            yield return new WaitForSeconds( 0.2f );
        }

        mState              = 1;

    }

    void Pause ()
    {

    }

    void Resume ()
    {

    }

    void SetEnable( bool _b )
    {
        enabled     = _b;
    }

    void Update ()
    {
        // Escape is ignored until the logo is fully shown, and while a handler has disabled the
        // component.
        if( enabled && 2 < mState && Input.GetKeyUp( KeyCode.Escape ) )
        {
            mIsBackKeyPress     = (mIsBackKeyPress) ? false : true;
            Time.timeScale      = (mIsBackKeyPress) ? 0.0f : 1.0f;

            if( mIsBackKeyPress )
            {
                // The popup is placed one unit further along z than a camera found by
                // FindObjectOfType.
                Camera cam                  = (Camera)FindObjectOfType( typeof( Camera ) );
                Vector3 camPos              = cam.transform.position;
                mExitPopup.SetActive( true );
                mExitPopup.transform.position   = new Vector3( camPos.x, camPos.y, camPos.z + 1 );
            }
            else
            {
                mExitPopup.SetActive( false );
            }

            // Returning skips the title animation step for this frame.
            return;
        }

        if( mState == 1 )
        {
            float alpha         = mGamma.color.a;
            // At 0.5 per second, a fully opaque overlay takes two seconds to clear.
            alpha               -= Time.deltaTime * 0.5f;

            if( 0.0f < alpha )
            {
                mGamma.color    = new Color( 0, 0, 0, alpha );
            }
            else
            {
                // At zero alpha the overlay is hidden. If title music is already playing, it is
                // rebalanced by raising its volume and lowering the menu track. Otherwise both
                // tracks start, with the menu track silent.
                mGamma.gameObject.SetActive( false );
                mState          = 2;

                //타이틀 로직 사운드 시작
                if( Sound.IsPlaying( Sound.eSND.TITLE_BGM ) == false )
                {
                    Sound.Play( Sound.eSND.TITLE_BGM, 1.0f );
                    Sound.Play( Sound.eSND.MENU_BGM, 0.0f );
                }
                else
                {
                    App.mInst.VolumeUp( Sound.eSND.TITLE_BGM );
                    App.mInst.VolumeDown( Sound.eSND.MENU_BGM );
                }
            }
        }
        else if( mState == 2 )
        {
            float alpha         = mLogo.color.a;
            alpha               += Time.deltaTime * 0.5f;

            if( alpha < 1.0f )
            {
                mLogo.color     = new Color( 1, 1, 1, alpha );
            }
            else
            {
                // Snapping to white leaves alpha exactly 1 instead of the last step's value.
                mLogo.color     = Color.white;
                mState          = 3;
            }
        }
        else if( mState == 3 )
        {
            mLeftBtns.gameObject.SetActive( true );
            mCBOX_BTN.GetComponent< BoxCollider2D >().enabled   = true;
            mState              = 4;
            // Input is unlocked only once the buttons are clickable.
            KeyLock.mInst.SetLock( false );

            if( mIsFirst )
            {
                GameCenterLogin( null );
            }
        }
        else if( mState == 4 )
        {
            // Alpha ping-pongs between 0 and 1 at 0.5 per second, clamping at each end before
            // reversing, so a full cycle takes four seconds.
            float alpha         = mFocus.color.a;
            if( mStateFocus == 0 )
            {
                alpha               -= Time.deltaTime * 0.5f;
                if( alpha < 0 )
                {
                    alpha           = 0;
                    mStateFocus     = 1;
                }
            }
            else
            {
                alpha               += Time.deltaTime * 0.5f;
                if( 1.0f < alpha )
                {
                    alpha           = 1.0f;
                    mStateFocus     = 0;
                }
            }
            mFocus.color        = new Color( 1f, 1f, 1f, alpha );
        }

    }

    void OnStory()
    {
        Sound.Stop( Sound.eSND.MAINFLAME );

        // Picks the stage after the last cleared one, capped at MAX_STORY_MAP_CNT; for example,
        // with a cap of 10 and ClearStage 10, stage 11 becomes 10.
        int stage               = GameData.ClearStage + 1;
        if( GameData.MAX_STORY_MAP_CNT <= stage )
        {
            stage               = GameData.MAX_STORY_MAP_CNT;
        }
        GameData.Stage          = stage;

        App.SetState( App.eSTATE.STORY );
    }

    void ClickStory()
    {
        // Disabling stops Update, so Escape handling and the focus pulse halt; the scene change
        // happens in the OnStory callback passed to the fade.
        enabled                 = false;
        mOpenFlame.gameObject.SetActive( true );

        Animator anim           = mOpenFlame.GetComponent< Animator >();
        anim.enabled            = true;
        anim.Play( "open flame" );
        CFadeBG.mInst.SetState( CFadeBG.eSTATE.FADE_IN, Camera.main, OnStory, 0.1f );
    }

    void OnInfinity()
    {
        App.SetState( App.eSTATE.INFINITY );
    }

    void ClickInfinity()
    {
        enabled                 = false;
        CFadeBG.mInst.SetState( CFadeBG.eSTATE.FADE_IN, Camera.main, OnInfinity, 0.1f );
    }

    void ClickPBox()
    {
        Vector3 pos         = Camera.main.transform.position;
        pos.z               += 1;

        enabled             = false;
        // ClosePopupShop is passed as the close callback and re-enables this component.
        PopupShop.mInst.Init( pos, ClosePopupShop );
    }

    void ClosePopupShop()
    {
        enabled             = true;
    }

    void OnCollection()
    {
        Sound.Stop( Sound.eSND.MAINFLAME );
        App.SetState( App.eSTATE.COLLECTION );
    }

    void ClickCollection()
    {
        enabled                 = false;
        CFadeBG.mInst.SetState( CFadeBG.eSTATE.FADE_IN, Camera.main, OnCollection, 0.1f );
    }

    /// <summary>
    /// Maps a yes or no exit-dialog result onto the matching click handler.
    /// </summary>
    void OnExitResult( bool _b)
    {
        if(_b == true)
        {
            ClickYes();
        }
        else
        {
            ClickNo();
        }
    }

    public void ClickYes()
    {
        mExitPopup.SetActive( false );
        SetEnable( false );
        // Time stays frozen and Update stays off while the app quits.
        mIsBackKeyPress     = true;
        Time.timeScale      = 0.0f;
        Application.Quit();
    }

    public void ClickNo()
    {
        mExitPopup.SetActive( false );
        SetEnable( true );
        mIsBackKeyPress     = false;
        Time.timeScale      = 1.0f;
    }

    void ClickConfig()
    {
        // Time is frozen while the config popup is open; CloseConfig restores it and re-enables
        // the component.
        Time.timeScale      = 0.0f;
        SetEnable( false );
        mIsBackKeyPress     = false;
        PopupConfig.mInst.Show( 0, Camera.main, CloseConfig );
    }

    void CloseConfig()
    {
        Time.timeScale      = 1.0f;
        SetEnable( true );
        mIsBackKeyPress     = false;
    }

    void GameCenterLogin( System.Action< bool > _callback )
    {
        // When already authenticated, nothing runs and the callback is never invoked.
        if( DRARIRAGoogleGameCenter.Authenticated == false )
        {
            App.StartIndicator();
            DRARIRAGoogleGameCenter.Authenticate( ( bool _ret )=>
                {
                    // The callback runs before achievements are synced and before the indicator
                    // stops.
                    if( _callback != null ) _callback( _ret );
                    // Replays locally earned achievements: achievement types 0 to 21 are checked
                    // by index, and each completed one is unlocked with the ACHIEVE_IDS entry at
                    // the same index.
                    int cnt         = 22;
                    for( int i = 0 ; i < cnt ; ++i )
                    {
                        if( AchieveData.IsComplete( (AchieveData.eTYPE)i ) )
                        {
                            DRARIRAGoogleGameCenter.UnlockAchievement( AchieveData.ACHIEVE_IDS[i], null );
                        }
                    }
                    App.StopIndicator();
                });
        }
    }

    void ClickGameCenter()
    {
        if( DRARIRAGoogleGameCenter.Authenticated )
        {
            DRARIRAGoogleGameCenter.ShowAchievements();
        }
        else
        {
            // Achievements are shown only when login succeeds.
            GameCenterLogin( (bool _ret)=>{
                if( _ret )
                {
                    DRARIRAGoogleGameCenter.ShowAchievements();
                }
            });
        }
    }   
}
