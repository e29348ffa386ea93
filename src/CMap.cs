/*
 * Reads a tk2d tile map, records its size, and turns marker tiles, recognised by each tile's
 * stringVal, into scene objects: gates, rocks, a box, key, hammer, warp points and MonMgr monster
 * areas. Most marker tiles are cleared before the map is built. It also precomputes a walkability
 * grid and keeps a 7x7 pool of highlight objects that is placed around a position; CanMovePos
 * snaps a target onto a lit highlight. Warp points are stored in pairs so the partner of any point
 * can be found, and LateUpdate sets the warp sound volume from the player's distance to the
 * nearest one. Awake's order is required: mParent first, then grid, Init, Build, InitGatePos.
 */
using UnityEngine;
using tk2dRuntime.TileMap;

public class CMap : MonoBehaviour {
    public static CMap mInst = null;
    /// <summary>
    /// Side of the highlight pool; MakeMoveTileGrid(Vector3) starts 3 tiles before the centre tile,
    /// so 7 covers it plus 3 on each side.
    /// </summary>
    private const int MOVE_TILE_ROW = 7;
    private const int MOVE_TILE_COL = 7;

    /// <summary>
    /// W and H are the whole map's size in world units, tile size times tile count.
    /// </summary>
    public float W { get { return this.mW; } }
    public float H { get { return this.mH; } }
    public float TW { get { return this.mTileW; } }
    public float TH { get { return this.mTileH; } }
    /// <summary>
    /// Set from the first "1-1" tile met in Init's layer, row, column scan order.
    /// </summary>
    public Vector3 StartGatePos { get; set; }
    public Vector3 ExitGatePos { get; set; }
    public Vector3 KeyPos { get; set; }
    public Vector3 HammerPos { get; set; }

    private tk2dTileMap mMap;

    /// <summary>
    /// mRow holds the tile count along x (map width) and mCol the count along y (map height); the
    /// rest of the class bounds x by mRow and y by mCol.
    /// </summary>
    private int mRow;
    private int mCol;
    private float mW;                           // 맵 가로 크기
    private float mH;                           // 맵 세로 크기
    private float mTileW;                       // 타일 하나의 크기
    private float mTileH;                       // 타일 하나의 크기

    private GameObject mCBox;
    private GameObject mStone;
    public  GameObject mKey;
    public GameObject mHammer;

    /// <summary>
    /// Root created on the first gate tile, holding children gate0 to gate3: start gates use 0 and
    /// 1, exit gates 2 and 3.
    /// </summary>
    private GameObject mGate;

    /// <summary>
    /// Indexed [x, y]; 1 marks a walkable tile, 0 anything else.
    /// </summary>
    private int[,] mMoveIdxs;
    private GameObject mMoveTile;

    /// <summary>
    /// Six slots, two per warp type: type t uses slots 2t and 2t+1, and Vector3.zero marks an empty
    /// slot.
    /// </summary>
    private Vector3[] mWarpPos;

    /// <summary>
    /// 타일맵을 로딩하여 
    /// </summary>
    void Awake()
    {
        mInst = this;

        //타일 맵 정보 로딩
        this.mMap = this.GetComponent<tk2dTileMap>();
        //타일 크기 정보 로딩
        Vector2 v = this.mMap.data.tileSize;
        // Tile size in world units comes from the tile map data.
        this.mTileW = v.x;
        this.mTileH = v.y;
        this.mRow = this.mMap.width;
        this.mCol = this.mMap.height;
        // For example 20 tiles across at 0.32 units each gives a width of 6.4.
        this.mW = this.mTileW * this.mRow;
        this.mH = this.mTileH * this.mCol;

        Transform layer = null;
        Transform tr = null;
        // Turns off shadow casting and receiving on every child renderer under every layer.
        for (int i = 0; i < this.mMap.Layers.Length; i++)
        {
            layer = this.mMap.Layers[i].gameObject.transform;
            for (int j = 0; j < layer.childCount; j++)
            {
                tr = layer.GetChild(j);
                tr.renderer.castShadows = false;
                tr.renderer.receiveShadows = false;
            }
        }

        // Must come before MakeMoveTileGrid and Init, which parent the objects they create to
        // mParent.
        this.mParent = this.transform.parent;

        MakeMoveTileGrid();
        Init();
        // Build runs after Init so that cleared marker tiles are not part of the rendered map.
        this.mMap.Build();
        this.mMap.renderData.transform.parent = this.mParent;
        // Reads mGate, which exists only if Init found at least one gate tile.
        this.InitGatePos();
    }

