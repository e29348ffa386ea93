using UnityEngine;

/// <summary>
/// Waiting indicator shown in front of a camera while the game waits on sign-in or a purchase; its
/// full-screen collider swallows touches until Hide.
/// </summary>
public class DRARIRAIndicator
{
    private static GameObject mObj = null;

    public static void Show(Camera _cam)
    {
        Hide();

        mObj = new GameObject("Indicator");
        mObj.AddComponent<tk2dSprite>().SetSprite("indicator");
        BoxCollider2D col = mObj.AddComponent<BoxCollider2D>();
        col.size = new Vector2(App.W / 100f, App.H / 100f);

        // Half a unit in front of the camera, ahead of KeyLock and the popups.
        Vector3 pos = _cam.transform.position;
        pos.z += 0.5f;
        mObj.transform.position = pos;
    }

    public static void Hide()
    {
        if (mObj != null)
        {
            Object.Destroy(mObj);
        }
        mObj = null;
    }
}
