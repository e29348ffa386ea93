// Stand-in for the ad service: prints that an ad would be prepared or shown.
using UnityEngine;

public static class ADMgr
{
    public static void Init() { Debug.Log("ADMgr.Init: an ad is prepared"); }
    public static void Show() { Debug.Log("ADMgr.Show: an ad is shown"); }
}
