/*
 * Uses the same scheme as INT for a long. The int key is widened when XORed, and Get quits the
 * application and returns 0 if the MD5 of the stored value no longer matches.
 */
using System;

public class LONG
{
    private long mVal = 0;
    private int mEnc = 0;

    private string mHash = string.Empty;

    public LONG()
    {
        Set(0L);
    }

    public LONG(long _a)
    {
        Set(_a);
    }

    public void Set(long _a)
    {
        mEnc = (int)DateTime.Now.Ticks;
        long tmp = _a ^ mEnc;

        mVal = tmp;

        mHash = DRARIRAUtil.MD5Hash("" + tmp);
    }

    public long Get()
    {
        if (mHash != DRARIRAUtil.MD5Hash("" + mVal))
        {
            UnityEngine.Application.Quit();
            return 0L;
        }

        return (mVal ^ mEnc);
    }
}
