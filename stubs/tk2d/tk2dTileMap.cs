// Stand-in for 2D Toolkit's tile map: layers of tile ids, a tile size and a string value per tile
// id, read from a text layout (see src/Views/maze.txt for the format). No meshes are built.
using System;
using System.Collections.Generic;
using UnityEngine;
using tk2dRuntime.TileMap;

namespace tk2dRuntime.TileMap
{
    [Serializable]
    public class TileInfo
    {
        public string stringVal;
    }

    [Serializable]
    public class Layer
    {
        public GameObject gameObject;
        public int[] tiles;
    }
}

[Serializable]
public class tk2dTileMapData
{
    public Vector3 tileSize;
    public TileInfo[] tileInfo;
}

public class tk2dTileMap : MonoBehaviour
{
    public int width;
    public int height;
    public tk2dTileMapData data;
    public Layer[] Layers;
    public tk2dSpriteCollectionData SpriteCollectionInst;
    public GameObject renderData;

    // Reads a layout: "size S", then "tile C VALUE" lines (tile ids in that order), then one grid
    // per layer after a "layer" line, top row first; a character with no tile line is empty.
    public void ReadLayout(string _text)
    {
        List<string> values = new List<string>();
        Dictionary<char, int> ids = new Dictionary<char, int>();
        List<List<string>> grids = new List<List<string>>();
        float size = 1f;
        foreach (string raw in _text.Split('\n'))
        {
            string line = raw.TrimEnd('\r');
            if (line.StartsWith("size ")) { size = float.Parse(line.Substring(5), System.Globalization.CultureInfo.InvariantCulture); }
            else if (line.StartsWith("tile ")) { ids[line[5]] = values.Count; values.Add(line.Substring(7)); }
            else if (line == "layer") { grids.Add(new List<string>()); }
            else if (grids.Count > 0 && line.Length > 0) { grids[grids.Count - 1].Add(line); }
        }

        height = grids[0].Count;
        width = grids[0][0].Length;
        data = new tk2dTileMapData();
        data.tileSize = new Vector3(size, size, 0f);
        data.tileInfo = new TileInfo[values.Count];
        for (int i = 0; i < values.Count; i++)
        {
            data.tileInfo[i] = new TileInfo();
            data.tileInfo[i].stringVal = values[i];
        }
        SpriteCollectionInst = new tk2dSpriteCollectionData();
        SpriteCollectionInst.spriteNames = values.ToArray();
        SpriteCollectionInst.spriteSize = new Vector2(size, size);

        Layers = new Layer[grids.Count];
        for (int k = 0; k < grids.Count; k++)
        {
            Layers[k] = new Layer();
            Layers[k].gameObject = new GameObject("Layer " + k);
            Layers[k].gameObject.transform.parent = transform;
            Layers[k].gameObject.transform.localPosition = Vector3.zero;
            Layers[k].tiles = new int[width * height];
            for (int y = 0; y < height; y++)
            {
                string row = grids[k][height - 1 - y];
                for (int x = 0; x < width; x++)
                {
                    int id;
                    Layers[k].tiles[y * width + x] = x < row.Length && ids.TryGetValue(row[x], out id) ? id : -1;
                }
            }
        }
    }

    public int GetTile(int _x, int _y, int _layer) { return Layers[_layer].tiles[_y * width + _x]; }

    public void ClearTile(int _x, int _y, int _layer) { Layers[_layer].tiles[_y * width + _x] = -1; }

    public TileInfo GetTileInfoForTileId(int _id) { return data.tileInfo[_id]; }

    // The lower-left corner of the tile, y upwards, from the map's position.
    public Vector3 GetTilePosition(int _x, int _y)
    {
        Vector3 p = transform.position;
        return new Vector3(p.x + _x * data.tileSize.x, p.y + _y * data.tileSize.y, p.z);
    }

    public bool GetTileAtPosition(Vector3 _pos, out int _x, out int _y)
    {
        Vector3 p = transform.position;
        _x = (int)Math.Floor((_pos.x - p.x) / data.tileSize.x);
        _y = (int)Math.Floor((_pos.y - p.y) / data.tileSize.y);
        return _x >= 0 && _y >= 0 && _x < width && _y < height;
    }

    // Makes the render data object, which holds the layers.
    public void Build()
    {
        if (renderData != null) { return; }
        renderData = new GameObject(name + " Render Data");
        renderData.transform.position = transform.position;
        foreach (Layer l in Layers) { l.gameObject.transform.parent = renderData.transform; }
    }
}
