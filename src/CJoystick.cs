/*
 * Turns presses and drags on this object's 2D circle collider into a direction and speed for the
 * player, and slides a marker inside the stick. A press hides the input UI. Each drag frame passes
 * the pointer's world offset from the collider centre to SetDir. Release stops the player and
 * restores the UI and marker. Nothing happens outside PLAY or while IsLock is set.
 */
using UnityEngine;

/// <summary>
/// 가상 조이스틱 처리 클래스
/// </summary>
public class CJoystick : MonoBehaviour
{
    public static CJoystick mInst = null;

    public bool IsActive
    {
        get { return this.gameObject.activeSelf; }
        set { this.gameObject.SetActive(value); }
    }

    public bool IsLock { get; set; }
    [SerializeField] private MzPlayer mPlayer;
    [SerializeField] private Transform mDirObj;    // 조이스틱 방향 표시 오브젝트

    private bool mIsMove;                          // 조이스틱이 움직이고 있는지
    private Transform mColTrans;                   // 캐릭 트랜스폼

    /// <summary>
    /// Marker's rest position, captured in Awake; release and every drag frame start from it, so
    /// offsets never accumulate.
    /// </summary>
    private Vector3 mVecDirObj = Vector3.zero;     // 방향 벡터 초기값 백업
    private Vector3 mPrevPos = Vector3.zero;

    private Vector2 mColCenter = Vector2.zero;     // 조이스틱 영역 term
    private Camera mCam;


    void Awake()
    {
        mInst = this;

        mIsMove = false;

        CircleCollider2D col = this.GetComponent<CircleCollider2D>();
        mColTrans = col.transform;
        mColCenter = col.center;
        mVecDirObj = mDirObj.localPosition;
    }

    // Use this for initialization
    void Start()
    {
        IsLock = false;

        if (mPlayer == null)
        {
            mPlayer = GameObject.Find("Player").GetComponent<MzPlayer>();
        }

        mCam = WNDPlay.mCam;
    }

    void OnMouseDown()
    {
        if (WNDPlay.state != WNDPlay.eSTATE.PLAY) { return; }

        if (this.IsLock) { return; }

        mPrevPos = Input.mousePosition;
        UI.mInst.HideInput();
    }

    void OnMouseUp()
    {
        if (WNDPlay.state != WNDPlay.eSTATE.PLAY) { return; }

        if (this.IsLock) { return; }

        mPrevPos = Input.mousePosition;
        mPlayer.SetDir(Vector2.zero, 1f);
        UI.mInst.ShowInput();
        mDirObj.localPosition = mVecDirObj;
    }

    void OnMouseDrag()
    {
        // Reset happens before the state checks, so the marker snaps back to rest even on frames
        // where the drag is ignored.
        mDirObj.localPosition = mVecDirObj;
        if (WNDPlay.state != WNDPlay.eSTATE.PLAY) { return; }

        if (this.IsLock) { return; }

        mIsMove = true;

        Vector2 dir = Vector2.zero;
        Vector3 tp = Vector3.zero;
        Vector3 cp = Vector3.zero;
        float dist = 0f;
        tp = mCam.ScreenToWorldPoint(Input.mousePosition);
        tp.z = 0;

        cp = mColTrans.position;
        cp.x += mColCenter.x;
        cp.y += mColCenter.y;
        cp.z = 0f;

        dist = Vector3.Distance(tp, cp);

        dir.x = tp.x - cp.x;
        dir.y = tp.y - cp.y;
        dir.Normalize();
        
        // Speed factor is the unclamped distance over 0.5, so a pointer 1.0 world units from the
        // centre gives 2 and one 2.0 units away gives 4.
        mPlayer.SetDir(dir, dist/0.5f);

        // Only the marker offset is clamped: at distance 2.0 the marker moves 1.4 units along dir
        // while the player still receives a factor of 4.
        if (dist >= 1.4f) { dist = 1.4f; }
        dir *= dist;
        cp = mDirObj.localPosition;
        cp.x = mVecDirObj.x + dir.x;
        cp.y = mVecDirObj.y + dir.y;

        mDirObj.localPosition = cp;
    }
}
