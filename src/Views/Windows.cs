using UnityEngine;

/// <summary>
/// The screen windows App.SetState instantiates, and the play screen's monster.
/// </summary>
public static partial class Views
{
    // A window's root and background; with _dragArea, its own full-screen collider, behind its
    // buttons, takes the drags.
    private static GameObject Window(string _name, bool _dragArea)
    {
        GameObject root = Obj(_name, null, 0f, 0f, 0f);
        Sprite("bg", root.transform, _name + "_bg", 0f, 0f, 0.5f);
        if (_dragArea)
        {
            Box(root, SW, SH, false);
        }
        return root;
    }

    private static GameObject WNDTitle()
    {
        GameObject root = Window("WNDTitle", false);
        WNDTitle title = root.AddComponent<WNDTitle>();
        Transform t = root.transform;

        tk2dSprite gamma = Sprite("gamma", t, "black", 0f, 0f, -0.5f);
        gamma.color = new Color(0f, 0f, 0f, 1f);
        Set(title, "mGamma", gamma);
        tk2dSprite logo = Sprite("logo", t, "title_logo_en", 0f, 3.2f, -0.2f);
        logo.color = new Color(1f, 1f, 1f, 0f);
        logo.gameObject.AddComponent<LocalizeObj>();
        Set(title, "mLogo", logo);
        Set(title, "mFocus", Sprite("focus", t, "title_focus", 0f, 0f, -0.1f));
        Set(title, "mOpenFlame", Anim("open flame", t, 0f, -1f, -0.3f, null, null).transform);
        Set(title, "mFire", Sprite("fire", t, "title_fire", 0f, -1f, 0f).transform);
        // The left buttons show once the intro has run.
        GameObject left = Obj("left buttons", t, -2.4f, 0f, 0f);
        Set(title, "mLeftBtns", left.transform);

        Button("btn_story", t, title, "ClickStory", 0f, -1.6f, 3f, 1f);
        Set(title, "mInfiniteBTN", Button("btn_infinity", t, title, "ClickInfinity", 0f, -2.8f, 3f, 1f).GetComponent<tk2dSprite>());
        Set(title, "mCBOX_BTN", Button("btn_cbox", t, title, "ClickCollection", -2.2f, -4.6f, 1f, 1f).transform);
        Button("btn_pbox", t, title, "ClickPBox", 2.2f, -4.6f, 1f, 1f);
        Button("btn_config", t, title, "ClickConfig", 2.6f, 5f, 0.8f, 0.8f);
        Button("btn_gamecenter", left.transform, title, "ClickGameCenter", -0.2f, 5f, 0.8f, 0.8f);
        left.SetActive(false);

        GameObject exit = Popup("exit popup", t, 0f);
        Button("btn_yes", exit.transform, title, "ClickYes", -1f, -0.5f, 1.6f, 0.8f);
        Button("btn_no", exit.transform, title, "ClickNo", 1f, -0.5f, 1.6f, 0.8f);
        exit.SetActive(false);
        Set(title, "mExitPopup", exit);
        return root;
    }

    private static GameObject WNDStory()
    {
        GameObject root = Window("WNDStory", false);
        WNDStory story = root.AddComponent<WNDStory>();
        Transform t = root.transform;
        // The drag area: the band of the boards, below the chapters and the walking character.
        Box(root, SW, 4f, false).center = new Vector2(0f, -0.4f);

        Set(story, "mTitle", Sprite("title", t, "dn_0_en", 0f, 4.8f, -0.1f));
        Set(story, "mAnimTitle", Anim("anim_class", t, 0f, 4.8f, -0.2f, t, "FinishBreakClass"));
        Transform player = Obj("player", t, 0f, 2.25f, -0.3f).transform;
        Set(story, "mPlayer", player);
        Set(story, "mAnimPlayer", Sprite("Anim", player, "player", 0f, 0f, 0f).gameObject.AddComponent<tk2dSpriteAnimator>());
        Set(story, "mArrow", Sprite("chapter arrow", t, "chapter_arrow", -2.4f, 3.9f, -0.1f).transform);

        Transform[] chapters = new Transform[5];
        for (int i = 0; i < 5; i++)
        {
            chapters[i] = Button("chapter" + (i + 1), t, story, "ClickChapter", -2.4f + i * 1.2f, 3.3f, 1.1f, 0.6f).transform;
            Sprite("bg", chapters[i], "chapter_bg", 0f, 0f, 0f);
            Sprite("text", chapters[i], "chapter_" + (i + 1), 0f, 0f, -0.01f);
        }
        Set(story, "mChapters", chapters);

        StoryList[] boards = new StoryList[4];
        for (int i = 0; i < 4; i++)
        {
            tk2dSprite board = Sprite("board" + (i + 1), t, "s_bord_1", -4f + i * 4f, -0.4f, -0.05f);
            DRARIRAButton btn = board.gameObject.AddComponent<DRARIRAButton>();
            Set(btn, "mTarget", t);
            Set(btn, "mMSG", "ClickStart");
            boards[i] = board.gameObject.AddComponent<StoryList>();
            Set(boards[i], "mGamma", Sprite("gamma", board.transform, "s_bord_gamma", 0f, 0f, -0.03f));
            Set(boards[i], "mBG", Sprite("bg", board.transform, "s_bord_1", 0f, 0f, 0f));
            Set(boards[i], "mThumbnail", Sprite("thumbnail", board.transform, "thumb_1", 0f, 0f, -0.01f));
            Set(boards[i], "mMazeText", Sprite("maze text", board.transform, "s_maze", 0f, 0.5f, -0.01f).gameObject);
            Set(boards[i], "mNums", Digits(board.transform, "num", 2, 0.25f));
        }
        Set(story, "mBoards", boards);

        Set(story, "mPoint", Obj("clear points", t, 0f, -3.2f, -0.1f).transform);
        Set(story, "mAnimBoard", Anim("anim_board", t, 0f, -0.4f, -0.2f, t, "FinishAnimBoard"));
        Set(story, "mLeftArrow", Sprite("left arrow", t, "arrow_1", -2.8f, -0.4f, -0.1f));
        Set(story, "mRightArrow", Sprite("right arrow", t, "arrow_1", 2.8f, -0.4f, -0.1f));
        Button("btn_back", t, story, "ClickBack", -2.6f, -5f, 0.8f, 0.8f);
        return root;
    }

