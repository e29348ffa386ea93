using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class GaugeDialog : MonoBehaviour {
	private Vector3 mClickPos		= Vector3.zero;
	private Transform	mTrans;
	private float mRate;

	void Awake() {
		mTrans = transform;	
	}
	
	private void OnMouseDown()
	{
		mRate = -1;
		mClickPos = PopupConfig.mCam.ScreenToWorldPoint(Input.mousePosition);
	}
	
	private void OnMouseDrag()
	{
		Vector2 v = Vector2.zero;
		Vector3 p = PopupConfig.mCam.ScreenToWorldPoint(Input.mousePosition);
		v.x = p.x - mTrans.position.x;
		v.y = p.y - mTrans.position.y;
		v.Normalize();
		float a = Vector2.Angle(Vector2.up, v);
		if(v.x < 0)
			a -= 360f;
		else
			a = -a;
		
		float ra = (Mathf.Abs(a) / 300f) * 100 ;
		if(mRate == -1f)
			mRate = ra;
		
		if(mRate >= 100 && ra <= 90)
			return;

		if(mRate <= 10 && ra >= 20)
			return;
		
		PopupConfig.mInst.SetVolume(ra);
		mRate = ra;
	}
}
