using UnityEngine;

/// <summary>
/// 게임 카메라 처리 스크립트
/// </summary>
public class GameCam : MonoBehaviour {
    public static GameCam mInst = null;
    public static bool mIsShake = false;
    public Transform target;           // 따라다닐 객체

    /// <summary>
    /// 지도의 한 타일의 크기
    /// </summary>
    private float mTileW;

    /// <summary>
    /// 지도의 한 타일의 크기
    /// </summary>
    private float mTileH;

    /// <summary>
    /// 지도 가로 크기
    /// </summary>
    private float mW;

    /// <summary>
    /// 지도 세로 크기
    /// </summary>
    private float mH;

    private Transform mTrans;

    void Awake()
    {
        // 싱글턴을 위해 필요하다.
        mInst = this;
        this.mTrans = this.transform;
        mIsShake = false;   // 보스 몬스터 맵에서 처리
    }

    /// <summary>
    /// Updates once per frame
    /// </summary>
	void Update() 
    {
        // Stops following and shaking while the game is paused by time scale.
        if (Time.timeScale <= 0) { return; }
        Vector3 v = this.target.position;
        // The camera sits offset from the target by these fixed amounts.
        v.x -= 0.1f;
        v.y -= 1.1f;
        v.z = this.mTrans.position.z;

        float halfW = this.mTileW * 0.5f;
        float halfH = this.mTileH * 0.5f;
        
        // Clamped to the map, measured from tile centres, so the left and bottom edges are half a
        // tile below zero.
        if (v.x < -halfW)
        {
            v.x = -halfW;
        }
        else if (v.x > this.mW - halfW)
        {
            v.x = this.mW - halfW;
        }
        if (v.y < -halfH)
        {
            v.y = -halfH;
        }
        else if (v.y > this.mH - halfH + 568f)
        {
            v.y = this.mH - halfH + 568f;
        }



        if (mIsShake)
        {
            v.x += DRARIRAUtil.GetRand(-0.1f, 0.1f);
            v.y += DRARIRAUtil.GetRand(-0.1f, 0.1f);
        }

        this.mTrans.position = v;
    }    

    /// <summary>
    /// 맵의 크기, 타일 크기 등을 셋팅한다.
    /// </summary>
    public void SetMapInfo(float _tw,
                           float _th,
                           float _w, 
                           float _h)
    {
        this.mTileW = _tw;
        this.mTileH = _th;
        this.mW = _w;
        this.mH = _h;
        // Calls Update so the camera snaps into place right away; needs target set first.
        Update();
    }

}
