/*
 * xUnit checks of the game's rules, driven through a test harness: Game.Boot, Play and Title build
 * a scene, Driver advances time and records quits, and Game.Find and SpriteOf read back what is on
 * screen. Most tests set static GameData or AchieveData values, then assert on returned values or
 * on the sprite names shown. That state is static and shared, so every test except the
 * random-range one starts with a Game setup call. The Timer helper turns the six timer digit
 * sprites into one string.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

// The rules the jobs rest on, grouped by part.
public class RuleTests
{
    [Fact]
    public void GameDataClassTimeLimitAndCollectionStageTables()
    {
        Game.Boot();
        // Each clear count sits on one side of a class threshold, paired with its expected class.
        // For example, 4 gives NONE and 5 gives BEGINNER, while 9 is still BEGINNER and 10 is
        // FINDER.
        int[] clears = { 4, 5, 9, 10, 34, 35, 39, 40, 44, 45 };
        GameData.eTCLASS[] classes = { GameData.eTCLASS.NONE, GameData.eTCLASS.BEGINNER, GameData.eTCLASS.BEGINNER, GameData.eTCLASS.FINDER,
            GameData.eTCLASS.ADVENTURER, GameData.eTCLASS.EXPLORERS, GameData.eTCLASS.EXPLORERS, GameData.eTCLASS.THESEUS,
            GameData.eTCLASS.THESEUS, GameData.eTCLASS.ICARUS };
        for (int i = 0; i < clears.Length; i++)
        {
            GameData.ClearStage = clears[i];
            Assert.Equal(classes[i], GameData.GetTClass());
        }
        // Time limits step up at stages 4, 11, 21, 31 and 41: stage 3 gets 30 and stage 4 gets 60,
        // while stage 40 gets 210 and stage 41 gets 240.
        int[] stages = { 3, 4, 10, 11, 20, 21, 30, 31, 40, 41 };
        int[] limits = { 30, 60, 60, 90, 90, 150, 150, 210, 210, 240 };
        for (int i = 0; i < stages.Length; i++)
        {
            Assert.Equal(limits[i], GameData.GetLimitTime(stages[i]));
        }
        // In STORY mode, stage 10 maps to collection index 0, while stages 9 and 50 have no
        // collection (-1). In INFINITY mode, stage 49 maps to 39.
        Assert.Equal(-1, GameData.GetCollectionStage(GameData.eGAME_MODE.STORY, 9));
        Assert.Equal(0, GameData.GetCollectionStage(GameData.eGAME_MODE.STORY, 10));
        Assert.Equal(39, GameData.GetCollectionStage(GameData.eGAME_MODE.INFINITY, 49));
        Assert.Equal(-1, GameData.GetCollectionStage(GameData.eGAME_MODE.STORY, 50));
    }

    [Fact]
    public void AchievementThresholdsRewardsAndQueue()
    {
        Game.Boot();
        GameData.Init();
        AchieveData.Init();
        // Chapter 1 needs ClearStage 10. Check reports true only the first time the condition is
        // met and false on a repeat call, while IsComplete keeps reporting it done.
        GameData.ClearStage = 9;
        Assert.False(AchieveData.Check(AchieveData.eTYPE.CHAPTER_1_CLEAR));
        GameData.ClearStage = 10;
        Assert.True(AchieveData.Check(AchieveData.eTYPE.CHAPTER_1_CLEAR));
        Assert.False(AchieveData.Check(AchieveData.eTYPE.CHAPTER_1_CLEAR));
        Assert.True(AchieveData.IsComplete(AchieveData.eTYPE.CHAPTER_1_CLEAR));
        // Collections 0 to 3 are four items, which is not enough. Adding index 39 makes five and
        // also meets the dream star achievement.
        for (int i = 0; i < 4; i++) { GameData.SetHaveCollection(i, true); }
        Assert.False(AchieveData.Check(AchieveData.eTYPE.MEMORY_5_COLLECTED));
        GameData.SetHaveCollection(39, true);
        Assert.True(AchieveData.Check(AchieveData.eTYPE.MEMORY_5_COLLECTED));
        Assert.True(AchieveData.Check(AchieveData.eTYPE.DREAM_STAR_COLLECTED));
        GameData.ClearInf = 49;
        Assert.False(AchieveData.Check(AchieveData.eTYPE.INFI_CLEAR_50));
        GameData.ClearInf = 50;
        Assert.True(AchieveData.Check(AchieveData.eTYPE.INFI_CLEAR_50));
        Assert.False(AchieveData.Check(AchieveData.eTYPE.INFI_CLEAR_200));
        Assert.Equal("Infinity Maze 50 Clear", AchieveData.GetInfoStr(AchieveData.eTYPE.INFI_CLEAR_50));
        // ACHIEVE_IDS must hold exactly one entry per achievement type.
        Assert.Equal((int)AchieveData.eTYPE.MAX_TYPE, AchieveData.ACHIEVE_IDS.Length);

        // GameData.Init ran first, so these three rewards together must leave exactly 10 oil and 1
        // teleport.
        AchieveData.ApplyReward(AchieveData.eTYPE.FIRST_PURCHASE);
        AchieveData.ApplyReward(AchieveData.eTYPE.SHARE_10_TIMES);
        AchieveData.ApplyReward(AchieveData.eTYPE.INFI_CLEAR_50);
        Assert.Equal(10, GameData.Oil);
        Assert.Equal(1, GameData.Teleport);

        // The popup queue is first in, first out: GetOpenType shows the oldest entry until Pop
        // removes it. Once the queue is empty, GetOpenType gives -1 and IsOpenPopup gives false.
        AchieveData.Add(AchieveData.eTYPE.USE_OIL_10);
        AchieveData.Add(AchieveData.eTYPE.FIRST_PURCHASE);
        Assert.Equal((int)AchieveData.eTYPE.USE_OIL_10, AchieveData.GetOpenType());
        AchieveData.Pop();
        Assert.Equal((int)AchieveData.eTYPE.FIRST_PURCHASE, AchieveData.GetOpenType());
        AchieveData.Pop();
        Assert.False(AchieveData.IsOpenPopup());
        Assert.Equal(-1, AchieveData.GetOpenType());
    }

    [Fact]
    public void ProtectedValuesRoundTripAndQuitWhenChanged()
    {
        Game.Boot();
        // FLOAT keeps two decimals and rounds down, not toward zero: 1.239 becomes 1.23 and -1.231
        // becomes -1.24, compared to 4 digits.
        Assert.Equal(-7, new INT(-7).Get());
        Assert.Equal(1L << 40, new LONG(1L << 40).Get());
        Assert.Equal(1.23f, new FLOAT(1.239f).Get(), 4);
        Assert.Equal(-1.24f, new FLOAT(-1.231f).Get(), 4);

        INT i = new INT(5);
        // Writing mVal directly through reflection changes the stored value without its matching
        // state. Get then returns 0 and the driver records a quit. Game.Boot runs again before
        // each of the next two cases.
        typeof(INT).GetField("mVal", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(i, 12345);
        Assert.Equal(0, i.Get());
        Assert.True(Driver.HasQuit);
        Game.Boot();
        FLOAT f = new FLOAT(2.5f);
        typeof(FLOAT).GetField("mVal", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(f, 1L);
        Assert.Equal(0f, f.Get());
        Assert.True(Driver.HasQuit);
        Game.Boot();
        LONG l = new LONG(9L);
        typeof(LONG).GetField("mVal", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(l, 1L);
        Assert.Equal(0L, l.Get());
        Assert.True(Driver.HasQuit);
    }

    [Fact]
    public void RandomRangesIncludeBothEnds()
    {
        // The fixed seed makes the 2000 draws repeatable. Both 11 and 49 must appear, which shows
        // the integer range includes its upper end. Each float draw must stay within -0.1 to 0.1.
        DRARIRAUtil.RandSeed(1);
        bool low = false, high = false;
        for (int i = 0; i < 2000; i++)
        {
            int r = DRARIRAUtil.GetRand(11, 49);
            Assert.InRange(r, 11, 49);
            low |= r == 11;
            high |= r == 49;
            Assert.InRange(DRARIRAUtil.GetRand(-0.1f, 0.1f), -0.1f, 0.1f);
        }
        Assert.True(low && high);
    }

    [Fact]
    public void TheMapsWalkableGridAndWarpPairs()
    {
        // Standing on tile (11,1) and tapping teleport disables the key's animator, and a second
        // tap enables it again.
        Game.Play(0, 1, 0, 1);
        CMap map = CMap.mInst;
        Animator key = map.mKey.GetComponent<Animator>();
        Assert.True(key.enabled);
        Game.Walk(map.GetTilePos(11, 1));
        Game.Tap("btn_tele");
        Assert.False(key.enabled);
        Game.Tap("btn_tele");
        Assert.True(key.enabled);

        // Tiles are 0.36 units wide, so the map is 13 by 16 tiles.
        Assert.Equal(13 * 0.36f, map.W, 4);
        Assert.Equal(16 * 0.36f, map.H, 4);
        // The move grid around tile (10,10) shows 18 active tiles, and the grid around (10,1)
        // shows 16. After SetVisibleMoveTileGrid(true), none are active.
        map.MakeMoveTileGrid(map.GetTilePos(10, 10));
        Assert.Equal(18, Game.Find("MoveTile").ActiveChildren());
        Vector3 pos;
        // Tiles (11,10) and (12,10) are not walkable. A point 0.1 off the centre of tile (9,9) is
        // accepted, and pos snaps back to that tile's centre.
        Assert.False(map.CanMovePos(map.GetTilePos(11, 10), out pos));
        Assert.False(map.CanMovePos(map.GetTilePos(12, 10), out pos));
        Assert.True(map.CanMovePos(map.GetTilePos(9, 9) + new Vector3(0.1f, 0.1f, 0f), out pos));
        Assert.Equal(map.GetTilePos(9, 9).x, pos.x, 4);
        map.MakeMoveTileGrid(map.GetTilePos(10, 1));
        Assert.Equal(16, Game.Find("MoveTile").ActiveChildren());
        map.SetVisibleMoveTileGrid(true);
        Assert.Equal(0, Game.Find("MoveTile").ActiveChildren());

        Vector3 curr;
        Vector3 a = map.GetTilePos(1, 8), b = map.GetTilePos(10, 1);
        // Tiles (1,8) and (10,1) form a warp pair that works in both directions. A point offset by
        // 0.1 still finds warp (1,8), but one offset by 0.2 in x finds none (-1).
        int ia = map.GetCurrWarpPos(a + new Vector3(0.1f, 0.1f, 0f), out curr);
        Assert.Equal(a.x, curr.x, 4);
        Assert.Equal(b.x, map.GetNextWarpPos(ia).x, 4);
        Assert.Equal(b.y, map.GetNextWarpPos(ia).y, 4);
        Assert.Equal(a.y, map.GetNextWarpPos(map.GetCurrWarpPos(b, out curr)).y, 4);
        Assert.Equal(-1, map.GetCurrWarpPos(a + new Vector3(0.2f, 0f, 0f), out curr));
    }

    [Fact]
    public void ThePlayersTwelveDirections()
    {
        Game.Play(0, 1);
        MzPlayer p = MzPlayer.mInst;
        // Each direction vector is (sin, cos) of an angle taken clockwise from straight up. Clips
        // are named like clock hours, with boundaries at 15 + 30k degrees: 14 degrees gives "12"
        // and 16 gives "1". A negated x mirrors this, giving "11" down to "7".
        float[] angles = { 0f, 14f, 16f, 44f, 46f, 74f, 76f, 104f, 106f, 134f, 136f, 164f, 166f, 180f };
        string[] right = { "12", "12", "1", "1", "2", "2", "3", "3", "4", "4", "5", "5", "6", "6" };
        string[] left = { "12", "12", "11", "11", "10", "10", "9", "9", "8", "8", "7", "7", "6", "6" };
        tk2dSpriteAnimator anim = Game.Find("Player/Anim").GetComponent<tk2dSpriteAnimator>();
        for (int i = 0; i < angles.Length; i++)
        {
            float r = angles[i] * Mathf.Deg2Rad;
            p.SetDir(new Vector2((float)System.Math.Sin(r), (float)System.Math.Cos(r)), 0.5f);
            Assert.Equal(right[i], anim.CurrentClip.name);
            p.SetDir(new Vector2(-(float)System.Math.Sin(r), (float)System.Math.Cos(r)), 3f);
            Assert.Equal(left[i], anim.CurrentClip.name);
        }
        // The second SetDir argument changes speed: with the same direction, 0.5 gives x velocity
        // 1 and 3 gives 2.
        p.SetDir(new Vector2(1f, 0f), 0.5f);
        Assert.Equal(1f, p.rigidbody2D.velocity.x, 4);
        p.SetDir(new Vector2(1f, 0f), 3f);
        Assert.Equal(2f, p.rigidbody2D.velocity.x, 4);
        // A zero direction switches to clip "0" and stops the walk sound.
        p.SetDir(Vector2.zero);
        Assert.Equal("0", anim.CurrentClip.name);
        Assert.False(Sound.IsPlaying(Sound.eSND.WALK));
    }

    [Fact]
    public void TheTimersDigits()
    {
        Game.Play(0, 1);
        MethodInfo set = typeof(CTimer).GetMethod("Set", BindingFlags.Instance | BindingFlags.NonPublic);
        // The digits read as minutes, seconds and hundredths. 65.37 shows 01:05:37, 754.05 shows
        // 12:34:05 (754 seconds is 12 minutes 34 seconds), and a negative time shows all zeros.
        set.Invoke(CTimer.mInst, new object[] { 65.37f });
        Assert.Equal("010537", Timer());
        set.Invoke(CTimer.mInst, new object[] { 754.05f });
        Assert.Equal("123405", Timer());
        set.Invoke(CTimer.mInst, new object[] { -1f });
        Assert.Equal("000000", Timer());
    }

    /// <summary>
    /// Reads the min, sec and msec sprites in display order and drops the first four characters of
    /// each sprite name, leaving one digit per sprite.
    /// </summary>
    private static string Timer()
    {
        string s = string.Empty;
        foreach (string d in new string[] { "m1", "m2", "s1", "s2", "ms1", "ms2" })
        {
            s += Game.SpriteOf("timer/" + (d.StartsWith("ms") ? "msec" : d[0] == 'm' ? "min" : "sec") + "/" + d).Substring(4);
        }
        return s;
    }

    [Fact]
    public void CountersListsAndShopShowTheirDigits()
    {
        Game.Title();
        Transform shop = PopupShop.mInst.transform;
        // The first shop counter shows 50. The fourth shows 3, with its second digit object
        // inactive.
        Assert.Equal("shop_num_5", shop.Find("cnt1/0").GetComponent<tk2dSprite>().CurrentSprite.name);
        Assert.Equal("shop_num_0", shop.Find("cnt1/1").GetComponent<tk2dSprite>().CurrentSprite.name);
        Assert.Equal("shop_num_3", shop.Find("cnt4/0").GetComponent<tk2dSprite>().CurrentSprite.name);
        Assert.False(shop.Find("cnt4/1").gameObject.activeSelf);

        AchieveList row = ((GameObject)Object.Instantiate(Resources.Load("Prefab/achieve_list"))).GetComponent<AchieveList>();
        // An incomplete row shows the gamma object and a two-digit count of 10. A complete row
        // drops gamma, and a one-digit count of 1 leaves only num2.
        row.Set((int)AchieveData.eTYPE.FIRST_PURCHASE, false);
        Assert.NotNull(Game.Find("achieve_list(Clone)/gamma"));
        Assert.Equal("achi_oil", Game.SpriteOf("achieve_list(Clone)/icon"));
        Assert.Equal("shop_num_1", Game.SpriteOf("achieve_list(Clone)/count/num1"));
        Assert.Equal("shop_num_0", Game.SpriteOf("achieve_list(Clone)/count/num2"));
        row.Set((int)AchieveData.eTYPE.SHARE_10_TIMES, true);
        Assert.Null(Game.Find("achieve_list(Clone)/gamma"));
        Assert.Equal("achi_tele", Game.SpriteOf("achieve_list(Clone)/icon"));
        Assert.Null(Game.Find("achieve_list(Clone)/count/num1"));
        Assert.Equal("shop_num_1", Game.SpriteOf("achieve_list(Clone)/count/num2"));

        Game.Tap("btn_story");
        Driver.Run(5f);
        StoryList board = Story.CentreBoard().GetComponent<StoryList>();
        // Board 37 shows digits 3 and 7 with num2 at x 0.25. A single digit, as for 7, hides num1
        // and centres num2 at 0. Board 51 hides the maze text and the number. A completed board 5
        // shows thumb_5 on the s_bord_2 background.
        board.Set(37, false);
        Assert.Equal("s_n_3", board.transform.Find("num1").GetComponent<tk2dSprite>().CurrentSprite.name);
        Assert.Equal("s_n_7", board.transform.Find("num2").GetComponent<tk2dSprite>().CurrentSprite.name);
        Assert.Equal(0.25f, board.transform.Find("num2").localPosition.x);
        board.Set(7, false);
        Assert.False(board.transform.Find("num1").gameObject.activeSelf);
        Assert.Equal(0f, board.transform.Find("num2").localPosition.x);
        board.Set(51, false);
        Assert.False(board.transform.Find("maze text").gameObject.activeSelf);
        Assert.False(board.transform.Find("num2").gameObject.activeSelf);
        board.Set(5, true);
        Assert.Equal("thumb_5", board.transform.Find("thumbnail").GetComponent<tk2dSprite>().CurrentSprite.name);
        Assert.Equal("s_bord_2", board.transform.Find("bg").GetComponent<tk2dSprite>().CurrentSprite.name);

        Game.TapAt(new Vector3(0f, -0.4f, 10f));
        Driver.Run(4f);
        CNum num = Game.Find("btn_oil/count").GetComponent<CNum>();
        // CNum shows a plus sign at 0. A value of 7 shows one digit at x 0. A value of 147 is
        // shown as 99, with the first digit at x -0.06.
        num.Set(0);
        Assert.NotNull(Game.Find("btn_oil/count/plus"));
        Assert.Null(Game.Find("btn_oil/count/num2"));
        num.Set(7);
        Assert.Null(Game.Find("btn_oil/count/plus"));
        Assert.Null(Game.Find("btn_oil/count/num1"));
        Assert.Equal("num_7", Game.SpriteOf("btn_oil/count/num2"));
        Assert.Equal(0f, num.mSprites[1].transform.localPosition.x);
        num.Set(147);
        Assert.Equal("num_9", Game.SpriteOf("btn_oil/count/num1"));
        Assert.Equal("num_9", Game.SpriteOf("btn_oil/count/num2"));
        Assert.Equal(-0.06f, num.mSprites[0].transform.localPosition.x);
    }

    [Fact]
    public void TheFpsCounterCountsTheLastSecond()
    {
        Game.Boot();
        // Right after the FPS label appears, one frame shows 1. After 1.1 seconds of driver time,
        // the label must read 60 or 61, so the count covers only the last second.
        Game.Until(() => Game.Find("FPS") != null, 5f);
        Driver.Frame();
        Assert.Equal("FPS : 1", Game.Find("FPS").guiText.text);
        Driver.Run(1.1f);
        Assert.Matches("^FPS : 6[01]$", Game.Find("FPS").guiText.text);
    }
}
