using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the host does, each time from a fresh data folder, and reaches into it.
public static class Game
{
    public static string Dir;

    public static void Boot()
    {
        Dir = Path.Combine(Path.GetTempPath(), "themaze-" + Guid.NewGuid().ToString("N"));
        Restart();
    }

    // A new start of the game on the same data folder.
    public static void Restart() { Driver.Boot(Dir, Views.Register); }

    public static void Title()
    {
        Boot();
        Driver.Run(9f);
        Assert.NotNull(Find("WNDTitle(Clone)"));
    }

    public static GameObject Find(string _path) { return Driver.Find(_path); }

    public static void Tap(string _path)
    {
        Assert.True(Driver.Tap(_path), "no active " + _path);
        Driver.Run(0.05f);
    }

    // Presses and releases at a world point, as seen by the active camera.
    public static void TapAt(Vector3 _world)
    {
        Driver.Press(Driver.ActiveCamera.WorldToScreenPoint(_world));
        Driver.Release();
        Driver.Run(0.05f);
    }

    public static string SpriteOf(string _path) { return Find(_path).GetComponent<tk2dSprite>().CurrentSprite.name; }

    // Title, story select, then the centred board: play from stage _stage with _clear stages cleared.
    public static void Play(int _clear, int _stage, int _oil = 0, int _teleport = 0)
    {
        Title();
        GameData.ClearStage = _clear;
        GameData.Oil = _oil;
        GameData.Teleport = _teleport;
        Tap("btn_story");
        Driver.Run(5f);
        if (_stage != _clear + 1) { Tap("chapter" + ((_stage - 1) / 10 + 1)); }
        TapAt(new Vector3(0f, -0.4f, 10f));
        Driver.Run(4f);
        Assert.Equal(WNDPlay.eSTATE.PLAY, WNDPlay.state);
        Assert.Equal(_stage, GameData.Stage);
    }

    // Runs frames until the condition holds, at most _seconds.
    public static void Until(Func<bool> _done, float _seconds)
    {
        for (int i = 0; i < _seconds * 60f && !_done(); i++) { Driver.Frame(); }
        Assert.True(_done());
    }

    public static void Walk(Vector3 _tile)
    {
        MzPlayer.mInst.SetPos(_tile);
        Driver.Run(0.1f);
    }

    public static int ActiveChildren(this GameObject _g)
    {
        int n = 0;
        for (int i = 0; i < _g.transform.childCount; i++)
        {
            if (_g.transform.GetChild(i).gameObject.activeSelf) { n++; }
        }
        return n;
    }

    public static void NoErrors() { Assert.Empty(Driver.Errors); }
}

// The stage that a board of the story select screen shows, the centred one by default.
public static class Story
{
    public static Transform CentreBoard()
    {
        Transform best = null;
        for (int i = 1; i <= 4; i++)
        {
            GameObject g = Game.Find("WNDStory(Clone)/board" + i);
            if (g != null && (best == null || Mathf.Abs(g.transform.localPosition.x) < Mathf.Abs(best.localPosition.x))) { best = g.transform; }
        }
        return best;
    }

    public static int Centre() { return Stage(CentreBoard()); }

    public static int Stage(Transform _board)
    {
        Transform thumb = _board.Find("thumbnail");
        if (thumb.gameObject.activeSelf) { return int.Parse(thumb.GetComponent<tk2dSprite>().CurrentSprite.name.Substring(6)); }
        string num = string.Empty;
        foreach (string n in new string[] { "num1", "num2" })
        {
            if (_board.Find(n).gameObject.activeSelf) { num += _board.Find(n).GetComponent<tk2dSprite>().CurrentSprite.name.Substring(4); }
        }
        return int.Parse(num);
    }
}

// The save files' fields, decrypted with the game's own keys.
public static class Saves
{
    public static string[] StageItem() { return Read("save1.dat", "_______stageitem", "STAGEITEM_______"); }
    public static string[] Collection() { return Read("save2.dat", "______collection", "COLLECTION______"); }

    public static void Write(string _file, string _key, string _iv, string _text)
    {
        File.WriteAllBytes(Path.Combine(Game.Dir, _file), DRARIRAUtil.EncryptData(_text, System.Text.Encoding.UTF8.GetBytes(_key), System.Text.Encoding.UTF8.GetBytes(_iv)));
    }

    private static string[] Read(string _file, string _key, string _iv)
    {
        byte[] data = File.ReadAllBytes(Path.Combine(Game.Dir, _file));
        return DRARIRAUtil.DecryptData(data, System.Text.Encoding.UTF8.GetBytes(_key), System.Text.Encoding.UTF8.GetBytes(_iv)).Split('\n');
    }
}
