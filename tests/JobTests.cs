/*
 * Runs the game through its real scenes, one scenario per test, by stepping frames on the driver,
 * tapping, dragging and pressing back, then checking found objects, static game state, output
 * lines and the decrypted save files. Nearly every test starts from a fresh data folder through
 * Game.Boot, Game.Title or Game.Play, and these helpers share static state with the game. That is
 * why the assembly turns off parallel test runs. Tests that call Game.Restart keep the same
 * folder, so a second start reads what the first one wrote. Each test ends with Game.NoErrors, so
 * any Debug.LogError during the run fails it.
 */
using System.IO;
using UnityEngine;
using Xunit;

// One short test a job, through the real scenes.
public class JobTests
{
    [Fact]
    public void StartGoesThroughLogoToTitleAndSaves()
    {
        Game.Boot();
        Assert.NotNull(Game.Find("AppStart"));
        // The wait times here set the startup timeline: the first logo is up at 0.3 s, and the
        // title and both save files exist by 3.4 s.
        Driver.Run(0.3f);
        Assert.NotNull(Game.Find("WNDLogo/logo_aldato"));
        Assert.Null(Game.Find("WNDLogo/logo_nimble"));
        Driver.Run(3.1f);
        Assert.NotNull(Game.Find("WNDTitle(Clone)"));
        Assert.True(File.Exists(Path.Combine(Game.Dir, "save1.dat")));
        Assert.True(File.Exists(Path.Combine(Game.Dir, "save2.dat")));
        // The game centre button is absent just after the title appears, but it is there once the
        // gamma fade object is gone, at 9 s in all.
        Assert.Null(Game.Find("btn_gamecenter"));
        Driver.Run(5.6f);
        Assert.Null(Game.Find("WNDTitle(Clone)/gamma"));
        Assert.NotNull(Game.Find("left buttons/btn_gamecenter"));
        Assert.Equal(1f, Game.Find("WNDTitle(Clone)/logo").GetComponent<tk2dSprite>().color.a);
        Assert.True(Sound.IsPlaying(Sound.eSND.TITLE_BGM));
        Assert.Null(Game.Find("KeyLock"));
        Game.NoErrors();
    }

    [Fact]
    public void TitleBackKeyAsksBeforeQuitting()
    {
        Game.Title();
        // Back on the title opens the exit popup and pauses the game by setting timeScale to 0.
        // Answering no removes the popup and restores a timeScale of 1.
        Driver.Back();
        Assert.NotNull(Game.Find("exit popup"));
        Assert.Equal(0f, Time.timeScale);
        Game.Tap("btn_no");
        Assert.Null(Game.Find("exit popup"));
        Assert.Equal(1f, Time.timeScale);
        Driver.Back();
        Game.Tap("btn_yes");
        Assert.True(Driver.HasQuit);
        Game.NoErrors();
    }

    [Fact]
    public void SettingsChangeSoundVibrationAndVolumeAndKeepThem()
    {
        Game.Title();
        Game.Tap("btn_config");
        // Opening settings pauses the game. Each sound tap switches the volume between 0 and 1,
        // and each vibration tap flips IsVib.
        Assert.Equal(0f, Time.timeScale);
        Game.Tap("btn_snd");
        Assert.NotNull(Game.Find("setting/snd_off"));
        Assert.Equal(0f, PopupConfig.GetVolume());
        Game.Tap("btn_snd");
        Assert.NotNull(Game.Find("setting/snd_on"));
        Assert.Equal(1f, PopupConfig.GetVolume());
        Game.Tap("btn_vib");
        Assert.False(PopupConfig.IsVib);
        Assert.NotNull(Game.Find("setting/vib_off"));
        Game.Tap("btn_vib");
        Assert.True(PopupConfig.IsVib);
        Assert.Contains("Handheld.Vibrate", Driver.Output);
        // The third vibration tap leaves vibration off. The restart below checks that both this
        // off state and the 0.25 volume were stored.
        Game.Tap("btn_vib");
        // The gauge bar spans 3.8 units, at the right end for 100: a quarter of the way is 25.
        Driver.Drag("gauge", -3.8f * 0.75f, 0f, 0.3f);
        Assert.Equal(0.25f, PopupConfig.GetVolume(), 2);
        Game.Tap("btn_exit");
        Assert.Null(Game.Find("PopupConfig"));
        Assert.Equal(1f, Time.timeScale);

        // Restarts on the same data folder so the game reads back the stored settings. After 4 s
        // the saved volume and vibration must be back.
        Game.Restart();
        Driver.Run(4f);
        Assert.Equal(0.25f, PopupConfig.GetVolume(), 2);
        Assert.False(PopupConfig.IsVib);
        Game.NoErrors();
    }

