/*
 * Shows a full-screen black tk2d sprite and fades it in or out, then hides it and runs a callback.
 * SetState places it one unit further along z than the given camera, sets the starting alpha, and
 * starts a coroutine that enables Update after 0.1 seconds plus the delay. Update then moves the
 * alpha by deltaTime each frame.
 */
using UnityEngine;
using System.Collections;

public class CFadeBG : MonoBehaviour
{
	public static CFadeBG mInst = null;

	public enum eSTATE{
		NONE,
		FADE_IN,
		FADE_OUT,
	};
	
	private eSTATE mState;
	
	private tk2dSprite mSp;
	private System.Action mComplete;
	
	
	private void Awake()
	{
		mInst = this;
		
		gameObject.SetActive(false);
		mSp = GetComponent<tk2dSprite>();
		mState = eSTATE.NONE;
		enabled = false;
		transform.position = Vector3.zero;
	}
	
	private void Update()
	{
		if(mState == eSTATE.FADE_IN)
		{
			// Alpha rises by deltaTime per frame, so fading from 0 to 1 takes about one second.
			float fNewColorA = mSp.color.a+Time.deltaTime;
			if(fNewColorA >= 1.0f)
			{
				mState = eSTATE.NONE;
				mSp.color = new Color(0,0,0,1);
				// The screen stays fully black for another 0.1 seconds before it is hidden and the
				// callback runs.
				StartCoroutine(Complete());
			}
			else
			{
				mSp.color = new Color(0,0,0,fNewColorA);
			}
		}
		else if(mState == eSTATE.FADE_OUT)
		{
			float fNewColorA = mSp.color.a-Time.deltaTime;
			if(fNewColorA <= 0.0f)
			{
				mState = eSTATE.NONE;
				gameObject.SetActive(false);
				if(mComplete != null)
				{
					mComplete();
				}
			}
			else
			{
				mSp.color = new Color(0,0,0,fNewColorA);
			}
		}
	}

	IEnumerator Complete()
	{		
		yield return new WaitForSeconds(0.1f);
		gameObject.SetActive(false);
		if(mComplete != null)
		{
			mComplete();
		}
		enabled = false;
	}
	
	public void SetState(eSTATE _state, Camera _cam, System.Action _onComplete, float _delay = 0f)
	{
		mState = _state;
		mComplete = _onComplete;

		Vector3 pos = _cam.transform.position;
		++pos.z;
		transform.position = pos;

		gameObject.SetActive(true);
		if(mState == eSTATE.FADE_IN)
		{
			mSp.color = new Color(0,0,0,0);
			// Update stays off until the coroutine turns it on, so the starting alpha holds
			// through the delay.
			enabled = false;
			StartCoroutine(FadeIn(_delay));
		}
		else if(mState == eSTATE.FADE_OUT)
		{
			mSp.color = new Color(0,0,0,1);
			enabled = false;
			StartCoroutine(FadeOut(_delay));
		}
	}
	
	IEnumerator FadeIn(float _delay)
	{
		yield return new WaitForSeconds(0.1f+_delay);
		enabled = true;
	}
	IEnumerator FadeOut(float _delay)
	{
		yield return new WaitForSeconds(0.1f+_delay);
		enabled = true;
	}
};
