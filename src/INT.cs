/*
 * Holds an int XORed with a key taken from the current tick count, plus an MD5 hash of the stored
 * value. Get quits the application and returns 0 if the hash no longer matches. Example: Set(1)
 * with key 6 stores 7, and Get returns 7 ^ 6 = 1.
 */
using System;

public class INT
{
    private int mVal = 0;
    private int mEnc = 0;

    private string mHash = string.Empty;

    public INT()
    {
        Set(0);
    }

    public INT(int _a)
    {
        Set(_a);
    }

    public void Set(int _a)
    {
        mEnc = (int)DateTime.Now.Ticks;
        int tmp = _a ^ mEnc;

        mVal = tmp;

        mHash = DRARIRAUtil.MD5Hash("" + tmp);
    }

    public int Get()
    {
        if (mHash != DRARIRAUtil.MD5Hash("" + mVal))
        {
            UnityEngine.Application.Quit();
            return 0;
        }

        return (mVal ^ mEnc);
    }
}