    [Fact]
    public void ShopAddsNothingUnpaidAndItemsWhenPaid()
    {
        Game.Play(0, 1);
        Game.Tap("btn_oil");
        // No success has been queued yet, so this purchase fails. It shows the failure toast,
        // leaves no Indicator and adds no oil.
        Game.Tap("btn_buy2");
        Assert.Equal("Purchase Failure!", Game.Find("PopupShop/toast").GetComponent<TextMesh>().text);
        Assert.Null(Game.Find("Indicator"));
        Assert.Equal(0, GameData.Oil);
        Assert.False(GameData.IsBuyIAP);

        // Only the next purchase is set to succeed. The same button then grants 20 oil, sets the
        // IAP flag and completes FIRST_PURCHASE, which opens its popup in place of the shop.
        DRARIRAInapp.Instance.LetNextPurchaseSucceed();
        Game.Tap("btn_buy2");
        Assert.True(GameData.IsBuyIAP);
        Assert.True(AchieveData.IsComplete(AchieveData.eTYPE.FIRST_PURCHASE));
        Assert.NotNull(Game.Find("PopupAchieve"));
        Assert.Null(Game.Find("PopupShop"));
        Assert.Equal(20, GameData.Oil);
        // 20 oil shows "num_2" on num1, so num1 holds the tens digit.
        Assert.Equal("num_2", Game.SpriteOf("btn_oil/count/num1"));
        // Closing the achievement popup leaves oil at 20 and brings the shop back.
        Game.Tap("PopupAchieve");
        Assert.Equal(20, GameData.Oil);
        Assert.NotNull(Game.Find("PopupShop"));
        Game.Tap("PopupShop/btn_back");
        Assert.Equal(1f, Time.timeScale);
        Game.NoErrors();
    }

    [Fact]
    public void PlayGamesUnlocksCompletedAchievementsAndShowsThem()
    {
        Game.Boot();
        Driver.Run(3.5f);
        // The cleared stage is saved before the restart, so the second start already has stages
        // cleared when sign-in succeeds.
        GameData.ClearStage = 12;
        GameData.SaveStageItem();
        Game.Restart();
        GooglePlayGames.PlayGamesPlatform.LetSignInSucceed();
        Driver.Run(9f);
        Assert.True(DRARIRAGoogleGameCenter.Authenticated);
        Assert.Null(Game.Find("Indicator"));
        var progress = GooglePlayGames.PlayGamesPlatform.Instance.Progress;
        Assert.Equal(100.0, progress[AchieveData.ACHIEVE_IDS[(int)AchieveData.eTYPE.FIRST_STAGE_CLEAR]]);
        Assert.Equal(100.0, progress[AchieveData.ACHIEVE_IDS[(int)AchieveData.eTYPE.CHAPTER_1_CLEAR]]);
        // Stage 12 cleared covers the first stage and chapter 1. These two achievement ids must be
        // the only ones reported, each at 100.
        Assert.Equal(2, progress.Count);
        // Each increment adds its steps, the second as well as the first.
        string oil10 = AchieveData.ACHIEVE_IDS[(int)AchieveData.eTYPE.USE_OIL_10];
        DRARIRAGoogleGameCenter.IncrementAchievement(oil10, 1, null);
        DRARIRAGoogleGameCenter.IncrementAchievement(oil10, 1, null);
        Assert.Equal(2, GooglePlayGames.PlayGamesPlatform.Instance.Steps[oil10]);
        Game.Tap("btn_gamecenter");
        Assert.Contains("PlayGames.ShowAchievementsUI", Driver.Output);
        Game.NoErrors();
    }

