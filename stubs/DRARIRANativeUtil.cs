// Stand-in for the phone's system UI: keeps and prints whether the system bars are hidden.
using UnityEngine;

public static class DRARIRANativeUtil
{
    public static bool IsHideSystemUI { get; private set; }

    public static void SetHideSystemUI(bool _hide)
    {
        IsHideSystemUI = _hide;
        Debug.Log("SetHideSystemUI " + _hide);
    }
}
