using System;
using UnityEngine;

/// <summary>
/// 업적 팝업. Shows the pending achievements one at a time, or one completed achievement from the
/// Collection screen, as an AchieveList row. A tap or the back key closes it.
/// </summary>
public class PopupAchieve : MonoBehaviour {
    [SerializeField]
    private AchieveList mList = null;
    private System.Action mOnClose = null;
    public static PopupAchieve mInst = null;
    private bool mIsPending;
    private bool mIsTouch;
    private float mTimeScale;

    //============================================================
    // UnityEvent
    //============================================================
    private void Awake()
    {
        PopupAchieve.mInst = this;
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
    /// Pending achievements, one at a time; showing one grants it (onto the item buttons in play)
    /// and closing it consumes it.
    /// </summary>
    public void Init(Vector3 _pos, System.Action _onClose)
    {
        this.mIsPending = true;
        this.Show(AchieveData.GetOpenType(), _pos, _onClose);
    }

    /// <summary>
    /// One completed achievement; nothing is consumed or granted.
    /// </summary>
    public void Init(int _id, Vector3 _pos, System.Action _onClose)
    {
        this.mIsPending = false;
        this.Show(_id, _pos, _onClose);
    }

    private void Show(int _id, Vector3 _pos, System.Action _onClose)
    {
        this.mTimeScale = Time.timeScale;
        Time.timeScale = 0f;
        this.mIsTouch = false;
        this.enabled = true;
        this.gameObject.SetActive(true);
        this.transform.position = _pos;
        this.mOnClose = _onClose;
        this.SetAchieve(_id);
    }

    private void SetAchieve(int _id)
    {
        this.mList.Set(_id, true);
        Sound.Play(Sound.eSND.ACHIEVEMENT);
        if (this.mIsPending)
        {
            AchieveData.ApplyReward((AchieveData.eTYPE)_id);
            GameData.SaveStageItem();
            if (UI.mInst != null)
            {
                UI.mInst.SetItemNum(GameData.Oil, GameData.Teleport);
            }
        }
    }

    /// <summary>
    /// 닫기
    /// </summary>
    private void ClickClose()
    {
        if (this.mIsPending)
        {
            AchieveData.Pop();
            if (AchieveData.IsOpenPopup())
            {
                this.SetAchieve(AchieveData.GetOpenType());
                return;
            }
        }
        Time.timeScale = this.mTimeScale;
        this.enabled = false;
        this.gameObject.SetActive(false);
        System.Action onClose = this.mOnClose;
        this.mOnClose = null;
        if (onClose != null)
        {
            onClose();
        }
    }
}