    [Fact]
    public void StorySelectScrollsJumpsToChaptersAndStartsTheCentredStage()
    {
        Game.Title();
        // With 20 stages cleared, the story screen centres on stage 21, the next one to play.
        GameData.ClearStage = 20;
        Game.Tap("btn_story");
        Driver.Run(5f);
        Assert.Equal(21, Story.Centre());
        // A drag of +4 units moves back one board, to 20, and that board shows its thumbnail.
        // Three drags of −4 then go no further than 21.
        Driver.Drag("WNDStory(Clone)", 4f, 0f, 0.5f);
        Driver.Run(2f);
        Assert.Equal(20, Story.Centre());
        Assert.Equal("thumb_20", Story.CentreBoard().Find("thumbnail").GetComponent<tk2dSprite>().CurrentSprite.name);
        for (int i = 0; i < 3; i++)
        {
            Driver.Drag("WNDStory(Clone)", -4f, 0f, 0.5f);
            Driver.Run(2f);
        }
        Assert.Equal(21, Story.Centre());
        // Past the right end no board is refilled beyond the hidden end slot, 22.
        for (int i = 1; i <= 4; i++) { Assert.InRange(Story.Stage(Game.Find("board" + i).transform), 19, 22); }
        // Chapter 4 starts at stage 31, which is past 21, so the tap keeps the story screen and
        // opens no play screen.
        Game.Tap("chapter4");
        Driver.Run(2f);
        Assert.NotNull(Game.Find("WNDStory(Clone)"));
        Assert.Null(Game.Find("WNDPlay(Clone)"));
        Game.Tap("chapter1");
        Driver.Run(1f);
        Assert.Equal(1, Story.Centre());
        // On stage 1 a rightward drag stays on 1, and no left arrow is shown.
        Driver.Drag("WNDStory(Clone)", 4f, 0f, 0.5f);
        Driver.Run(2f);
        Assert.Equal(1, Story.Centre());
        Assert.Null(Game.Find("left arrow"));
        Game.Tap("chapter3");
        Assert.Equal(21, Story.Centre());
        // The same point that Game.Play taps, just below the centre, starts the centred stage,
        // here 21.
        Game.TapAt(new Vector3(0f, -0.4f, 10f));
        Driver.Run(4f);
        Assert.Equal(21, GameData.Stage);
        Assert.NotNull(Game.Find("WNDPlay(Clone)"));
        Game.NoErrors();
    }

