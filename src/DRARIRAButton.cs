/*
 * Makes a sprite act as a pressable button. A press swaps in the down sprite and plays a sound. A
 * release over the same object plays the up sound and, at the end of that frame, sends the message
 * named in mMSG to mTarget with the button as its argument. Sprite names are localized once in
 * Awake, and OnDisable puts the up sprite back.
 */
using UnityEngine;
using System.Collections;

public class DRARIRAButton : MonoBehaviour
{
    [SerializeField] private AudioClip mDownSound;
    [SerializeField] private AudioClip mUpSound;
    [SerializeField] private Transform mTarget;
    [SerializeField] private string mDownImg = string.Empty, mUpImg = string.Empty, mMSG = string.Empty;

    private Vector3 mScale = Vector3.one;
    /// <summary>
    /// Set by a release over the button and cleared on press or in OnMouseUp; while it is set,
    /// OnMouseUp leaves the sprite unchanged.
    /// </summary>
    private bool mIsAsUp = false;

	void Awake()
    {
        SystemLanguage l = Application.systemLanguage;
        // Both names are rewritten only when the down name contains "_en". For example, on a
        // Korean system "play_en" becomes "play_ko"; other languages keep the English names.
        if (mDownImg.LastIndexOf("_en") >= 0)
        {
            if (l == SystemLanguage.Korean)
            {
                mDownImg = mDownImg.Replace("_en", "_ko");
                mUpImg = mUpImg.Replace("_en", "_ko");
            }
            else if (l == SystemLanguage.Spanish)
            {
                mDownImg = mDownImg.Replace("_en", "_es");
                mUpImg = mUpImg.Replace("_en", "_es");
            }
        }
	}

    void OnDisable()
    {
        if (!string.IsNullOrEmpty(mUpImg))
        {
            GetComponent<tk2dSprite>().SetSprite(mUpImg);
        }
    }
    void OnMouseDown()
    {
        mIsAsUp = false;
        if (!string.IsNullOrEmpty(mDownImg))
        {
            GetComponent<tk2dSprite>().SetSprite(mDownImg);
        }
        // The scale at press time is restored on release, whichever release handler runs.
        mScale = transform.localScale;
        PlaySound(mDownSound);
    }

    void OnMouseUp()
    {
        if (!mIsAsUp && !string.IsNullOrEmpty(mUpImg))
        {
            GetComponent<tk2dSprite>().SetSprite(mUpImg);
        }
        transform.localScale = mScale;
        mIsAsUp = false;
    }

    void OnMouseUpAsButton()
    {
        mIsAsUp = true;
        transform.localScale = mScale;
        PlaySound(mUpSound);
        StartCoroutine(OnClick());
    }

    private void PlaySound(AudioClip _clip)
    {
        // The clip plays from the AudioSource on the scene's listener object, which is added the
        // first time it is missing; nothing plays without both a clip and a listener.
        AudioListener listener = (AudioListener) Object.FindObjectOfType(typeof(AudioListener));

        if (_clip != null && listener != null)
        {
            AudioSource audio = listener.audio;

            if (audio == null)
            {
                audio = listener.gameObject.AddComponent<AudioSource>();
            }

            audio.volume = PopupConfig.GetVolume();
            audio.PlayOneShot(_clip);
        }
    }

    IEnumerator OnClick()
    {
        yield return new WaitForEndOfFrame();
        if (mTarget != null && !string.IsNullOrEmpty(mMSG))
        {
            mTarget.SendMessage(mMSG, this);
        }
    }
}
