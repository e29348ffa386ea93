/*
 * A shop popup for in-app purchases. Awake registers the static instance, fills the four count
 * displays from GetBuyCnt, and initializes DRARIRAInapp with the product ids and AddItem as a
 * string callback. Buttons 1 to 3 call StartIAP with an index into PIDS and save it in mBuyType.
 * PurchaseResult then credits that product, refreshes the item counts, may open the achievement
 * popup, and shows a localized toast for 60 frames. Init shows the popup with time frozen, and
 * ClickBack unfreezes time and runs the completion callback once.
 */
using System;
using UnityEngine;

/// <summary>
/// ショップポップアップ
/// </summary>
public class PopupShop : MonoBehaviour {
    [SerializeField]
    private Transform[] mBuyCnts = null;
    [SerializeField]
    private Transform mToastResult = null;
    [SerializeField]
    private TextMesh mTextMeshResult = null;
    private System.Action mOnComplete = null;
    /// <summary>
    /// The order must match the StartIAP indexes from ClickBtn1 to ClickBtn3 and the branches in
    /// AddItem.
    /// </summary>
    private static readonly string[] PIDS = new string[] { "teleport_oil", "oil", "teleport" };
    public static PopupShop mInst = null;
    private int mBuyType;
    /// <summary>
    /// This counts frames left before the toast hides; 0 means no toast is pending.
    /// </summary>
    private int mToastFrm;
    private const string PUBLIC_KEY = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

    //============================================================
    // UnityEvent
    //============================================================
    private void Awake()
    {
        PopupShop.mInst = this;
        this.enabled = false;
        this.gameObject.SetActive(false);
        this.mOnComplete = null;
        // There are four display slots: 0 and 1 are the combined product's oil and teleport
        // amounts, 2 is the oil product and 3 is the teleport product, as AddItem uses them.
        // mBuyCnts needs at least four entries.
        for (int i = 0; i < 4; i++)
        {
            this.SetCnt(i, this.GetBuyCnt(i));
        }
        this.transform.position = Vector3.zero;
        DRARIRAInapp.Instance.Init(PUBLIC_KEY, PIDS, new Action<string>(this.AddItem));
    }

    //============================================================
    // 表示/非表示
    //============================================================
    private int GetBuyCnt(int _idx)
    {
        // An index outside 0 to 3 gives 0.
        switch (_idx)
        {
            case 0:
                return 50;
            case 1:
                return 15;
            case 2:
                return 10;
            case 3:
                return 3;
            default:
                return 0;
        }
    }

    public void Init(Vector3 _pos, System.Action _onComplete)
    {
        Sound.Play(Sound.eSND.POPUP);
        Time.timeScale = 0f;
        this.enabled = true;
        this.gameObject.SetActive(true);
        this.transform.position = _pos;
        this.mOnComplete = _onComplete;
        this.mToastFrm = 0;
        this.mToastResult.gameObject.SetActive(false);
    }

    //============================================================
    // UIイベント
    //============================================================

    /// <summary>
    /// もどるボタンを押した
    /// </summary>
    private void ClickBack()
    {
        Time.timeScale = 1f;
        this.enabled = false;
        this.gameObject.SetActive(false);
        if (this.mOnComplete != null)
        {
            this.mOnComplete();
        }
        // The callback is cleared after it runs, so a later ClickBack without a new Init does not
        // run it again.
        this.mOnComplete = null;
    }

    /// <summary>
    /// IAPボタンを押した
    /// </summary>
    private void ClickBtn1()
    {
        this.StartIAP(0);
    }

    private void ClickBtn2()
    {
        this.StartIAP(1);
    }

    private void ClickBtn3()
    {
        this.StartIAP(2);
    }