    [Fact]
    public void ClearingAStageSavesItAndPlaysTheClearAnimation()
    {
        Game.Play(4, 5);
        // Walking onto the exit without the key leaves the gate shut. With the key the gate opens,
        // and the open door object is gone within 0.6 s.
        Game.Walk(CMap.mInst.ExitGatePos);
        Assert.False(CMap.mInst.IsOpenGate());
        Game.Walk(CMap.mInst.KeyPos);
        Driver.Run(1.5f);
        Assert.True(GameData.HaveKey);
        Assert.NotNull(Game.Find("UI/key"));
        Game.Walk(CMap.mInst.ExitGatePos);
        Assert.True(CMap.mInst.IsOpenGate());
        Assert.NotNull(Game.Find("open door"));
        Driver.Run(0.6f);
        Assert.Null(Game.Find("open door"));
        Driver.Run(1.5f);
        Assert.NotNull(Game.Find("WNDStory(Clone)"));
        Assert.Equal(5, GameData.ClearStage);
        Assert.Equal(6, GameData.Stage);
        // The first two save fields are the current stage and the cleared stage: 6 and 5 after
        // clearing stage 5.
        Assert.Equal(new string[] { "6", "5" }, Saves.StageItem()[0..2]);

        bool broke = false;
        // Steps one frame at a time for at most 600 frames, 10 s, until the achievement popup
        // appears. It records whether the board animation object showed up on any frame in
        // between.
        for (int i = 0; i < 600 && Game.Find("PopupAchieve") == null; i++)
        {
            Driver.Run(1f / 60f);
            broke |= Game.Find("anim_board") != null;
        }
        Assert.True(broke);
        Assert.Equal("First stage Clear", Game.Find("PopupAchieve/achieve/text").GetComponent<TextMesh>().text);
        Assert.Equal("thumb_5", Story.CentreBoard().Find("thumbnail").GetComponent<tk2dSprite>().CurrentSprite.name);
        // The first clear of stage 5 raises the class: the screen shakes, then the class breaks once.
        Game.Tap("PopupAchieve");
        Driver.Run(0.3f);
        Assert.False(Game.Find("anim_class").GetComponent<Animator>().enabled);
        Assert.NotNull(Game.Find("KeyLock"));
        Driver.Run(1f);
        Assert.Null(Game.Find("KeyLock"));
        Game.NoErrors();
    }

    [Fact]
    public void TheGameIsOverWhenTimeRunsOutOrAMonsterIsMet()
    {
        // Play ends after its own 4 s wait, so the time limit falls between 29.5 and 30.5 s more
        // of play. Running out plays GAMEOVER1 and returns to the story screen without a clear.
        Game.Play(0, 1);
        Driver.Run(29.5f);
        Assert.Equal(WNDPlay.eSTATE.PLAY, WNDPlay.state);
        Assert.False(WNDPlay.mIsPopup);
        Driver.Run(1f);
        Assert.True(WNDPlay.mIsPopup);
        Assert.True(Sound.IsPlaying(Sound.eSND.GAMEOVER1));
        Driver.Run(2f);
        Assert.NotNull(Game.Find("WNDStory(Clone)"));
        Assert.Equal(0, GameData.ClearStage);

        Game.Play(0, 1);
        Vector3 mon = Game.Find("mon1").transform.position;
        // Standing 0.18 units above the first monster counts as meeting it and plays GAMEOVER2.
        Game.Walk(mon + new Vector3(0f, 0.18f, 0f));
        Assert.True(WNDPlay.mIsPopup);
        Assert.True(Sound.IsPlaying(Sound.eSND.GAMEOVER2));
        Driver.Run(2f);
        Assert.NotNull(Game.Find("WNDStory(Clone)"));
        Game.NoErrors();
    }