    private static GameObject WNDCollection()
    {
        GameObject root = Window("WNDCollection", true);
        WNDCollection coll = root.AddComponent<WNDCollection>();
        Transform t = root.transform;

        GameObject memory = Button("btn_memory", t, coll, "ClickCollection", -1.2f, 4.6f, 2.2f, 0.8f);
        Set(coll, "mBTNMemory", memory.GetComponent<tk2dSprite>());
        Set(coll, "mNewCollection", Sprite("new", memory.transform, "new", 0.9f, 0.12f, -0.01f).transform);
        GameObject achieve = Button("btn_achieve", t, coll, "ClickAchievement", 1.2f, 4.6f, 2.2f, 0.8f);
        Set(coll, "mBTNAchieve", achieve.GetComponent<tk2dSprite>());
        Set(coll, "mNewAchieve", Sprite("new", achieve.transform, "new", 0.9f, 0.27f, -0.01f).transform);

        Set(coll, "mGamma", Sprite("gamma", t, "black", 0f, 0f, -0.5f));
        tk2dSprite lamp = Sprite("lamp", t, "collec_lamp", 0f, 5.3f, -0.1f);
        Box(lamp.gameObject, 1f, 0.5f, false);
        Set(coll, "mLamp", lamp.gameObject);
        Set(coll, "mCursor", Sprite("cursor", t, "collec_cursor", 0f, 0f, -0.2f));
        Set(coll, "mDownArrow", Sprite("down arrow", t, "collec_arrow", 0f, -5.2f, -0.1f).gameObject);

        // Memories: rows "1" to "8" of "obj1" to "obj5"; a cell spans 1.28 up from its position.
        Transform memories = Obj("memories", t, 0f, 0f, 0f).transform;
        for (int i = 0; i < 8; i++)
        {
            Transform row = Obj(string.Empty + (i + 1), memories, 0f, 2.8f - i * 1.4f, 0f).transform;
            for (int j = 0; j < 5; j++)
            {
                int idx = i * 5 + j;
                Sprite("obj" + (j + 1), row, (idx < 20 ? "A_" : "B_") + (idx % 20 + 1), -2.2f + j * 1.1f, 0f, 0f);
            }
        }
        Set(coll, "mScrollCollection", memories);

        GameObject achievements = Obj("achievements", t, 0f, 0f, 0f);
        Set(coll, "mAchieveText", Sprite("title", achievements.transform, "achi_title", 0f, 2f, 0f).transform);
        achievements.SetActive(false);
        Set(coll, "mScrollAchieve", achievements.transform);

        Button("btn_back", t, coll, "ClickBack", -2.6f, -5f, 0.8f, 0.8f);
        return root;
    }

