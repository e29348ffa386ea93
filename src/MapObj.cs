/*
 * Runs the optional Animator only while the object is visible to a camera, and starts it disabled.
 */
using UnityEngine;

public class MapObj : MonoBehaviour {

	[SerializeField]
	private Animator	mAnim = null;
	
	void Awake() {
		if(mAnim != null)
			mAnim.enabled = false;
	}

	void OnBecameInvisible() {
		if(mAnim != null)
			mAnim.enabled = false;
	}

	void OnBecameVisible() {
		if(mAnim != null)
			mAnim.enabled = true;
	}
}