    /// <summary>
    /// 맵의 위치를 바탕으로 타일좌표를 얻어낸다.
    /// </summary>
    /// <param name="_pos">좌표</param>
    /// <param name="_x">타일 x 좌표</param>
    /// <param name="_y">타일 y 좌표</param>
    /// <returns></returns>
    public bool GetTile(
        Vector3  _pos, 
        out int _x, 
        out int _y)
    {
        // Returns tk2d's answer on whether the position lies on the map, with the tile indices in
        // the out values.
        return this.mMap.GetTileAtPosition(_pos, out _x, out _y);
    }

    public int GetTileID(int _x, int _y, int _layer)
    {
        return this.mMap.GetTile(_x, _y, _layer);
    }

    public Vector3 GetTilePos(int _x, int _y)
    {
        Vector3 v = this.mMap.GetTilePosition(_x, _y);
        // Shifts by half a tile on each axis so callers get the tile centre, e.g. +0.16 on x and y
        // with 0.32 tiles.
        v.x += this.mTileW * 0.5f;
        v.y += this.mTileH * 0.5f;

        return v;
    }

    public tk2dRuntime.TileMap.TileInfo GetTileInfo(int _id)
    {
        // A negative id marks an empty cell, which yields null instead of a lookup.
        if (_id < 0) { return null; }
        return this.mMap.GetTileInfoForTileId(_id);
    }

    /// <summary>
    /// 초기 타일 정보 읽어 게임 오브젝 생성하고 타일 지우는 이 함수는 꼭 호출되어야 한다.
    /// 타일 모두 0 또는 1이면 loader 에서 맵을 이상하게 load하여 오류가 난다.
    /// 부서지는 벽은 위치정보만 적어놓고 여기서 gameobject로 만들어준다.
    /// </summary>
    private void Init()
    {
        // Scans every layer, then each row y, then each column x, so gate indices follow that
        // order.
        int length = this.mMap.Layers.Length;
        int tID = 0;
        int w = this.mRow;
        int h = this.mCol;
        string val = string.Empty;
        Vector3 v = Vector3.zero;
        int gateStartIdx = 0;
        int gateExitIdx = 2;
        for (int k = 0; k < length; k++)
        {
            for (int i = 0; i < h; i++)
            {
                for (int j = 0; j < w; j++)
                {
                    tID = this.GetTileID(j, i, k);
                    if (tID >= 0)
                    {
                        val = this.GetTileInfo(tID).stringVal;
                        v = this.GetTilePos(j, i);
                        // Gates and rocks are placed at this shifted z; box, key and hammer
                        // replace z with 45.
                        v.z -= 5f;
                        
                        // Plain floor "0" and wall "1" tiles stay as ordinary map tiles.
                        if (val == "0")
                        {
                            continue;
                        }
                        else if (val == "1")
                        {
                            continue;
                        }
                        else if (val == "1-1")
                        {
                            // Start gate tiles stay in the map while exit gate tiles are cleared;
                            // both also get a sprite child.
                            if (gateStartIdx == 0)
                            {
                                this.StartGatePos = v;
                            }
                            MakeGate(gateStartIdx, tID, v);
                            gateStartIdx++;
                        }
                        else if (val == "1-2")
                        {
                            if (gateExitIdx == 2)
                            {
                                this.ExitGatePos = v;
                            }
                            MakeGate(gateExitIdx, tID, v);
                            gateExitIdx++;
                            this.mMap.ClearTile(j, i, k);
                        }
                        else if (val == "rock")
                        {
                            MakeStone(tID, v);
                            this.mMap.ClearTile(j, i, k);
                        }
                        else if (val == "cbox")
                        {
                            MakeCBox(v);
                            this.mMap.ClearTile(j, i, k);
                        }
                        else if (val == "warp1")
                        {
                            // Warp tiles stay in the map; only their positions are recorded.
                            InitWarpPos(0, v);
                        }
                        else if (val == "warp2")
                        {
                            InitWarpPos(1, v);
                        }
                        else if (val == "warp3")
                        {
                            InitWarpPos(2, v);
                        }
                        else if (val == "hammer")
                        {
                            MakeHammer(v);
                            this.mMap.ClearTile(j, i, k);
                        }
                        else if (val == "key")
                        {
                            MakeKey(v);
                            this.mMap.ClearTile(j, i, k);
                        }
                        else if (val == "m1")
                        {
                            // Tiles m1 to m8 register monster areas 0 to 7 at the tile centre.
                            MonMgr.AddMonsterArea(0, v);
                            this.mMap.ClearTile(j, i, k);
                        }
                        else if (val == "m2")
                        {
                            MonMgr.AddMonsterArea(1, v);
                            this.mMap.ClearTile(j, i, k);
                        }
                        else if (val == "m3")
                        {
                            MonMgr.AddMonsterArea(2, v);
                            this.mMap.ClearTile(j, i, k);
                        }
                        else if (val == "m4")
                        {
                            MonMgr.AddMonsterArea(3, v);
                            this.mMap.ClearTile(j, i, k);
                        }
                        else if (val == "m5")
                        {
                            MonMgr.AddMonsterArea(4, v);
                            this.mMap.ClearTile(j, i, k);
                        }
                        else if (val == "m6")
                        {
                            MonMgr.AddMonsterArea(5, v);
                            this.mMap.ClearTile(j, i, k);
                        }
                        else if (val == "m7")
                        {
                            MonMgr.AddMonsterArea(6, v);
                            this.mMap.ClearTile(j, i, k);
                        }
                        else if (val == "m8")
                        {
                            MonMgr.AddMonsterArea(7, v);
                            this.mMap.ClearTile(j, i, k);
                        }                       
                    }
                }
            }
        }
    }