    [Fact]
    public void OilBurnsTeleportMovesAndWarpsCarry()
    {
        // Starts with 2 oil and 2 teleports. Using oil leaves 1, and the flame lasts more than 14
        // s but less than 15.5 s, after which the button's collider is enabled again.
        Game.Play(0, 1, 2, 2);
        Game.Tap("btn_oil");
        Assert.Equal(1, GameData.Oil);
        Assert.True(GameData.UseOil);
        Assert.NotNull(Game.Find("Player/oil flame"));
        Driver.Run(14f);
        Assert.True(GameData.UseOil);
        Driver.Run(1.5f);
        Assert.False(GameData.UseOil);
        Assert.True(Game.Find("btn_oil").GetComponent<Collider2D>().enabled);

        Game.Tap("btn_tele");
        Assert.Equal(WNDPlay.eSTATE.MOVE_SELECT, WNDPlay.state);
        Assert.Equal(10, Game.Find("MoveTile").ActiveChildren());
        // A second tap on the button cancels the move selection. Cancelling spends no teleport, so
        // the count stays 2.
        Game.Tap("btn_tele");
        Assert.Equal(WNDPlay.eSTATE.PLAY, WNDPlay.state);
        Assert.Equal(2, GameData.Teleport);

        // With 9 uses already counted, this teleport is the tenth and brings the ten-teleport
        // achievement. The count ends at 3, shown as "num_3" on num2, the units digit.
        GameData.UseTelCnt = 9;
        Game.Tap("btn_tele");
        Vector3 target = CMap.mInst.GetTilePos(4, 14);
        Game.TapAt(target);
        Assert.Equal("Use Teleport - 10 times", Game.Find("PopupAchieve/achieve/text").GetComponent<TextMesh>().text);
        Assert.Equal(3, GameData.Teleport);
        Assert.Equal("num_3", Game.SpriteOf("btn_tele/count/num2"));
        Assert.Equal(target.x, MzPlayer.mInst.POS.x, 3);
        Assert.Equal(target.y, MzPlayer.mInst.POS.y, 3);
        Game.Tap("PopupAchieve");
        // Closing the popup leaves the count at 3, so the reward is granted only once.
        Assert.Equal(3, GameData.Teleport);
        Driver.Run(1f);
        Assert.Equal(WNDPlay.eSTATE.PLAY, WNDPlay.state);

        // Tile (1, 8) is a warp: 1.2 s after stepping on it, the player stands on its pair, tile
        // (10, 1).
        Game.Walk(CMap.mInst.GetTilePos(1, 8));
        Driver.Run(1.2f);
        Vector3 pair = CMap.mInst.GetTilePos(10, 1);
        Assert.Equal(pair.x, MzPlayer.mInst.POS.x, 3);
        Assert.Equal(pair.y, MzPlayer.mInst.POS.y, 3);
        Game.NoErrors();
    }

    [Fact]
    public void TheMemoryBoxGivesItsMemory()
    {
        Game.Play(10, 11);
        // Stands 0.72 units above the box, then drags the joystick down for 0.3 s to reach it. The
        // box is removed and the popup shows memory 1's picture, "A_2".
        Game.Walk(Game.Find("cbox").transform.position + new Vector3(0f, 0.72f, 0f));
        Driver.Drag("joystick", 0f, -1f, 0.3f);
        Driver.Run(0.1f);
        Assert.Null(Game.Find("cbox"));
        Assert.Equal("A_2", Game.SpriteOf("PopupCollection/picture"));
        Assert.True(GameData.HaveCollection(1));
        // Index 1 of the collection save reads "1" once memory 1 is owned.
        Assert.Equal("1", Saves.Collection()[1]);
        Game.Tap("PopupCollection");
        Assert.Equal("First Memory collected", Game.Find("PopupAchieve/achieve/text").GetComponent<TextMesh>().text);
        Game.Tap("PopupAchieve");
        // The achievement for the first memory grants 1 oil. Closing it leaves no popup open and
        // the game unpaused.
        Assert.Equal(1, GameData.Oil);
        Assert.False(WNDPlay.mIsPopup);
        Assert.Equal(1f, Time.timeScale);
        Game.NoErrors();
    }

    [Fact]
    public void TheRetryPopupPausesResumesRetriesAndExits()
    {
        Game.Play(0, 1);
        Driver.Run(5f);
        // The back key opens the retry popup, pausing both time and the timer, and a second back
        // key closes it and resumes both.
        Driver.Back();
        Assert.NotNull(Game.Find("PopupRetry"));
        Assert.Equal(0f, Time.timeScale);
        Assert.False(CTimer.mInst.enabled);
        Driver.Back();
        Assert.Null(Game.Find("PopupRetry"));
        Assert.Equal(1f, Time.timeScale);
        Assert.True(CTimer.mInst.enabled);

        Driver.Back();
        // Leaving settings from the retry popup goes back to that popup, still paused, not to the
        // game.
        Game.Tap("PopupRetry/btn_config");
        Game.Tap("PopupConfig/btn_exit");
        Assert.NotNull(Game.Find("PopupRetry"));
        Assert.Equal(0f, Time.timeScale);
        Driver.Back();
        Assert.Equal(1f, Time.timeScale);

        // After the key is picked up, retry restarts the stage 3.5 s later without the key, with
        // the player back at the start gate.
        Game.Walk(CMap.mInst.KeyPos);
        Driver.Back();
        Game.Tap("btn_retry");
        Driver.Run(3.5f);
        Assert.False(GameData.HaveKey);
        Assert.Equal(WNDPlay.eSTATE.PLAY, WNDPlay.state);
        Assert.Equal(CMap.mInst.StartGatePos.x, MzPlayer.mInst.POS.x, 3);

        Driver.Back();
        Game.Tap("btn_exit");
        Driver.Run(2f);
        Assert.NotNull(Game.Find("WNDStory(Clone)"));
        Game.NoErrors();
    }

