/*
 * Fills one row of the achievement list. It greys the row when the achievement is not yet
 * complete, shows its text and a reward icon, and draws the reward count with up to two digit
 * sprites.
 */
using UnityEngine;

public class AchieveList : MonoBehaviour
{
    [SerializeField]
    private tk2dSprite mBG;
    [SerializeField]
    private GameObject mGamma;
    [SerializeField]
    private tk2dTextMesh mText;
    [SerializeField]
    private tk2dSprite mIcon;
    [SerializeField]
    private tk2dSprite[] mNums;
    [SerializeField]
    private TextMesh mTextMesh;

    public int mID;

    //----------------------------------
    //  public function
    //----------------------------------
    public void Set(int _id, bool _active)
    {
        mID = _id;

        // The overlay shows when _active is false, so an incomplete achievement is greyed out.
        mGamma.SetActive(!_active);


        AchieveData.eTYPE tmpType = (AchieveData.eTYPE)mID;

        mTextMesh.text = AchieveData.GetInfoStr(tmpType);

        int tmpIdx = 0;
        int tmpCnt = 0;
        AchieveData.GetReward(tmpType, out tmpIdx, out tmpCnt);

        if (tmpIdx == 0)
        {
            mIcon.SetSprite("achi_oil");
        }
        else
        {
            mIcon.SetSprite("achi_tele");
        }

        string tmpNumStr = string.Empty + tmpCnt;
        int len = tmpNumStr.Length;
        int tmpNum = tmpCnt;

        for (int i = 0; i < 2; ++i)
        {
            mNums[i].gameObject.SetActive(false);
        }

        // Digits fill from the right, starting at mNums[1]. Example: count 10 sets mNums[1] to
        // shop_num_0 and mNums[0] to shop_num_1; count 3 shows only mNums[1].
        for (int i = 0; i < len; ++i)
        {
            mNums[1 - i].gameObject.SetActive(true);
            mNums[1 - i].SetSprite("shop_num_" + tmpNum % 10);
            tmpNum /= 10;
        }
    }
}