    private void MakeGate(int _idx, int _spID, Vector3 _pos)
    {
        // On the first call, builds the gate root with four empty children to receive sprites.
        if (this.mGate == null)
        {
            GameObject g = null;

            this.mGate = new GameObject("Gate");
            this.mGate.transform.parent = this.mParent;
            for (int i = 0; i < 4; i++)
            {
                g = new GameObject("gate" + i);
                g.transform.parent = this.mGate.transform;
            }
        }
        // Draws the tile's own sprite id on the child chosen by _idx.
        tk2dSprite sp = this.mGate.transform.FindChild("gate" + _idx).gameObject.AddComponent<tk2dSprite>();
        sp.SetSprite(this.mMap.SpriteCollectionInst, _spID);
        sp.Build();
        sp.transform.position = _pos;
        sp.renderer.castShadows = false;
        sp.renderer.receiveShadows = false;
        // Reads the BoxCollider2D already on the sprite object and forces it to 0.34 by 0.34
        // whatever the sprite's size.
        BoxCollider2D col = sp.gameObject.GetComponent<BoxCollider2D>();
        col.size = new Vector2(0.34f, 0.34f);
    }

    private void MakeCBox(Vector3 _pos)
    {
        // Each call replaces mCBox, so only the last box created is tracked and removed by
        // DeleteCBox.
        mCBox = Instantiate(DRARIRAUtil.LoadRes("Anim/cbox")) as GameObject;
        mCBox.name = "cbox";
        Transform tf = mCBox.transform;
        tf.parent = this.mParent;
        tf.position = new Vector3(_pos.x, _pos.y, 45f);
    }

    private void MakeStone(int _id, Vector3 _pos)
    {
        if (this.mStone == null)
        {
            this.mStone = new GameObject("Stone");
            this.mStone.transform.parent = this.mParent;
        }

        // A solid (non-trigger) collider is used so rocks block movement.
        GameObject obj = new GameObject();
        tk2dSprite sp = obj.AddComponent<tk2dSprite>();
        sp.SetSprite(this.mMap.SpriteCollectionInst, _id);
        sp.Build();
        sp.renderer.castShadows = false;
        sp.renderer.receiveShadows = false;
        sp.transform.position = _pos;
        BoxCollider2D col = obj.GetComponent<BoxCollider2D>();
        col.isTrigger = false;
        // Name uses the child count before reparenting, so rocks become rock0, rock1 and so on.
        obj.name = "rock" + this.mStone.transform.childCount;
        obj.transform.parent = this.mStone.transform;
    }