    [Fact]
    public void InfinityPicksANewStageCountsClearsAndDropsACrate()
    {
        Game.Title();
        Game.Tap("btn_infinity");
        int last = 0;
        for (int clear = 1; clear <= 2; clear++)
        {
            // Clear 2 starts from 3 clears, so it makes 4. Only that clear is expected to give a
            // reward crate.
            if (clear == 2) { GameData.ClearInf = 3; }
            int items = GameData.Oil + GameData.Teleport;
            // Waits up to 12 s until the infinity screen is up and the KeyLock object is gone, so
            // the start button can take the tap.
            Game.Until(() => Game.Find("KeyLock") == null && Game.Find("WNDInfinity(Clone)") != null, 12f);
            Game.Tap("btn_start");
            // Each start must pick a stage from 11 to 49, different from the one just played.
            Assert.InRange(GameData.StageInf, 11, 49);
            Assert.NotEqual(last, GameData.StageInf);
            last = GameData.StageInf;
            Driver.Run(4f);
            Assert.Equal(GameData.eGAME_MODE.INFINITY, GameData.GameMode);
            Game.Walk(CMap.mInst.KeyPos);
            Game.Walk(CMap.mInst.ExitGatePos);
            Driver.Run(2.2f);
            Assert.NotNull(Game.Find("WNDInfinity(Clone)"));
            Assert.Equal(clear == 1 ? 1 : 4, GameData.ClearInf);
            if (clear == 2)
            {
                Game.Until(() => Game.Find("reward") != null, 10f);
                string icon = Game.SpriteOf("reward/icon");
                int num = int.Parse(Game.SpriteOf("reward/num").Substring(4));
                // The crate adds num items. The boot gave fresh data, so oil equals num when the
                // icon is oil and stays 0 otherwise. Save field 3 holds the oil count.
                Assert.Equal(items + num, GameData.Oil + GameData.Teleport);
                Assert.Equal(icon == "achi_oil" ? num : 0, GameData.Oil);
                Assert.Equal(GameData.Oil.ToString(), Saves.StageItem()[3]);
            }
        }
        Game.NoErrors();
    }

