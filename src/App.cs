/*
 * Boots the game and switches between screens. Awake records a first-install flag in PlayerPrefs
 * and initialises GameData before AchieveData. It then seeds the random generator, removes the
 * achievement and collection popups once everything is collected, and opens the title screen.
 * SetState replaces the single current window prefab, and StartIndicator picks the camera that
 * matches the current state. VolumeDown and VolumeUp fade a sound one step per frame.
 */
using UnityEngine;
using System.Collections;

public class App : MonoBehaviour
{
    public enum eSTATE
    {
        INIT = 0,
        TITLE,
        COLLECTION,
        STORY,
        INFINITY,
        PLAY,
    }

    //------------------------------------------
    public const float W  = 640f;
    /// <summary>
    /// With W this is the 640 by 1136 design size that AppStart also uses. CW and CH are half of
    /// each.
    /// </summary>
    public const float H  = 1136f;
    public const float CW = 320f;
    public const float CH = 568f;



    public static App mInst = null;
    /// <summary>
    /// Starts as INIT, the enum's zero default. SetState reads it to tell the first title screen
    /// from a later one.
    /// </summary>
    private static eSTATE mState;
    private static GameObject mWND;
    private static Camera mMainCam;
    public static int PLAY_CNT { get; set; }

    [SerializeField]
    private GameObject mAchievePopup;
    [SerializeField]
    private GameObject mCollectionPopup;

    public static bool IsInstall = false;


    void Awake()
    {
        mInst = this;

        PLAY_CNT = 0;

        IsInstall = false;

        // The key is written on the first run, so IsInstall is true only in the session that first
        // sets it.
        if (PlayerPrefs.GetInt("installplay", 0) <= 0)
        {
            PlayerPrefs.SetInt("installplay", 1);
            IsInstall = true;
        }

        mMainCam = Camera.main;
        
        // Order matters here, because AchieveData.Init checks every achievement against GameData.
        GameData.Init();
        AchieveData.Init();
        
        DRARIRAUtil.RandSeed((int)System.DateTime.Now.Ticks);
        
        DRARIRANativeUtil.SetHideSystemUI(true);


        //  이미 다모았을 경우 이미지 삭제
        if (AchieveData.IsCompleteAll())
        {
            Destroy(mAchievePopup);
            mAchievePopup = null;
        }


        //  이미 다모았을 경우 이미지 삭제
        if (GameData.IsCompleteCollection())
        {
            Destroy(mCollectionPopup);
            mCollectionPopup = null;
        }


        SetState(eSTATE.TITLE);
    }


    /// <summary>
    /// Only one window exists at a time: the previous one is destroyed before the new prefab is
    /// loaded at z 10.
    /// </summary>
    public static void SetState(eSTATE _state)
    {
        if (mWND != null)
        {
            Destroy(mWND);
        }

        mWND = null;


        mMainCam.gameObject.SetActive(true);
        Vector3 tmpPos = new Vector3(0f, 0f, 10f);


        if (_state == eSTATE.TITLE)
        {
            mWND = (GameObject)Instantiate(DRARIRAUtil.LoadRes("Prefab/WNDTitle"), tmpPos, Quaternion.identity);

            if (mState == eSTATE.INIT)
            {
                WNDTitle.mIsFirst = true;
            }
            else
            {
                WNDTitle.mIsFirst = false;
            }
        }
        else if (_state == eSTATE.COLLECTION)
        {
            mWND = (GameObject)Instantiate(DRARIRAUtil.LoadRes("Prefab/WNDCollection"), tmpPos, Quaternion.identity);
        }
        else if (_state == eSTATE.STORY)
        {
            mWND = (GameObject)Instantiate(DRARIRAUtil.LoadRes("Prefab/WNDStory"), tmpPos, Quaternion.identity);
        }
        else if (_state == eSTATE.INFINITY)
        {
            mWND = (GameObject)Instantiate(DRARIRAUtil.LoadRes("Prefab/WNDInfinity"), tmpPos, Quaternion.identity);
        }
        else if (_state == eSTATE.PLAY)
        {
            // The play window uses its own camera, WNDPlay.mCam, so the main camera is turned off.
            // StartIndicator follows the same split.
            mMainCam.gameObject.SetActive(false);
            mWND = (GameObject)Instantiate(DRARIRAUtil.LoadRes("Prefab/WNDPlay"), tmpPos, Quaternion.identity);
        }

        mState = _state;
    }

    public static void StartIndicator()
    {
        if (mState == eSTATE.PLAY)
        {
            DRARIRAIndicator.Show(WNDPlay.mCam);
        }
        else
        {
            DRARIRAIndicator.Show(mMainCam);
        }
    }

    public static void StopIndicator()
    {
        DRARIRAIndicator.Hide();
    }


    public void VolumeDown(Sound.eSND _idx)
    {
        StartCoroutine(UpdateVolumeDown(_idx, 100f));
    }

    /// <summary>
    /// Each step waits a frame, sets the volume to _rate / 100 and starts the next step with _rate
    /// lowered by one. Starting from 100, the fade reaches 0 after about 101 frames.
    /// </summary>
    IEnumerator UpdateVolumeDown(Sound.eSND _idx, float _rate)
    {
        yield return new WaitForEndOfFrame();

        if (_rate <= 0)
        {
            Sound.SetVolume(_idx, 0f);
            StopCoroutine("UpdateVolumeDown");
            yield break;
        }
        else
        {
            Sound.SetVolume(_idx, _rate / 100);
        }

        StartCoroutine(UpdateVolumeDown(_idx, _rate - 1f));
    }

    public void VolumeUp(Sound.eSND _idx)
    {
        StartCoroutine(UpdateVolumeUp(_idx, 0f));
    }

    /// <summary>
    /// Mirrors UpdateVolumeDown: starting from 0, the rate climbs by one per frame until 100 sets
    /// full volume.
    /// </summary>
    IEnumerator UpdateVolumeUp(Sound.eSND _idx, float _rate)
    {
        yield return new WaitForEndOfFrame();

        if (_rate >= 100)
        {
            Sound.SetVolume(_idx, 1f);
            StopCoroutine("UpdateVolumeUp");
            yield break;
        }
        else
        {
            Sound.SetVolume(_idx, _rate / 100);
        }

        StartCoroutine(UpdateVolumeUp(_idx, _rate + 1f));
    }
}
