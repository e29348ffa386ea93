/*
 * Shares a screenshot of the current screen to the Facebook user's photos and reports success or
 * failure through the callback given to Init. Init wakes the singleton object, and InitShare
 * captures the frame. It then either initializes the SDK, continuing in SetInit, or goes straight
 * on. Both paths log in when needed and then upload, with a loading indicator shown meanwhile.
 * Login failure and upload completion both end in OnResult, which hides the object again and
 * clears the callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook;

public class DRARIRAFacebook : MonoBehaviour
{
    private bool mIsFBInit = false;
    private bool mIsUploading = false;
    public bool IsUploading { get { return mIsUploading; } }

    private System.Action<bool> mOnResult;

    private static DRARIRAFacebook mInst = null;
    private Texture2D mTexture = null;

    /// <summary>
    /// Creates a hidden object on first use; Awake deactivates it until Init is called.
    /// </summary>
    public static DRARIRAFacebook Instance
    {
        get
        {
            if(mInst == null)
            {
                GameObject obj = new GameObject("DRARIRAFacebook");
                mInst = obj.AddComponent<DRARIRAFacebook>();
            }
            return mInst;
        }
    }

    void Awake()
    {
        mInst = this;
        gameObject.SetActive(false);
        enabled = false;
    }

    public void Init(System.Action<bool> _onResult)
    {
        gameObject.SetActive(true);
        enabled = true;
        mOnResult = _onResult;
        StartCoroutine(InitShare());
    }

    IEnumerator InitShare()
    {
        // ReadPixels copies the current render target, so the capture waits for the frame to
        // finish rendering.
        yield return new WaitForEndOfFrame();

        TakeScreenshot();

        mIsUploading = false;
        App.StartIndicator();

        if (!FB.IsInitialized)
        {
            // SetInit continues the flow once the SDK is ready, and OnHideUnity pauses the game
            // while Facebook's UI covers it.
            FB.Init(SetInit, OnHideUnity, null);
        }
        else
        {
            mIsUploading = true;
            if (FB.IsLoggedIn)
            {
                StartCoroutine(UploadScreenshot());
            }
            else
            {
                StartCoroutine(Login());
            }
        }
    }

    private void SetInit()
    {
        mIsFBInit = true;
        enabled = true;
        mIsUploading = true;

        if (FB.IsLoggedIn)
        {
            StartCoroutine(UploadScreenshot());
        }
        else
        {
            StartCoroutine(Login());
        }
    }

    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            // pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else
        {
            // start the game back up - we're getting focus again
            Time.timeScale = 1;
        }
    }

    private void OnLoggedIn()
    {
    }

    private IEnumerator Login()
    {
        yield return new WaitForEndOfFrame();
        FB.Login("email,publish_actions", LoginCallback);
    }

    private void LoginCallback(FBResult result)
    {
        if (FB.IsLoggedIn)
        {
            StartCoroutine(UploadScreenshot());
        }
        else
        {
            // A cancelled or failed login ends the share with a false result.
            mIsUploading = false;
            App.StopIndicator();
            OnResult(false);
        }
    }

    private void TakeScreenshot()
    {
        int width = Screen.width;
        int height = Screen.height;
        if (mTexture != null)
        {
            Destroy(mTexture);
        }
        mTexture = new Texture2D(width, height, TextureFormat.RGB24, false);
        mTexture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        mTexture.Apply();
    }

    private IEnumerator UploadScreenshot()
    {
        yield return new WaitForEndOfFrame();

        // The texture is released right after the request is made, since the encoded PNG bytes are
        // all the upload needs.
        byte[] screenshot = mTexture.EncodeToPNG();

        var wwwForm = new WWWForm();
        wwwForm.AddBinaryData("image", screenshot, "screenshot.png");

        FB.API("me/photos", Facebook.HttpMethod.POST, UploadCallback, wwwForm);

        Destroy(mTexture);
        mTexture = null;
        screenshot = null;
    }

    private void UploadCallback(FBResult result)
    {
        mIsUploading = false;
        App.StopIndicator();

        // Any error text from the API counts as failure; a null or empty error means the photo was
        // posted.
        if (!string.IsNullOrEmpty(result.Error))
        {
            OnResult(false);
        }
        else
        {
            OnResult(true);
        }
    }

    private void OnResult(bool _b)
    {
        enabled = false;
        gameObject.SetActive(false);
        if (mOnResult != null)
        {
            mOnResult(_b);
        }
        // Clearing the callback means a later result without a new Init reports to no one.
        mOnResult = null;
    }
}