    [Fact]
    public void TheCollectionScreenOpensOwnedMemoriesAndCompletedAchievements()
    {
        Game.Boot();
        Driver.Run(3.5f);
        // Owns memory 2 and completes FIRST_STAGE_CLEAR before the title is reached, so the
        // collection screen shows both.
        GameData.SetHaveCollection(2, true);
        GameData.ClearStage = 1;
        AchieveData.Check(AchieveData.eTYPE.FIRST_STAGE_CLEAR);
        Driver.Run(5.5f);
        Game.Tap("btn_cbox");
        Driver.Run(3f);
        Assert.Equal("A_3", Game.SpriteOf("memories/1/obj3"));
        Assert.Equal("A_1_2", Game.SpriteOf("memories/1/obj1"));
        // Tapping the slot at x = −2.2 opens nothing, while the owned memory at x = 0 opens its
        // picture, "A_3".
        Game.TapAt(new Vector3(-2.2f, 3.4f, 10f));
        Driver.Run(0.1f);
        Assert.Null(Game.Find("PopupCollection"));
        Game.TapAt(new Vector3(0f, 3.4f, 10f));
        Driver.Run(0.1f);
        Assert.Equal("A_3", Game.SpriteOf("PopupCollection/picture"));
        Game.Tap("PopupCollection");
        Assert.Null(Game.Find("PopupCollection"));
        Assert.Null(Game.Find("KeyLock"));

        Game.Tap("btn_achieve");
        Assert.Null(Game.Find("memories"));
        Assert.Null(Game.Find("achievements/3/gamma"));
        Assert.NotNull(Game.Find("achievements/1/gamma"));
        // Tapping the row at y = 1 opens nothing, while the row at y = −1.6 shows the completed
        // first stage achievement. Viewing it leaves oil at 0.
        Game.TapAt(new Vector3(0f, 1f, 10f));
        Driver.Run(0.1f);
        Assert.Null(Game.Find("PopupAchieve"));
        Game.TapAt(new Vector3(0f, -1.6f, 10f));
        Driver.Run(0.1f);
        Assert.Equal("First stage Clear", Game.Find("PopupAchieve/achieve/text").GetComponent<TextMesh>().text);
        Game.Tap("PopupAchieve");
        Assert.Equal(0, GameData.Oil);
        Game.Tap("btn_memory");
        Assert.NotNull(Game.Find("memories"));
        Game.NoErrors();
    }

    [Fact]
    public void PendingAchievementsShowOneByOneAndGrantOnce()
    {
        Game.Play(40, 41);
        // Checks every achievement type from FIRST_STAGE_CLEAR through CHAPTER_4_CLEAR before the
        // clear. After that, the popups the clear brings must be the two for chapter 41–50, shown
        // one after the other.
        for (AchieveData.eTYPE t = AchieveData.eTYPE.FIRST_STAGE_CLEAR; t <= AchieveData.eTYPE.CHAPTER_4_CLEAR; t++) { AchieveData.Check(t); }
        Game.Walk(CMap.mInst.KeyPos);
        Game.Walk(CMap.mInst.ExitGatePos);
        Game.Until(() => Game.Find("PopupAchieve") != null, 12f);
        Assert.Equal("Maze 41-50 Stage Clear\nWithout Used Oil", Game.Find("PopupAchieve/achieve/text").GetComponent<TextMesh>().text);
        // The first popup grants 10 oil and the second a third teleport. The save then holds them
        // in fields 3 and 6.
        Assert.Equal(10, GameData.Oil);
        Game.Tap("PopupAchieve");
        Assert.Equal("Maze 41-50 Stage Clear\nWithout Used Teleport", Game.Find("PopupAchieve/achieve/text").GetComponent<TextMesh>().text);
        Assert.Equal(3, GameData.Teleport);
        Game.Tap("PopupAchieve");
        Assert.Null(Game.Find("PopupAchieve"));
        string[] items = Saves.StageItem();
        Assert.Equal(new string[] { "10", "3" }, new string[] { items[3], items[6] });

        Driver.Run(3f);
        Driver.Drag("WNDStory(Clone)", -4f, 0f, 0.5f);
        Driver.Run(2f);
        Game.TapAt(new Vector3(0f, -0.4f, 10f));
        Driver.Run(4f);
        Assert.Equal(42, GameData.Stage);
        // On stage 42 the counters show 10 oil as num1 "num_1" and num2 "num_0", and 3 teleports
        // as "num_3", so the rewards persisted.
        Assert.Equal("num_0", Game.SpriteOf("btn_oil/count/num2"));
        Assert.Equal("num_1", Game.SpriteOf("btn_oil/count/num1"));
        Assert.Equal("num_3", Game.SpriteOf("btn_tele/count/num2"));
        Game.NoErrors();
    }