    private void MakeKey(Vector3 _pos)
    {
        this.mKey = Instantiate(DRARIRAUtil.LoadRes("Anim/key")) as GameObject;
        this.mKey.name = "key";
        Transform tf = this.mKey.transform;
        tf.parent = this.mParent;
        tf.position = new Vector3(_pos.x, _pos.y, 45f);
        // KeyPos keeps the tile's x and y with z 45.
        this.KeyPos = tf.position;
    }

    private void MakeHammer(Vector3 _pos)
    {
        this.mHammer = Instantiate(DRARIRAUtil.LoadRes("Anim/hammer")) as GameObject;
        this.mHammer.name = "hammer";
        Transform tf = this.mHammer.transform;
        tf.parent = this.mParent;
        tf.position = new Vector3(_pos.x, _pos.y, 45f);
        // HammerPos keeps the tile's x and y with z 45.
        this.HammerPos = tf.position;
    }

    private void InitWarpPos(int _type, Vector3 _pos)
    {
        if (this.mWarpPos == null)
        {
            this.mWarpPos = new Vector3[6];
            for (int i = 0; i < 6; i++)
            {
                this.mWarpPos[i] = Vector3.zero;
            }
        }

        // The first tile of a type fills slot 2t and the next fills 2t+1; e.g. two warp2 tiles
        // fill slots 2 and 3, and a third overwrites slot 3.
        int idx = _type * 2;
        if (this.mWarpPos[idx] != Vector3.zero)
        {
            this.mWarpPos[idx+1] = _pos;
        }
        else
        {
            this.mWarpPos[idx] = _pos;
        }
    }

    public int GetCurrWarpPos(Vector3 _pos, out Vector3 _curr)
    {
        // Comparison is in the xy plane only; the stored slots also get z set to 0 in place.
        _pos.z = 0;
        _curr = Vector3.zero;
        if (this.mWarpPos != null)
        {
            for (int i = 0; i < 6; i++)
            {
                if (this.mWarpPos[i] == Vector3.zero) { continue; }
                this.mWarpPos[i].z = 0;
                // Returns the first filled slot within 0.18 units of _pos, or -1 with _curr left
                // at zero.
                if (Vector3.Distance(_pos, this.mWarpPos[i]) < 0.18f)
                {
                    _curr = this.mWarpPos[i];
                    
                    return i;
                }
            }
        }

        return -1;
    }

    public Vector3 GetNextWarpPos(int _curr)
    {
        float halfW = this.mTileW * 0.5f;
        float halfH = this.mTileH * 0.5f;
        Vector3 curr = this.mWarpPos[_curr];
        // Finds the first slot lying inside a one-tile rectangle centred on curr and returns its
        // partner: an even slot i gives i+1, an odd slot gives i-1. With no match, curr itself is
        // returned.
        for (int i = 0; i < 6; i++)
        {
            if (DRARIRAUtil.IsInRect(this.mWarpPos[i].x, this.mWarpPos[i].y, curr.x - halfW, curr.y - halfH, this.mTileW, this.mTileH))
            {
                if (i % 2 == 0)
                {
                    return this.mWarpPos[i + 1];
                }
                else
                {
                    return this.mWarpPos[i - 1];
                }
            }
        }
        return curr;
    }

    public Vector3 GetNextWarpPos(GameObject _curr)
    {
        float halfW = this.mTileW * 0.5f;
        float halfH = this.mTileH * 0.5f;
        // Same partner search as the index overload, centred on the object's position.
        Vector3 curr = _curr.transform.position;
        for (int i = 0; i < 6; i++)
        {
            if (DRARIRAUtil.IsInRect(this.mWarpPos[i].x, this.mWarpPos[i].y, curr.x - halfW, curr.y - halfH, this.mTileW, this.mTileH))
            {
                if (i % 2 == 0)
                {
                    return this.mWarpPos[i + 1];
                }
                else
                {
                    return this.mWarpPos[i - 1];
                }
            }
        }
        return curr;
    }

