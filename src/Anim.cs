/*
 * Handles the end of several animations, choosing the behaviour by the GameObject's name.
 * OnComplete disables the Animator and waits for the end of the frame. It then destroys or hides
 * the object, hands off to WNDPlay, MzPlayer or UI, or sends mMSG to mTarget. Some names chain:
 * get_key spawns ui_key at the key icon, and ui_key's own end then shows that icon. The stone and
 * warp effects count plays in mPlayCnt so they act differently on their first and second end.
 */
using UnityEngine;
using System.Collections;

public class Anim : MonoBehaviour
{
    public Transform mTarget = null;
    public string mMSG = null;

    private int mPlayCnt;
    private Animator mAnimator;

    //----------------------------------------------------
    void Start()
    {
        mPlayCnt = 0;
        // The Animator is cached here because OnComplete turns it off before acting.
        mAnimator = GetComponent<Animator>();
    }

    void PlaySound()
    {
        if (name == "bubble_key")
        {
            Sound.Play(Sound.eSND.BUBBLE);
        }
        else if (name == "bubble_hammer")
        {
            Sound.Play(Sound.eSND.BUBBLE);
        }
    }

    IEnumerator OnComplete()
    {
        mAnimator.enabled = false;
        yield return new WaitForEndOfFrame();

        UI ui = UI.mInst;

        if (name == "get_key")
        {
            // Unity applies Destroy at the end of the frame, so the code after it still runs and
            // spawns the follow-up animation under the UI.
            Destroy(gameObject);
            Vector3 tmpPos = ui.mKeyIcon.transform.position;
            GameObject tmpObj = (GameObject)Instantiate(DRARIRAUtil.LoadRes("Anim/ui_key"), tmpPos, Quaternion.identity);
            tmpObj.name = "ui_key";
            tmpObj.transform.parent = ui.transform;
        }
        else if (name == "ui_key")
        {
            Destroy(gameObject);
            ui.IsVisibleKeyIcon = true;
        }
        else if (name == "get_hammer")
        {
            Destroy(gameObject);
            Vector3 tmpPos = ui.mHammerIcon.transform.position;
            GameObject tmpObj = (GameObject)Instantiate(DRARIRAUtil.LoadRes("Anim/ui_hammer"), tmpPos, Quaternion.identity);
            tmpObj.name = "ui_hammer";
            tmpObj.transform.parent = ui.transform;
        }
        else if (name == "ui_hammer")
        {
            Destroy(gameObject);
            ui.IsVisibleHammerIcon = true;
        }
        else if (name == "open door")
        {
            Destroy(gameObject);
            WNDPlay.mInst.GoNext();
        }
        else if (name == "stone_ef_1")
        {
            // The first end replays the first stone effect at the same spot. The second end hides
            // this object, starts the second effect and unlocks input.
            mPlayCnt++;

            if (mPlayCnt >= 2)
            {
                mPlayCnt = 0;

                Vector3 tmpPos = transform.position;
                gameObject.SetActive(false);

                WNDPlay.mInst.PlayStoneEff2(tmpPos);

                ui.SetInputLock(false);
            }
            else
            {
                Vector3 tmpPos = transform.position;
                WNDPlay.mInst.PlayStoneEff1(tmpPos);
            }
        }
        else if (name == "stone_ef_2")
        {
            gameObject.SetActive(false);
        }
        else if (name == "bubble_key")
        {
            MzPlayer.mInst.mIsBubbleOffReady = true;
        }
        else if (name == "bubble_hammer")
        {
            MzPlayer.mInst.mIsBubbleOffReady = true;
        }
        else if (name == "warp effect")
        {
            // If the first end happens in MOVE_SELECT, the warp finishes at once and play resumes.
            // Otherwise FinishWarp is called and the count stays at 1, so the next end takes the
            // else branch, restores input and resets the count.
            mPlayCnt++;
            gameObject.SetActive(false);

            if (mPlayCnt == 1)
            {
                if (WNDPlay.state == WNDPlay.eSTATE.MOVE_SELECT)
                {
                    mPlayCnt = 0;
                    ui.SetVisibleInput(true);
                    ui.SetInputLock(false);
                    WNDPlay.state = WNDPlay.eSTATE.PLAY;
                }
                else
                {
                    MzPlayer.mInst.FinishWarp();
                }
            }
            else
            {
                mPlayCnt = 0;
                ui.SetVisibleInput(true);
                ui.SetInputLock(false);
            }
        }
        else if (name == "open flame")
        {
            gameObject.SetActive(false);
        }
        else if (name == "anim_board")
        {
            // Both target and message must be set for the message to be sent; the object is hidden
            // either way.
            if (mTarget != null && mMSG != null)
            {
                mTarget.SendMessage(mMSG);
            }

            gameObject.SetActive(false);
        }
        else if (name == "anim_class")
        {
            if (mTarget != null && mMSG != null)
            {
                mTarget.SendMessage(mMSG);
            }

            gameObject.SetActive(false);
        }
    }
}