    [Fact]
    public void ASecondStartReadsTheSavesAndATamperedSaveIsReset()
    {
        Game.Boot();
        Driver.Run(3.5f);
        GameData.ClearStage = 7;
        GameData.Oil = 5;
        GameData.Teleport = 4;
        GameData.SetHaveCollection(3, true);
        GameData.Save();
        Game.Restart();
        Driver.Run(3.5f);
        // The current stage is read back as one past the 7 cleared, which is 8, with the items,
        // memory 3 and the BEGINNER class.
        Assert.Equal(8, GameData.Stage);
        Assert.Equal(7, GameData.ClearStage);
        Assert.Equal(5, GameData.Oil);
        Assert.Equal(4, GameData.Teleport);
        Assert.True(GameData.HaveCollection(3));
        Assert.Equal(GameData.eTCLASS.BEGINNER, GameData.TClass);

        string[] f = Saves.StageItem();
        // Overwrites the oil field with 99 and re-encrypts it. On the next start the whole stage
        // save resets to 0 oil, 0 cleared and stage 1, while memory 3 in save2 is kept.
        f[3] = "99";
        Saves.Write("save1.dat", "_______stageitem", "STAGEITEM_______", string.Join("\n", f));
        Game.Restart();
        Driver.Run(3.5f);
        Assert.Equal(0, GameData.Oil);
        Assert.Equal(0, GameData.ClearStage);
        Assert.Equal(1, GameData.Stage);
        Assert.True(GameData.HaveCollection(3));
        Assert.Equal("0", Saves.StageItem()[3]);
        Game.NoErrors();
    }

    [Fact]
    public void FacebookShareReportsOnceWithoutAndWithALogin()
    {
        Game.Title();
        System.Collections.Generic.List<bool> results = new System.Collections.Generic.List<bool>();
        // Without a login, Init reports false once and leaves no Indicator. After LetLoginSucceed,
        // it reports true and posts exactly one image.
        DRARIRAFacebook.Instance.Init(results.Add);
        Driver.Run(0.5f);
        Assert.Equal(new bool[] { false }, results);
        Assert.Null(Game.Find("Indicator"));
        Facebook.FB.LetLoginSucceed();
        DRARIRAFacebook.Instance.Init(results.Add);
        Driver.Run(0.5f);
        Assert.Equal(new bool[] { false, true }, results);
        Assert.Single(Facebook.FB.PostedImages);
        // These four bytes are the start of the PNG file signature, so the posted image is a PNG.
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, Facebook.FB.PostedImages[0][0..4]);
        Assert.Null(Game.Find("Indicator"));
        Game.NoErrors();
    }

    [Fact]
    public void KoreanShowsKoreanSpritesAndTexts()
    {
        string lang = System.Environment.GetEnvironmentVariable("LANG");
        // The language is read from LANG, so this selects Korean. The finally block restores the
        // old value so later tests keep their language.
        System.Environment.SetEnvironmentVariable("LANG", "ko_KR.UTF-8");
        try
        {
            Game.Title();
            Assert.Equal("title_logo_ko", Game.SpriteOf("logo"));
            Assert.Equal("첫 스테이지 클리어", AchieveData.GetInfoStr(AchieveData.eTYPE.FIRST_STAGE_CLEAR));
            Game.Tap("btn_pbox");
            Game.Tap("btn_buy1");
            // A purchase from the pbox shop fails too, since no success is queued, and shows the
            // Korean failure toast.
            Assert.Equal("구매 실패!", Game.Find("toast").GetComponent<TextMesh>().text);
            Game.Tap("PopupShop/btn_back");
            Game.Tap("btn_cbox");
            Driver.Run(3f);
            Assert.Equal("collec_button_on_ko", Game.SpriteOf("btn_memory"));
            Game.Tap("btn_achieve");
            Assert.Equal("페이스북에 공유10번", Game.Find("achievements/1/text").GetComponent<TextMesh>().text);
            Game.NoErrors();
        }
        finally
        {
            System.Environment.SetEnvironmentVariable("LANG", lang);
        }
    }
}