    private void InitGatePos()
    {
        // Moves the start gates gate0 and gate1 onto the exit gates gate2 and gate3 and hides
        // them; OpenGate later shows them and hides the exit gates at the same spots.
        Transform tf = this.mGate.transform;
        Transform child = tf.FindChild("gate0");
        child.position = tf.FindChild("gate2").position;
        child.gameObject.SetActive(false);
        child = tf.FindChild("gate1");
        child.position = tf.FindChild("gate3").position;
        child.gameObject.SetActive(false);
    }

    public void OpenGate()
    {
        Transform tf = this.mGate.transform;

        // After this, IsOpenGate reports true because it reads gate0's active state.
        for (int i = 0; i < 2; i++)
        {
            tf.FindChild("gate" + i).gameObject.SetActive(true);
            tf.FindChild("gate" + (i + 2).ToString()).gameObject.SetActive(false);
        }
    }

    public bool IsOpenGate()
    {
        return this.mGate.transform.FindChild("gate0").gameObject.activeSelf;
    }

    /// <summary>
    /// Parent for every object this class creates and for the map's render data.
    /// </summary>
    private Transform mParent;
    private void MakeMoveTileGrid()
    {
        if (this.mMoveTile == null)
        {
            GameObject obj = null;
            // Builds a pool of 49 inactive MoveRect copies named "column-row" under a root at z
            // 39.9.
            GameObject prefab = (GameObject)DRARIRAUtil.LoadRes("Prefab/MoveRect");

            this.mMoveTile = new GameObject("MoveTile");
            this.mMoveTile.transform.parent = this.mParent;
            this.mMoveTile.transform.position = new Vector3(0, 0, 39.9f);
            for (int i = 0; i < MOVE_TILE_COL; i++)
            {
                for (int j = 0; j < MOVE_TILE_ROW; j++)
                {
                    obj = (GameObject)Instantiate(prefab,
                        Vector3.zero,
                        Quaternion.identity);
                    obj.name = "" + j + "-" + i;
                    obj.SetActive(false);
                    obj.transform.parent = this.mMoveTile.transform;
                }
            }
        }

        if (this.mMoveIdxs == null)
        {
            int row = this.mRow;
            int col = this.mCol;
            int id = 0;
            string val = string.Empty;
            bool b = false;

            this.mMoveIdxs = new int[row, col];

            int size = this.mMap.Layers.Length;

            for (int i = 0; i < col; i++)
            {
                for (int j = 0; j < row; j++)
                {
                    b = false;
                    this.mMoveIdxs[j, i] = 0;
                    // Layers are read in order and later ones override: "0" marks walkable, wall,
                    // gate, rock and "box" values mark blocked, others leave the flag. E.g. "0" on
                    // layer 0 with "rock" on layer 1 gives 0.
                    for (int k = 0; k < size; k++)
                    {
                        id = this.GetTileID(j, i, k);
                        if (id >= 0)
                        {
                            val = this.GetTileInfo(id).stringVal;
                            if (val == "0")
                            {
                                b = true;
                            }
                            else if (val == "1" ||
                                     val == "1-1" || 
                                     val == "1-2" ||
                                     val == "rock" ||
                                     val == "box")
                            {
                                b = false;
                            }
                        }
                    }
                    if (b)
                    {
                       this.mMoveIdxs[j, i] = 1;
                    }
                }
            }
        }
    }

    public void SetVisibleMoveTileGrid(bool _b)
    {
        Transform tf = this.mMoveTile.transform;
        for (int i = 0; i < tf.childCount; i++)
        {
            // Every highlight is deactivated; the argument is not read.
            tf.GetChild(i).gameObject.SetActive(false);
        }
    }

