/*
 * Sets a 60 fps frame rate, turns off screen sleep, applies a full-screen resolution from App.W
 * and App.H and hides the system UI, then loads the Logo scene after 0.1 seconds.
 */
using UnityEngine;
using System.Collections;

public class AppStart : MonoBehaviour
{
	// Use this for initialization
	void Awake()
	{
		Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        
		Screen.SetResolution((int)App.W, (int)App.H, true);
        DRARIRANativeUtil.SetHideSystemUI(true);
	}
	
	IEnumerator Start()
	{
		yield return new WaitForSeconds(0.1f);
        Application.LoadLevel("Logo");
	}
}
