/*
 * Plays a burst of falling stones, stretching dust and stretching tile sprites, all cloned from
 * one loaded prefab. Awake records the static instance, hides this object and builds the pools
 * inactive at the local origin. Nothing shows until Init runs, since Init re-enables the component
 * and starts a delayed reset coroutine per sprite. Each reset activates its sprite at a random x,
 * and Update then animates every active sprite per frame until it passes its threshold and
 * deactivates itself.
 */
using UnityEngine;
using System.Collections;

public class TimeAttack : MonoBehaviour {

    public static TimeAttack mInst = null;

	void Awake () {
        mInst = this;		
        // Update stays off until Init, so the pools built below are not animated while hidden.
        enabled = false;
        gameObject.SetActive(false);

        GameObject prefab = DRARIRAUtil.LoadRes("Prefab/time_attack") as GameObject;

        GameObject go = prefab;

        //< 돌
        mStones = new tk2dSprite[6];
        int cnt = mStones.Length;
        for(int i=0; i<cnt; i++)
        {
            go = Instantiate(prefab) as GameObject;
            go.name = "stone" + (i+1);
            go.isStatic = true;
            mStones[i] = go.GetComponent<tk2dSprite>();
            // Even indices get time_1 and odd ones time_2, so the six stones alternate between two
            // sprites.
            if (i % 2 == 0)
                mStones[i].SetSprite("time_1");
            else
                mStones[i].SetSprite("time_2");
            go.SetActive(false);
            go.transform.parent = transform;
            go.transform.localPosition = Vector3.zero;
        }

        //< 먼지
        mDusts = new tk2dSprite[6];
        cnt = mDusts.Length;
        for (int i = 0; i < cnt; i++)
        {
            go = Instantiate(prefab) as GameObject;
            go.name = "dust" + (i + 1);
            go.isStatic = true;
            mDusts[i] = go.GetComponent<tk2dSprite>();
            mDusts[i].SetSprite("piece_ef_2");
            go.SetActive(false);
            go.transform.parent = transform;
            go.transform.localPosition = Vector3.zero;
        }

        //< 타일
        mObjs = new tk2dSprite[5];
        cnt = mObjs.Length;
        for (int i = 0; i < cnt; i++)
        {
            go = Instantiate(prefab) as GameObject;
            go.name = "obj" + (i + 1);
            go.isStatic = true;
            mObjs[i] = go.GetComponent<tk2dSprite>();
            // The five tiles take sprites time_3 through time_7.
            mObjs[i].SetSprite("time_" + (3+i));
            go.SetActive(false);
            go.transform.parent = transform;
            go.transform.localPosition = Vector3.zero;
        }
	}

    tk2dSprite[] mStones;
    tk2dSprite[] mDusts;
    tk2dSprite[] mObjs;

    public void Update()
    {
        // Motion is applied per frame rather than scaled by deltaTime, so this check is what
        // freezes the effect while time is paused.
        if (Time.timeScale <= 0)
            return;

        int cnt = mStones.Length;
        // Each Update* call returns 1 for a sprite still animating and 0 otherwise, so state ends
        // as the count of active sprites.
        int state = 0;
        for (int i = 0; i < cnt; i++)
        {
            state += UpdateStone(i);
        }

        cnt = mDusts.Length;
        for (int i = 0; i < cnt; i++)
        {
            state += UpdateDust(i);
        }

        cnt = mObjs.Length;
        for (int i = 0; i < cnt; i++)
        {
            state += UpdateObj(i);
        }
    }

    public void Init(int _t)
    {
        enabled = true;
        gameObject.SetActive(true);

        // Maps _t to a spread window: up to 11 gives 1, up to 31 gives 10, up to 181 gives 30, and
        // anything larger keeps 60.
        float time = 60;
        if (_t <= 11)
            time = 1;
        else if (_t <= 31)
            time = 10;
        else if (_t <= 181)
            time = 30;

        int cnt = mStones.Length;
        for (int i = 0; i < cnt; i++)
        {
            StartCoroutine(ResetStone(i, time));
        }

        cnt = mDusts.Length;
        for (int i = 0; i < cnt; i++)
        {
            StartCoroutine(ResetDust(i, time));
        }

        cnt = mObjs.Length;
        for (int i = 0; i < cnt; i++)
        {
            StartCoroutine(ResetObj(i, time));
        }
    }

