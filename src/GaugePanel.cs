/*
 * Dragging sets the popup gauge to the pointer's world x, then calls SetGaugeVol.
 */
using UnityEngine;

public class GaugePanel : MonoBehaviour {
	private void OnMouseDrag()
	{
		Vector3 p = PopupConfig.mCam.ScreenToWorldPoint(Input.mousePosition);
		PopupConfig.mInst.SetGaugePos(p.x);
		PopupConfig.mInst.SetGaugeVol();
	}
}
