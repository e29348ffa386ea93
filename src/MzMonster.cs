/*
 * Moves a monster back and forth between two area points with a Rigidbody2D and plays a direction
 * animation. The first non-zero AddMoveArea point becomes the start, and later points replace the
 * end. StartMove heads from the start toward the end, and Update reverses the direction of travel
 * on the moving axis once the position passes the range on that axis. PauseMove, ResumeMove and
 * StopMove toggle the component, the velocity and the animation.
 */
using UnityEngine;

public class MzMonster : MonoBehaviour {

	[SerializeField]
	private Transform	mShadow 		= null;
	
	private tk2dSpriteAnimator	mAnim 	= null;
	private Transform		mTrans;

	private float	mSpeed 	= 1f;

	private Vector2		mDir = Vector2.zero;
	private Vector2		mArea1 = Vector2.zero;
	private Vector2		mArea2 = Vector2.zero;

	void Awake() {
		mTrans = transform;
		// Speed comes from GetRand(0.5, 1) once per monster and scales every velocity set below.
		mSpeed = DRARIRAUtil.GetRand(0.5f, 1f);
		SetPos(Vector3.zero);
		mAnim = GetComponent<tk2dSpriteAnimator>();
		mAnim.Play("0");
		mAnim.Stop();

		enabled = false;
		Vector3 p = mShadow.position;
		p.z = 79.9f;
		mShadow.position = p;
	}

	void OnBecameInvisible() {
		mAnim.Pause();
	}
	void OnBecameVisible() {
		mAnim.Resume();
	}
	
	private void SetPos(Vector3 _pos)
	{
		// The sprite sits 0.18 below the logical point at z 50; Update compares against bounds
		// minus the same 0.18, so both values must change together.
		_pos.y -= 0.18f;
		_pos.z = 50;
		mTrans.position = _pos;
	}
	
	private void SetPosX(float _x)
	{
		Vector3 p = mTrans.position;
		p.x = _x;
		p.z = 50;
		mTrans.position = p;
	}
	
	private void SetPosY(float _y)
	{
		Vector3 p = mTrans.position;
		p.y = _y - 0.18f;
		p.z = 50;
		mTrans.position = p;
	}
	
	public void AddMoveArea(Vector3 _v)
	{
		// A zero vector counts as unset, so a first area lying exactly at the origin is not kept
		// as the start.
		if(mArea1 == Vector2.zero) {
			mArea1.x = _v.x;
			mArea1.y = _v.y;
			SetPos(mArea1);
		}
		else {
			mArea2.x = _v.x;
			mArea2.y = _v.y;
		}
	}
	
	// CLIENT
	public void StartMove()
	{
		enabled = true;
		mDir = Vector2.zero;
		SetPos(mArea1);
		SetDir(DRARIRAUtil.GetLookAt(mArea1, mArea2));
	}
	
	public void PauseMove()
	{
		enabled = false;
		rigidbody2D.velocity = Vector2.zero;
		mAnim.Pause();
	}
	
	public void ResumeMove()
	{
		enabled = true;
		rigidbody2D.velocity = mDir * mSpeed;
		mAnim.Resume();
	}
	
	public void StopMove()
	{
		enabled = false;
		rigidbody2D.velocity = Vector2.zero;
		mAnim.Stop();
	}
	
	private void SetDir(Vector2 _dir)
	{
		mDir = _dir;
		if(_dir == Vector2.zero) {
			rigidbody2D.velocity = Vector2.zero;
			mAnim.Play("0");	// CENTER
		}
		else {
			// When both components are non-zero, the y animation plays last and is the one shown.
			if(_dir.x < 0) {
				mAnim.Play("9");	// LEFT
			}
			else if(_dir.x > 0) {
				mAnim.Play("3");	// RIGHT
			}
			if(_dir.y < 0) {
				mAnim.Play("6");	// DOWN
			}
			else if(_dir.y > 0) {
				mAnim.Play("12");	// UP
			}
			rigidbody2D.velocity = _dir * mSpeed;
		}
	}
	
	// update
	void Update()
	{
		if(mDir != Vector2.zero)
		{
			float x = mDir.x;
			// Whenever x is non-zero, only x is checked against the range, so movement is treated
			// as running along a single axis.
			if(x != 0)
			{
				float left 	= Mathf.Min(mArea1.x, mArea2.x);
				float right	= Mathf.Max(mArea1.x, mArea2.x);
				float px 	= mTrans.position.x;
				if(x < 0) {
					if(px <= left) {
						mDir.x *= -1f;
						SetPosX(left);
						SetDir(mDir);
					}
				}
				else {
					if(px >= right) {
						mDir.x *= -1f;
						SetPosX(right);
						SetDir(mDir);
					}
				}
			}
			else
			{
				float y 	= mDir.y;
				float down 	= Mathf.Min(mArea1.y, mArea2.y);
				float up	= Mathf.Max(mArea1.y, mArea2.y);
				float py 	= mTrans.position.y;
				if(y < 0) {
					if(py <= down - 0.18f) {
						mDir.y *= -1f;
						SetPosY(down);
						SetDir(mDir);
					}
				}
				else {
					if(py >= up - 0.18f) {
						mDir.y *= -1f;
						SetPosY(up);
						SetDir(mDir);
					}
				}
			}
		}
	}
}
