/*
 * Stores a value in hundredths, XORed with a tick-derived key and guarded by an MD5 hash; Get
 * quits the application on a hash mismatch.
 */
using UnityEngine;
using System;

public class FLOAT
{
	private long mVal;
	private int mEnc;
	private string mHash=string.Empty;
	
	public FLOAT()
	{
		Set (0.0f);
	}
	public FLOAT(float _a)
	{
		Set (_a);
	}
	
	public void Set(float _a)
	{
		mEnc = (int)System.DateTime.Now.Ticks;
		// Floors toward negative infinity: 1.239 stores 123 and reads back 1.23.
		long val = (long)Mathf.Floor (_a * 100.0f);
		long enc_val = (val ^ mEnc);

		mVal = enc_val;
		mHash = DRARIRAUtil.MD5Hash (string.Empty+enc_val);
	}

	public float Get()
	{
		//숨겨준 값을 확인하여 비교
		if (mHash != DRARIRAUtil.MD5Hash (string.Empty+mVal))
		{
			Application.Quit();
			return 0;
		}
		//XOR연산하여 값을 반환
		return (mVal^mEnc) * 0.01f;
	}
};