    private static GameObject WNDInfinity()
    {
        GameObject root = Window("WNDInfinity", false);
        WNDInfinity inf = root.AddComponent<WNDInfinity>();
        Transform t = root.transform;

        Set(inf, "mTitle", Sprite("title", t, "dn_0", 0f, 4.8f, -0.1f));
        Set(inf, "mAnimTitle", Anim("anim_class", t, 0f, 4.8f, -0.2f, t, "FinishBreakClass"));
        Transform player = Obj("player", t, 0f, 2.2f, -0.3f).transform;
        Sprite("Anim", player, "player", 0f, 0f, 0f).gameObject.AddComponent<tk2dSpriteAnimator>();
        Set(inf, "mPlayer", player);
        Transform compass = Sprite("compass", t, "infi_compass", 0f, 0.6f, -0.1f).transform;
        Set(inf, "mCompass", compass);
        Set(inf, "mCompassPin", Sprite("pin", compass, "infi_pin", 0f, 0f, -0.01f).transform);

        Transform stage = Obj("stage", t, 0f, -1.4f, -0.1f).transform;
        Set(inf, "mMazeText", Sprite("maze text", stage, "s_maze", 0f, 0f, 0f).transform);
        Transform group = Obj("num group", stage, 0f, 0f, 0f).transform;
        Set(inf, "mGroupNum", group);
        Transform sub = Obj("sub group", group, 0f, 0f, 0f).transform;
        Set(inf, "mSubGroupNum", sub);
        Set(inf, "mNums", Digits(sub, "num", 3, 0.38f));

        GameObject box = Sprite("crate", t, "infi_box_1", 0f, -4.2f, -0.2f).gameObject;
        box.SetActive(false);
        Set(inf, "mNBox", box.transform);
        GameObject rare = Sprite("rare crate", t, "infi_box_2", 0f, -4.2f, -0.2f).gameObject;
        rare.SetActive(false);
        Set(inf, "mRBox", rare.transform);
        GameObject reward = Obj("reward", t, 0f, -4.2f, -0.3f);
        Set(inf, "mRewardIcon", Sprite("icon", reward.transform, "achi_oil", -0.2f, 0f, 0f));
        Set(inf, "mRewardNum", Sprite("num", reward.transform, "num_1", 0.3f, 0f, 0f));
        Set(inf, "mReward", reward.transform);

        Button("btn_start", t, inf, "ClickStart", 0f, -2.8f, 3f, 1f);
        Button("btn_back", t, inf, "ClickBack", -2.6f, -5f, 0.8f, 0.8f);
        return root;
    }

    private static GameObject WNDPlay()
    {
        GameObject root = Obj("WNDPlay", null, 0f, 0f, 0f);
        WNDPlay play = root.AddComponent<WNDPlay>();
        Transform t = root.transform;

        play.mAnimStoneEff1 = Anim("stone_ef_1", t, 0f, 0f, 10f, null, null);
        play.mAnimStoneEff2 = Anim("stone_ef_2", t, 0f, 0f, 10f, null, null);
        play.mAnimWarpEff = Anim("warp effect", t, 0f, 0f, 10f, null, null);

        // The player: its trigger and ground point sit at its feet, 0.115 below its position.
        GameObject p = Obj("Player", t, 0f, 0f, 20f);
        MzPlayer player = p.AddComponent<MzPlayer>();
        p.AddComponent<Rigidbody2D>();
        Box(p, 0.2f, 0.2f, true).center = new Vector2(0f, -0.115f);
        GameObject anim = Sprite("Anim", p.transform, "player", 0f, 0f, 0f).gameObject;
        anim.AddComponent<tk2dSpriteAnimator>();
        BoxCollider2D body = Box(anim, 0.2f, 0.2f, false);
        body.center = new Vector2(0f, -0.115f);
        body.enabled = false;
        Obj("Fire", p.transform, 0f, 0.5f, 0.1f);
        Obj("GroundCheck", p.transform, 0f, -0.115f, 0f);
        Set(player, "mShadow", Sprite("shadow", p.transform, "shadow", 0f, -0.115f, 0f).transform);
        player.mAnimBubbleKey = Anim("bubble_key", p.transform, 0f, 0.5f, -0.1f, null, null);
        player.mAnimBubbleHammer = Anim("bubble_hammer", p.transform, 0f, 0.5f, -0.1f, null, null);
        Transform compass = Sprite("compass", p.transform, "compass", 0f, -0.3f, -0.1f).transform;
        player.mCompass = new Transform[] { compass, Sprite("needle", compass, "compass_needle", 0f, 0f, -0.01f).transform };
        Set(player, "mFlame", Sprite("flame", p.transform, "flame", 0f, 0f, 0.1f).transform);
        Set(player, "mOpenFlame", Sprite("oil flame", p.transform, "oil_flame", 0f, 0.3f, -0.1f).gameObject.AddComponent<Animator>());
        Set(player, "mTail1", Sprite("tail1", p.transform, "tail_1", 0f, 0f, 0.05f).gameObject);
        Set(player, "mTail2", Sprite("tail2", p.transform, "tail_2", 0f, 0f, 0.05f).gameObject);

        GameObject camObj = Obj("GameCam", t, 0f, 0f, -20f);
        camObj.tag = "MainCamera";
        camObj.AddComponent<Camera>();
        tk2dCamera tkCam = camObj.AddComponent<tk2dCamera>();
        camObj.AddComponent<GameCam>().target = p.transform;

        UIView(camObj.transform, tkCam, play, player);

        GameObject retry = Popup("PopupRetry", camObj.transform, 5f);
        PopupRetry popup = retry.AddComponent<PopupRetry>();
        Set(popup, "mWNDPlay", play);
        Set(popup, "mSetting", Sprite("setting", retry.transform, "retry_board", 0f, 0f, -0.05f));
        Button("btn_exit", retry.transform, popup, "ClickExit", -1.6f, -1f, 1.4f, 0.8f);
        Button("btn_retry", retry.transform, popup, "ClickRetry", 0f, -1f, 1.4f, 0.8f);
        Button("btn_back", retry.transform, popup, "ClickBack", 1.6f, -1f, 1.4f, 0.8f);
        Button("btn_config", retry.transform, popup, "ClickConfig", 0f, 1f, 1.4f, 0.8f);
        Set(play, "mPopupRetry", popup);
        return root;
    }