    public void MakeMoveTileGrid(Vector3 _pos)
    {
        int x = 0;
        int y = 0;
        int col = this.mRow;
        int row = this.mCol;
        Vector3 v = Vector3.zero;
        Transform tf = this.mMoveTile.transform;
        Transform child = null;

        this.SetVisibleMoveTileGrid(false);

        if (GetTile(_pos, out x, out y))
        {
            // Window starts 3 tiles left of and below the centre tile; e.g. centre x 1 gives minW
            // -2, so pool columns 0 and 1 are skipped and columns 2 to 6 show map x 0 to 4.
            int minW = x - 3;
            int minH = y - 3;

            for (int i = 0; i < MOVE_TILE_COL; i++)
            {
                // Rows before the map are skipped and the loop stops at the first row past it;
                // columns follow the same rule.
                if (minH + i < 0) { continue; }
                if (minH + i >= row) { break; }
                for (int j = 0; j < MOVE_TILE_ROW; j++)
                {
                    if (minW + j < 0) { continue; }
                    if (minW + j >= col) { break; }
                    if (this.mMoveIdxs[minW + j, minH + i] > 0)
                    {
                        v = GetTilePos(minW + j, minH + i);
                        v.z = 0;
                        child = tf.FindChild("" + j + "-" + i);
                        // Local position places the highlight at the tile centre relative to the
                        // pool root, and only walkable tiles are lit.
                        child.localPosition = v;
                        child.gameObject.SetActive(true);
                    }
                }
            }
        }
    }

    public bool CanMovePos(Vector3 _tp, out Vector3 _pos)
    {
        float w = this.mTileW;
        float h = this.mTileH;
        float halfW = w * 0.5f;
        float halfH = h * 0.5f;

        Transform tf = this.mMoveTile.transform;
        Transform child = null;
        Vector3 v = Vector3.zero;
        _pos = Vector3.zero;
        // Returns the first lit highlight whose one-tile rectangle contains _tp, giving its world
        // position in _pos; otherwise false with _pos zero.
        for (int i = 0; i < MOVE_TILE_COL; i++)
        {
            for (int j = 0; j < MOVE_TILE_ROW; j++)
            {
                child = tf.FindChild("" + j + "-" + i);
                if (child.gameObject.activeSelf)
                {
                    v = child.position;
                    if (DRARIRAUtil.IsInRect(_tp.x, _tp.y, v.x - halfW, v.y - halfH, w, h))
                    {
                        _pos = v;
                        return true;
                    }
                }
            }
        }

        return false;
    }    

    void LateUpdate()
    {
        // Nothing to do when the map has no warp tiles or a popup is open.
        if (this.mWarpPos == null || WNDPlay.mIsPopup) { return; }
        int size = this.mWarpPos.Length;
        Vector3 pp = MzPlayer.mInst.transform.position;
        pp.z = 0;
        Vector3 wp = pp;
        // -1 means no warp point seen yet; the loop keeps the smallest xy distance to any filled
        // slot.
        float sum = -1;
        float dist = 0;

        for (int i = 0; i < size; i++)
        {
            wp = this.mWarpPos[i];
            wp.z = 0;
            if (wp != Vector3.zero)
            {
                dist = Vector3.Distance(wp, pp);
                if (sum == -1)
                {
                    sum = dist;
                }
                else
                {
                    if (dist < sum)
                    {
                        sum = dist;
                    }
                }
            }
        }

        if (sum >= 0 && sum <= 3)
        {
            // Volume is 0.3 over the distance, capped at 1: 0.6 units gives 0.5, 3 units gives
            // 0.1, and 0.3 or closer, including 0, gives 1.
            float v = 0.3f / sum;
            if (v > 1) { v = 1; }
            if (!Sound.IsPlaying(Sound.eSND.WARPZONE))
            {
                Sound.Play(Sound.eSND.WARPZONE);
            }
            Sound.SetVolume(Sound.eSND.WARPZONE, v);
        }
        else if (Sound.IsPlaying(Sound.eSND.WARPZONE))
        {
            Sound.Stop(Sound.eSND.WARPZONE);
        }
    }

    public void DeleteCBox()
    {
        if (this.mCBox != null)
        {
            // Destroys the tracked box; a repeat call only sets the field to null again.
            Destroy(this.mCBox);
        }
        this.mCBox = null;
    }
}
