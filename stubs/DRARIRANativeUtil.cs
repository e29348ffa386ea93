// Stand-in for the phone's system UI: prints whether the system bars are hidden.
using UnityEngine;

public static class DRARIRANativeUtil
{
    public static void SetHideSystemUI(bool _hide)
    {
        Debug.Log("SetHideSystemUI " + _hide);
    }
}
