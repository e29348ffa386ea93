/*
 * Shows or hides one trigger-collider object, placed at a camera's x and y with z one greater.
 * Awake registers the instance in mInst and starts it hidden. Each SetLock overload toggles the
 * collider, the object and the component together.
 */
using UnityEngine;

public class KeyLock : MonoBehaviour {
	public static KeyLock mInst = null;

	private BoxCollider2D mCol;
	private Transform mTrans;

	void Awake() {
		mInst = this;
		mTrans = transform;
		mCol = GetComponent<BoxCollider2D>();
		mCol.isTrigger = true;
		mCol.enabled = false;
		gameObject.SetActive(false);
		enabled = false;
	}

	public void SetLock(bool _b)
	{
		// Only enabling repositions the object; disabling leaves its last position in place.
		if(_b) {
			Vector3 pos = Camera.main.transform.position;
			mTrans.position = new Vector3(pos.x, pos.y, pos.z+1f);
		}
		mCol.enabled = _b;
		gameObject.SetActive(_b);
		enabled = _b;
	}
	public void SetLock(bool _b, Camera _cam)
	{
		if(_b) {
			Vector3 pos = _cam.transform.position;
			mTrans.position = new Vector3(pos.x, pos.y, pos.z+1f);
		}
		mCol.enabled = _b;
		gameObject.SetActive(_b);
		enabled = _b;
	}
}