    /// <summary>
    /// 個数表示を設定
    /// </summary>
    /// <param name="_idx">スロットID</param>
    /// <param name="_cnt">アイテムの個数(0から99)</param>
    private void SetCnt(int _idx, int _cnt)
    {
        // One digit goes into child "0" and child "1" is hidden. Two digits fill child "1" with
        // the ones digit and child "0" with the tens digit; for example, 15 puts 5 in "1" and 1 in
        // "0".
        if (_cnt < 10)
        {
            this.mBuyCnts[_idx].Find("0").GetComponent<tk2dSprite>().SetSprite("shop_num_" + _cnt);
            this.mBuyCnts[_idx].Find("1").gameObject.SetActive(false);
        }
        else
        {
            for (int i = 0; i < 2; i++)
            {
                this.mBuyCnts[_idx].Find(string.Empty + (1 - i)).GetComponent<tk2dSprite>().SetSprite("shop_num_" + _cnt % 10);
                _cnt /= 10;
            }
        }
    }
    private void Update()
    {
        // Update runs every frame even at time scale 0, so the toast hides after 60 rendered
        // frames while the shop is paused.
        if (this.mToastFrm > 0)
        {
            this.mToastFrm--;
            if (this.mToastFrm <= 0)
            {
                this.mToastResult.gameObject.SetActive(false);
            }
        }
        if (this.enabled && Input.GetKeyUp(KeyCode.Escape))
        {
            this.ClickBack();
        }
    }

    //============================================================
    // 課金
    //============================================================


    /// <summary>
    /// 課金開始
    /// </summary>
    /// <param name="_type">課金タイプ</param>
    private void StartIAP(int _type)
    {
        App.StartIndicator();
        // The index is saved before the asynchronous purchase so PurchaseResult knows which
        // product to credit.
        this.mBuyType = _type;
        DRARIRAInapp.Instance.PurchaseProduct(true, PIDS[_type], new Action<bool>(this.PurchaseResult));
    }

    /// <summary>
    /// 購入結果
    /// </summary>
    /// <param name="_b">true:成功 / false:失敗</param>
    public void PurchaseResult(bool _b)
    {
        App.StopIndicator();
        SystemLanguage language = Application.systemLanguage;
        if (_b)
        {
            this.AddItem(PIDS[this.mBuyType]);
            if (UI.mInst != null)
            {
                UI.mInst.SetItemNum(GameData.Oil, GameData.Teleport);
            }
            // If the first-purchase achievement check passes, it is recorded. When an achievement
            // popup opens, this popup hides until CloseAchieve brings it back.
            if (AchieveData.Check(AchieveData.eTYPE.FIRST_PURCHASE))
            {
                AchieveData.Add(AchieveData.eTYPE.FIRST_PURCHASE);
                if (AchieveData.IsOpenPopup())
                {
                    this.enabled = false;
                    this.gameObject.SetActive(false);
                    PopupAchieve.mInst.Init(this.transform.position, this.CloseAchieve);
                }
            }
            // The toast text depends on the system language: Korean and Spanish have their own
            // strings and everything else uses English.
            if (language == SystemLanguage.Korean)
            {
                this.mTextMeshResult.text = "구매 성공!";
            }
            else if (language == SystemLanguage.Spanish)
            {
                this.mTextMeshResult.text = "éxito de compra!";
            }
            else
            {
                this.mTextMeshResult.text = "Purchase Success!";
            }
        }
        else if (language == SystemLanguage.Korean)
        {
            this.mTextMeshResult.text = "구매 실패!";
        }
        else if (language == SystemLanguage.Spanish)
        {
            this.mTextMeshResult.text = "fracaso de compra!";
        }
        else
        {
            this.mTextMeshResult.text = "Purchase Failure!";
        }
        // The toast appears after both success and failure.
        this.mToastFrm = 60;
        this.mToastResult.gameObject.SetActive(true);
    }

    /// <summary>
    /// 実績ボードを閉じた
    /// </summary>
    private void CloseAchieve()
    {
        // Time scale is left as it is, so the shop stays paused after the achievement popup
        // closes.
        this.enabled = true;
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// アイテムを追加
    /// </summary>
    /// <param name="_pid">商品ID</param>
    private void AddItem(string _pid)
    {
        // The combined product adds 50 oil and 15 teleports, the oil product adds 10 oil, and the
        // teleport product adds 3 teleports. An unknown id adds nothing, but IsBuyIAP is still set
        // and the save still runs.
        if (_pid == PIDS[0])
        {
            GameData.Oil += this.GetBuyCnt(0);
            GameData.Teleport += this.GetBuyCnt(1);
        }
        else if (_pid == PIDS[1])
        {
            GameData.Oil += this.GetBuyCnt(2);
        }
        else if (_pid == PIDS[2])
        {
            GameData.Teleport += this.GetBuyCnt(3);
        }
        GameData.IsBuyIAP = true;
        GameData.SaveStageItem();
    }
}