    private static void UIView(Transform _cam, tk2dCamera _tkCam, WNDPlay _play, MzPlayer _player)
    {
        GameObject root = Obj("UI", _cam, 0f, 0f, 20f);
        UI ui = root.AddComponent<UI>();
        Transform t = root.transform;
        Set(ui, "mCam", _tkCam);
        Set(ui, "mPlayer", _player);
        Sprite("key", t, "ui_key", -2.7f, 5.1f, 0f);
        Sprite("hammer", t, "ui_hammer", -2.2f, 5.1f, 0f);

        Transform[] btns = new Transform[2];
        CNum[] nums = new CNum[2];
        string[] items = new string[] { "oil", "tele" };
        for (int i = 0; i < 2; i++)
        {
            btns[i] = Button("btn_" + items[i], t, ui, "ClickItem" + (i + 2), 2.4f, -3.2f - i * 1.3f, 1f, 1f).transform;
            nums[i] = Obj("count", btns[i], 0.3f, -0.3f, -0.01f).AddComponent<CNum>();
            nums[i].mSprites = Digits(nums[i].transform, "num", 2, 0.12f);
            nums[i].mPlus = Sprite("plus", nums[i].transform, "plus", 0f, 0f, 0f).gameObject;
        }
        Set(ui, "mItemBtns", btns);
        Set(ui, "mItemNums", nums);

        GameObject joystick = Sprite("joystick", t, "joystick", -1.9f, -3.9f, 0f).gameObject;
        joystick.AddComponent<CircleCollider2D>().radius = 1f;
        CJoystick stick = joystick.AddComponent<CJoystick>();
        Set(stick, "mPlayer", _player);
        Set(stick, "mDirObj", Sprite("knob", joystick.transform, "joystick_knob", 0f, 0f, -0.01f).transform);
        Set(ui, "mJoystick", joystick.transform);

        Transform focus = Sprite("focus", t, "focus", 0f, 1.1f, 0f).transform;
        Obj("anim_focus", focus, 0f, 0f, 0f).AddComponent<Animator>();
        Set(ui, "mFocus", focus);

        GameObject timeAttack = Obj("TimeAttack", t, 0f, 4f, 0.1f);
        TimeAttack attack = timeAttack.AddComponent<TimeAttack>();
        GameObject timer = Obj("timer", t, 0f, 5.1f, 0f);
        CTimer ctimer = timer.AddComponent<CTimer>();
        Set(ctimer, "mTimeAttack", attack);
        Set(ctimer, "mMins", Digits(Obj("min", timer.transform, -0.6f, 0f, 0f).transform, "m", 2, 0.15f));
        Set(ctimer, "mSecs", Digits(Obj("sec", timer.transform, 0f, 0f, 0f).transform, "s", 2, 0.15f));
        Set(ctimer, "mMSecs", Digits(Obj("msec", timer.transform, 0.6f, 0f, 0f).transform, "ms", 2, 0.15f));
        Set(ui, "mTimer", timer.transform);

        Button("btn_pause", t, _play, "ClickBack", 2.7f, 5.1f, 0.8f, 0.8f);
    }

    private static GameObject Monster()
    {
        tk2dSprite sp = Sprite("Monster", null, "monster", 0f, 0f, 0f);
        GameObject g = sp.gameObject;
        g.AddComponent<tk2dSpriteAnimator>();
        g.AddComponent<Rigidbody2D>();
        Box(g, 0.3f, 0.3f, true).center = new Vector2(0f, 0.18f);
        Set(g.AddComponent<MzMonster>(), "mShadow", Sprite("shadow", g.transform, "shadow", 0f, 0.05f, 0f).transform);
        return g;
    }
}
