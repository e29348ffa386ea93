using System;
using UnityEngine;

/// <summary>
/// 컬렉션 팝업. Shows a memory's picture: a newly found one from the memory box (owned and saved
/// here), or an owned one from the Collection screen. A tap or the back key closes it.
/// </summary>
public class PopupCollection : MonoBehaviour {
    [SerializeField]
    private tk2dSprite mPicture = null;
    private System.Action mOnClose = null;
    public static PopupCollection mInst = null;
    private bool mIsNew;
    private bool mIsTouch;
    private float mTimeScale;

    //============================================================
    // UnityEvent
    //============================================================
    private void Awake()
    {
        PopupCollection.mInst = this;
        this.enabled = false;
        this.gameObject.SetActive(false);
    }

    private void Update()
    {
        // Only a touch that starts while the popup is open closes it.
        if (Input.GetMouseButtonDown(0))
        {
            this.mIsTouch = true;
        }
        if ((this.mIsTouch && Input.GetMouseButtonUp(0)) || Input.GetKeyUp(KeyCode.Escape))
        {
            this.ClickClose();
        }
    }

    //============================================================
    // 표시/비표시
    //============================================================

    /// <summary>
    /// With _isNew the memory was just found: it is owned and saved, and the memory achievements it
    /// completes are queued for PopupAchieve.
    /// </summary>
    public void Init(bool _isNew, int _idx, Vector3 _pos, System.Action _onClose)
    {
        this.mIsNew = _isNew;
        if (_isNew)
        {
            GameData.SetHaveCollection(_idx, true);
            GameData.IsNewCollection = true;
            GameData.SaveCollection();
            for (int i = (int)AchieveData.eTYPE.MEMORY_1_COLLECTED; i <= (int)AchieveData.eTYPE.DREAM_STAR_COLLECTED; ++i)
            {
                if (AchieveData.Check((AchieveData.eTYPE)i))
                {
                    AchieveData.Add((AchieveData.eTYPE)i);
                }
            }
            Sound.Play(Sound.eSND.COLLEC_FIND);
        }

        this.mTimeScale = Time.timeScale;
        Time.timeScale = 0f;
        this.mIsTouch = false;
        this.enabled = true;
        this.gameObject.SetActive(true);
        this.transform.position = _pos;
        this.mOnClose = _onClose;

        // Memories 0-19 are A_1 to A_20 and 20-39 are B_1 to B_20, as on the Collection screen.
        this.mPicture.SetSprite((_idx < 20 ? "A_" : "B_") + (_idx % 20 + 1));
    }

    public void Init(int _idx, Vector3 _pos, System.Action _onClose)
    {
        this.Init(false, _idx, _pos, _onClose);
    }

    /// <summary>
    /// 닫기. After a new memory, pending achievements open PopupAchieve here, which takes over the
    /// close callback.
    /// </summary>
    private void ClickClose()
    {
        Time.timeScale = this.mTimeScale;
        this.enabled = false;
        this.gameObject.SetActive(false);
        System.Action onClose = this.mOnClose;
        this.mOnClose = null;
        if (this.mIsNew && AchieveData.IsOpenPopup())
        {
            PopupAchieve.mInst.Init(this.transform.position, onClose);
        }
        else if (onClose != null)
        {
            onClose();
        }
    }
}
