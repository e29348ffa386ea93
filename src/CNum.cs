/*
 * Shows a number from 1 to 99 with two digit sprites, or the plus object when the number is zero
 * or negative. Values above 99 are shown as 99, and one digit is centred while two are spaced
 * around the centre.
 */
using UnityEngine;

public class CNum : MonoBehaviour {
    public tk2dSprite[] mSprites;
    public GameObject mPlus;

    void Awake()
    {
        // Starts with all digits and the plus object hidden.
        this.Clear();
    }

    private void Clear()
    {
        for (int i = 0; i < this.mSprites.Length; i++)
        {
            this.mSprites[i].gameObject.SetActive(false);
        }
        this.mPlus.SetActive(false);
    }

    public void Set(int _num)
    {
        this.Clear();
        if (_num > 99)
        {
            _num = 99;
        }
        
        if (_num <= 0)
        {
            this.mPlus.SetActive(true);
        }
        else
        {
            string s = "" + _num;
            int size = s.Length;
            int num = _num;

            for (int i = 0; i < size; i++)
            {
                // Digits are written right to left: 47 puts num_7 on mSprites[1], then num_4 on
                // mSprites[0].
                this.mSprites[1-i].SetSprite("num_" + (num % 10));
                this.mSprites[1 - i].gameObject.SetActive(true);
                num /= 10;
            }

            Vector3 v = this.mSprites[1].transform.localPosition;
            if (_num < 10)
            {
                this.mSprites[1].transform.localPosition = new Vector3(0, v.y, v.z);
            }
            else
            {
                // Two digits sit 0.06 either side of centre; one digit moves to x 0.
                this.mSprites[0].transform.localPosition = new Vector3(-0.06f, v.y, v.z);
                this.mSprites[1].transform.localPosition = new Vector3(0.06f, v.y, v.z);
            }
        }
    }
}