    IEnumerator ResetStone(int _idx, float _t)
    {
        // The window is a tenth of _t clamped to 0.3..5, so Init's 1, 10, 30 and 60 become 0.3, 1,
        // 3 and 5. The delay before the sprite appears is taken from DRARIRAUtil.GetRand(0, t),
        // which staggers the sprites.
        float t = _t * 0.1f;
        if (t <= 0.3f)
            t = 0.3f;
        else if (t >= 5)
            t = 5;
        yield return new WaitForSeconds(DRARIRAUtil.GetRand(0, t));

        tk2dSprite sp = mStones[_idx];
        sp.gameObject.SetActive(true);

        // Scale and colour are reset along with position because an earlier run can leave the
        // sprite moved, stretched or faded.
        sp.transform.localPosition = new Vector3(DRARIRAUtil.GetRand(-3, 3), 0, 0);
        sp.transform.localScale = Vector3.one;
        sp.color = Color.white;
    }

    IEnumerator ResetDust(int _idx, float _t)
    {
        float t = _t * 0.1f;
        if (t <= 0.3f)
            t = 0.3f;
        else if (t >= 5)
            t = 5;
        yield return new WaitForSeconds(DRARIRAUtil.GetRand(0, t));

        tk2dSprite sp = mDusts[_idx];
        sp.gameObject.SetActive(true);

        sp.transform.localPosition = new Vector3(DRARIRAUtil.GetRand(-3, 3), 0, 0);
        sp.transform.localScale = Vector3.one;
        sp.color = Color.white;
    }

    IEnumerator ResetObj(int _idx, float _t)
    {
        float t = _t * 0.1f;
        if (t <= 0.3f)
            t = 0.3f;
        else if (t >= 5)
            t = 5;
        yield return new WaitForSeconds(DRARIRAUtil.GetRand(0, t));

        tk2dSprite sp = mObjs[_idx];
        sp.gameObject.SetActive(true);

        sp.transform.localPosition = new Vector3(DRARIRAUtil.GetRand(-3, 3), 0, 0);
        sp.transform.localScale = Vector3.one;
        sp.color = Color.white;
    }

    int UpdateStone(int _idx)
    {
        tk2dSprite sp = mStones[_idx];

        if (sp.gameObject.activeSelf)
        {
            // The step grows with the distance already fallen: from y 0 it is 0.05, then 0.0525 at
            // y -0.05, and so on. Alpha nears 0 as value approaches 0.3, which is passed once the
            // stone is more than 5 units below its start, at which point it deactivates.
            float value = (Mathf.Abs(sp.transform.localPosition.y) + 1)*0.05f;
            sp.transform.localPosition += Vector3.down*value;

            sp.color = new Color(1, 1, 1, (1 - value / 0.3f));

            if (value > 0.3f)
            {
                sp.gameObject.SetActive(false);
                return 0;
            }
            return 1;
        }
        return 0;
    }

    int UpdateDust(int _idx)
    {
        tk2dSprite sp = mDusts[_idx];

        if (sp.gameObject.activeSelf)
        {
            // Height grows 5% per frame from 1 while alpha drops with it. Since 1.05 to the 48th
            // power first exceeds 10, a dust sprite lasts about 48 frames before deactivating.
            float value = sp.transform.localScale.y * 1.05f;
            sp.transform.localScale = new Vector3(1, value, 1);

            sp.color = new Color(1, 1, 1, 1 - value / 10);

            if (value > 10)
            {
                sp.gameObject.SetActive(false);
                return 0;
            }
            return 1;
        }
        return 0;
    }

    int UpdateObj(int _idx)
    {
        tk2dSprite sp = mObjs[_idx];

        if (sp.gameObject.activeSelf)
        {
            // Same stretch and fade as dust: about 48 frames to grow from scale 1 to above 10.
            float value = sp.transform.localScale.y * 1.05f;
            sp.transform.localScale = new Vector3(1, value, 1);

            sp.color = new Color(1, 1, 1, 1 - value / 10);

            if (value > 10)
            {
                sp.gameObject.SetActive(false);
                return 0;
            }
            return 1;
        }
        return 0;
    }
}
