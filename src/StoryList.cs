/*
 * Draws one entry of a story stage list: a board sprite, a thumbnail for an active entry, and
 * otherwise a maze label with digit sprites for the stage number. Set chooses between these two
 * views. SetGamma darkens the entry with a black overlay. ShowThumbnail fades the thumbnail in
 * over successive frames and then fires a one-shot callback.
 */
using UnityEngine;
using System.Collections;

public class StoryList : MonoBehaviour
{

    [SerializeField]
    tk2dSprite mGamma;

    [SerializeField]
    tk2dSprite mBG;

    [SerializeField]
    tk2dSprite mThumbnail;

    [SerializeField]
    GameObject mMazeText;

    [SerializeField]
    tk2dSprite[] mNums;

    public void Set(int _stage, bool _active)
    {
        mMazeText.SetActive(!_active);
        for (int i = 0; i < mNums.Length; i++)
        {
            mNums[i].gameObject.SetActive(!_active);
        }
        mThumbnail.gameObject.SetActive(_active);

        if (_active)
        {
            mBG.SetSprite("s_bord_2");
            mThumbnail.SetSprite("thumb_"+_stage);
        }
        else {
            mBG.SetSprite("s_bord_1");
            // Stage numbers outside 1..MAX_STORY_MAP_CNT leave an inactive entry as a bare board,
            // with the label and digits hidden again.
            if(_stage > 0 && _stage <= GameData.MAX_STORY_MAP_CNT)
                SetStageNum(_stage);
            else
            {
                mMazeText.SetActive(false);
                for (int i = 0; i < mNums.Length; i++)
                {
                    mNums[i].gameObject.SetActive(false);
                }
            }
        }
    }

    public void SetGamma(float _a)
    {
        mGamma.color = new Color(0, 0, 0, _a);
    }

    public void HideThumbnail()
    {
        mThumbnail.gameObject.SetActive(false);
    }
    public void ShowThumbnail(System.Action _onComplete)
    {
        mOnComplete = _onComplete;
        mThumbnail.gameObject.SetActive(true);
        // Starting at alpha 0, each frame adds 0.01, so the fade takes about 100 frames. Each step
        // starts a fresh coroutine rather than looping.
        mThumbnail.color = new Color(1, 1, 1, 0);
        StartCoroutine(UpdateThumbnail());
    }

    System.Action mOnComplete;
    IEnumerator UpdateThumbnail()
    {
        yield return new WaitForEndOfFrame();

        float a = mThumbnail.color.a + 0.01f;

        if (a < 1)
        {
            mThumbnail.color = new Color(1, 1, 1, a);
            StartCoroutine(UpdateThumbnail());
        }
        else
        {
            mThumbnail.color = Color.white;

            if (mOnComplete != null)
                mOnComplete();

            // Cleared after the call, so the callback runs once per ShowThumbnail.
            mOnComplete = null;
            StopCoroutine("UpdateThumbnail");
            yield break;
        }
    }

    /// <summary>
    /// Writes digits right to left: mNums[1] holds the ones digit and mNums[0] the tens. For 27,
    /// the tens sprite is shown and the ones sprite moves to x 0.25; the loop then sets mNums[1] to
    /// s_n_7 and mNums[0] to s_n_2. For 5, the tens sprite is hidden and the ones sprite is placed
    /// at x 0.
    /// </summary>
    void SetStageNum(int _num)
    {
        string str = string.Empty + _num;
        int len = str.Length;
        Vector3 pos = Vector3.zero;
        Transform tr = null;
        if (_num < 10)
        {
            mNums[0].gameObject.SetActive(false);

            tr = mNums[1].transform;
            pos = tr.localPosition;
            pos = new Vector3(0, pos.y, pos.z);
            tr.localPosition = pos;
        } else{
            mNums[0].gameObject.SetActive(true);

            tr = mNums[1].transform;
            pos = tr.localPosition;
            pos = new Vector3(0.25f, pos.y, pos.z);
            tr.localPosition = pos;
        }
        mNums[1].gameObject.SetActive(true);

        for (int i = 0; i < len; i++)
        {
            mNums[1 - i].SetSprite("s_n_" + _num % 10);
            _num = _num / 10;
        }
    }
}
