/*
 * Tracks which of the 24 achievements are complete, decides completion from GameData counters,
 * reports newly met ones to DRARIRAGoogleGameCenter, and supplies each achievement's display text
 * and oil or teleport reward. Init must run first. It creates the per-type flags and the popup
 * list, then calls Check on every type so the flags are rebuilt from GameData. Check reads and
 * writes the flags through IsComplete and Set, so a type already complete is not evaluated or
 * unlocked again in that session. Add, GetOpenType, Pop and IsOpenPopup share mList as a queue of
 * achievement types waiting for a popup.
 */
using System;
using UnityEngine;
using System.Collections;

public class AchieveData
{
    /// <summary>
    /// Indexed by (int)eTYPE, so the entry order must follow the enum: 24 entries for
    /// SHARE_10_TIMES (0) through INFI_CLEAR_200 (23).
    /// </summary>
    public static readonly string[] ACHIEVE_IDS = new string[] {
        "CgkI5tvDl7sfEAIQAQ",
        "CgkI5tvDl7sfEAIQAg",
        "CgkI5tvDl7sfEAIQAw",
        "CgkI5tvDl7sfEAIQBA",
        "CgkI5tvDl7sfEAIQBQ",
        "CgkI5tvDl7sfEAIQBg",
        "CgkI5tvDl7sfEAIQBw",
        "CgkI5tvDl7sfEAIQCA",
        "CgkI5tvDl7sfEAIQCQ",
        "CgkI5tvDl7sfEAIQCg",
        "CgkI5tvDl7sfEAIQCw",
        "CgkI5tvDl7sfEAIQDA",
        "CgkI5tvDl7sfEAIQDQ",
        "CgkI5tvDl7sfEAIQDg",
        "CgkI5tvDl7sfEAIQDw",
        "CgkI5tvDl7sfEAIQEA",
        "CgkI5tvDl7sfEAIQEQ",
        "CgkI5tvDl7sfEAIQEg",
        "CgkI5tvDl7sfEAIQEw",
        "CgkI5tvDl7sfEAIQFA",
        "CgkI5tvDl7sfEAIQFQ",
        "CgkI5tvDl7sfEAIQFg",
        "CgkI5tvDl7sfEAIQFw",
        "CgkI5tvDl7sfEAIQGA"
    };


    /// <summary>
    /// Values after NONE start at 0, so each type is also an index into ACHIEVE_IDS, the STR_INFO
    /// tables and mIsCompletes. MAX_TYPE is the count (24). A new type goes before it and needs an
    /// entry in every array.
    /// </summary>
    public enum eTYPE
    {
        NONE = -1,
        SHARE_10_TIMES,
        FIRST_PURCHASE,
        FIRST_STAGE_CLEAR,
        CHAPTER_1_CLEAR,
        CHAPTER_2_CLEAR,
        CHAPTER_3_CLEAR,
        CHAPTER_4_CLEAR,
        CHAPTER_5_CLEAR,
        USE_OIL_10,
        USE_OIL_30,
        NOT_USE_OIL_CHAPTER_5_CLEAR,
        USE_TELEPORT_10,
        USE_TELEPORT_30,
        NOT_USE_TELEPORT_CHAPTER_5_CLEAR,
        MEMORY_1_COLLECTED,
        MEMORY_5_COLLECTED,
        MEMORY_10_COLLECTED,
        MEMORY_15_COLLECTED,
        MEMORY_20_COLLECTED,
        MEMORY_30_COLLECTED,
        MEMORY_40_COLLECTED,
        DREAM_STAR_COLLECTED,
        INFI_CLEAR_50,
        INFI_CLEAR_200,
        MAX_TYPE,
    }

    /// <summary>
    /// One INT per eTYPE value, holding 1 for complete and 0 otherwise. It is null until Init, so
    /// every flag read or write must come after it.
    /// </summary>
    private static INT[] mIsCompletes = null;
    /// <summary>
    /// Queue of achievement types, stored as boxed ints, waiting for a popup. Entries are never
    /// removed; a shown entry is overwritten with -1, so the list only grows during a session.
    /// </summary>
    private static ArrayList mList = null;
    /// <summary>
    /// Chooses the text table in GetInfoStr and stays English until Init reads the system language.
    /// </summary>
    private static SystemLanguage mLanguage = SystemLanguage.English;

    #region INFO_STR
    /// <summary>
    /// Each text table has one entry per eTYPE in enum order. A newline escape inside an entry
    /// splits that text onto two lines when shown.
    /// </summary>
    private static readonly string[] STR_INFO_KO = new string[] {
        "페이스북에 공유10번",
        "첫번째 결제",
        "첫 스테이지 클리어",
        "1-10 챕터 클리어",
        "11-20 챕터 클리어",
        "21-30 챕터 클리어",
        "31-40 챕터 클리어",
        "41-50 챕터 클리어",
        "오일 아이템 10개 사용",
        "오일 아이템 30개 사용",
        "41-50챕터에서 오일 아이템을\n사용하지 않고 클리어",
        "텔레포트 아이템 10개 사용",
        "텔레포트 아이템 30개 사용",
        "41-50챕터에서 텔레포트\n아이템을 사용하지 않고 클리어",
        "첫번째 컬렉션 아이템 수집",
        "컬렉션 아이템 5개 수집",
        "컬렉션 아이템 10개 획득",
        "컬렉션 아이템 15개 획득",
        "컬렉션 아이템 20개 획득",
        "컬렉션 아이템 30개 획득",
        "컬렉션 아이템 40개 획득",
        "별 컬렉션 획득",
        "무한 미로 50회 클리어",
        "무한 미로 200회 클리어",
    };

    private static readonly string[] STR_INFO_EN = new string[] {
        "Share on Facebook - 10 times",
        "First purchase",
        "First stage Clear",
        "Maze 1-10 Chapter Clear",
        "Maze 11-20 Chapter Clear",
        "Maze 21-30 Chapter Clear",
        "Maze 31-40 Chapter Clear",
        "Maze 41-50 Chapter Clear",
        "Use Oil - 10 times",
        "Use Oil - 30 times",
        "Maze 41-50 Stage Clear\nWithout Used Oil",
        "Use Teleport - 10 times",
        "Use Teleport - 30 times",
        "Maze 41-50 Stage Clear\nWithout Used Teleport",
        "First Memory collected",
        "5 Memory Collected",
        "10 Memory Collected",
        "15 Memory Collected",
        "20 Memory Collected",
        "30 Memory Collected",
        "40 Memory Collected",
        "Collected 'Dream Star'",
        "Infinity Maze 50 Clear",
        "Infinity Maze 200 Clear",
    };

    private static readonly string[] STR_INFO_ES = new string[] {
        "Compartir en Facebook \n - 10 veces",
        "Primera compra",
        "Primera etapa lograda",
        "Laberinto Capítulo \n 1-10 logrado",
        "Laberinto Capítulo \n 11-20 logrado",
        "Laberinto Capítulo \n 21-30 logrado",
        "Laberinto Capítulo \n 31-40 logrado",
        "Laberinto Capítulo \n 41-50 logrado",
        "Use combustible - 10 veces",
        "Use combustible - 30 veces",
        "Laberinto Etapa 41-50 lograda\nsin usar combustible",
        "Use Telepuerto - 10 veces",
        "Use Telepuerto - 30 veces",
        "Laberinto Etapa 41-50 lograda\nsin usar telepuerto",
        "Primera memoria recolectada",
        "5 memorias recolectadas",
        "10 memorias recolectadas",
        "15 memorias recolectadas",
        "20 memorias recolectadas",
        "30 memorias recolectadas",
        "40 memorias recolectadas",
        "'Estrella soñada' recolectada",
        "Laberinto infinito \n 50 logrados",
        "Laberinto infinito \n 200 logrados",
    };
    #endregion

    /// <summary>
    /// Builds fresh flags, all zero, then evaluates every type against the current GameData.
    /// GameData must already be initialised, which App.Awake does by calling GameData.Init before
    /// this.
    /// </summary>
    public static void Init()
    {
        int num = (int)eTYPE.MAX_TYPE;
        mIsCompletes = new INT[num];

        for(int i = 0; i < num; ++i)
        {
            mIsCompletes[i] = new INT(0);
        }

        for (int i = 0; i < num; ++i)
        {
            // Clearing the flag before Check keeps IsComplete from returning early, so completion
            // is rebuilt from GameData on each start. Every type already met calls
            // UnlockAchievement again here.
            Set((eTYPE)i, false);
            Check((eTYPE)i);
        }

        GameData.CloseClass();
        // Reset after the loop, so achievements already met at start-up are not flagged as new
        // even though Check set this to true.
        GameData.IsNewAchieve = false;

        //  팝업 처리
        mList = new ArrayList();

        //  언어
        mLanguage = Application.systemLanguage;
    }


    //  팝업 처리-------------------------------------------------
    public static void Add(eTYPE _type)
    {
        // Types may repeat: adding the same type twice queues two popups. The list exists only
        // after Init.
        mList.Add((int)_type);
    }

    /// <summary>
    /// Returns the first queued type that has not been popped, or -1 when none remains, without
    /// removing it. Example: a list of -1, 5, 8 gives 5; after one Pop it holds -1, -1, 8 and this
    /// returns 8.
    /// </summary>
    public static int GetOpenType()
    {
        int type = -1;

        for(int i=0;i<mList.Count;++i)
        {
            type = (int)mList[i];

            if (type >= 0)
            {
                return type;
            }
        }

        return -1;
    }

    /// <summary>
    /// Marks the same entry that GetOpenType returns as shown by setting it to -1. When nothing is
    /// pending it changes nothing.
    /// </summary>
    public static void Pop()
    {
        int type = 0;

        for (int i = 0; i < mList.Count; ++i)
        {
            type = (int)mList[i];

            if (type >= 0)
            {
                mList[i] = -1;
                break;
            }
        }
    }

    /// <summary>
    /// True while GetOpenType would return a type, that is while any entry is still non-negative.
    /// </summary>
    public static bool IsOpenPopup()
    {
        int type = -1;

        for (int i = 0; i < mList.Count; ++i)
        {
            type = (int)mList[i];

            if (type >= 0)
            {
                return true;
            }
        }

        return false;
    }
    //-------------------------------------------------------


    public static void Set(eTYPE _type, bool _b)
    {
        // The cast turns the enum value into the array index. INT.Set picks a new key on each
        // write.
        int idx = (int)_type;
        mIsCompletes[idx].Set(_b ? 1 : 0);
    }

    /// <summary>
    /// Stops at the first incomplete type, so it returns true only when all MAX_TYPE flags read 1.
    /// </summary>
    public static bool IsCompleteAll()
    {
        int num = (int)eTYPE.MAX_TYPE;

        for(int i=0;i<num;++i)
        {
            if (!IsComplete((eTYPE)i))
            {
                return false;
            }
        }

        return true;
    }

    public static bool IsComplete(eTYPE _type)
    {
        int idx = (int)_type;
        // INT.Get quits the application and returns 0 when the stored hash no longer matches,
        // which reads here as not complete.
        return (mIsCompletes[idx].Get() == 1 ? true : false);
    }

    /// <summary>
    /// Evaluates one achievement and returns true only on the call that first completes it. The
    /// flag is then set, and later calls stop at the early exit, so UnlockAchievement runs once per
    /// type per session.
    /// </summary>
    public static bool Check(eTYPE _type)
    {
        bool b = false;

        if (IsComplete(_type))
        {
            return false;
        }


        // Each branch compares a GameData value with a threshold. Example: ClearStage 25 completes
        // FIRST_STAGE_CLEAR (at least 1), CHAPTER_1_CLEAR (at least 10) and CHAPTER_2_CLEAR (at
        // least 20). CHAPTER_3_CLEAR (at least 30) stays incomplete and is checked again on the
        // next call.
        if (_type == eTYPE.SHARE_10_TIMES)
        {
            if (GameData.ShareCnt >= 10)
            {
                b = true;
            }
        }
        else if (_type == eTYPE.FIRST_PURCHASE)
        {
            if (GameData.IsBuyIAP)
            {
                b = true;
            }
        }
        else if (_type == eTYPE.FIRST_STAGE_CLEAR)
        {
            if (GameData.ClearStage >= 1)
            {
                b = true;
            }
        }
        else if (_type == eTYPE.CHAPTER_1_CLEAR)
        {
            if (GameData.ClearStage >= 10)
            {
                b = true;
            }
        }
        else if (_type == eTYPE.CHAPTER_2_CLEAR)
        {
            if (GameData.ClearStage >= 20)
            {
                b = true;
            }
        }
        else if (_type == eTYPE.CHAPTER_3_CLEAR)
        {
            if (GameData.ClearStage >= 30)
            {
                b = true;
            }
        }
        else if (_type == eTYPE.CHAPTER_4_CLEAR)
        {
            if (GameData.ClearStage >= 40)
            {
                b = true;
            }
        }
        else if (_type == eTYPE.CHAPTER_5_CLEAR)
        {
            if (GameData.ClearStage >= 50)
            {
                b = true;
            }
        }
        else if (_type == eTYPE.USE_OIL_10)
        {
            if (GameData.UseOilCnt >= 10)
            {
                b = true;
            }
        }
        else if (_type == eTYPE.USE_OIL_30)
        {
            if (GameData.UseOilCnt >= 30)
            {
                b = true;
            }
        }
        else if (_type == eTYPE.NOT_USE_OIL_CHAPTER_5_CLEAR)
        {
            if (GameData.NonuseOil)
            {
                b = true;
            }
        }
        else if (_type == eTYPE.USE_TELEPORT_10)
        {
            if (GameData.UseTelCnt >= 10)
            {
                b = true;
            }
        }
        else if (_type == eTYPE.USE_TELEPORT_30)
        {
            if (GameData.UseTelCnt >= 30)
            {
                b = true;
            }
        }
        else if (_type == eTYPE.NOT_USE_TELEPORT_CHAPTER_5_CLEAR)
        {
            if (GameData.NonuseTele)
            {
                b = true;
            }
        }
        else if (_type == eTYPE.MEMORY_1_COLLECTED)
        {
            // The seven MEMORY types share GetCollectionCnt with rising thresholds of 1, 5, 10,
            // 15, 20, 30 and 40. Each branch calls it separately.
            if (GameData.GetCollectionCnt() >= 1)
            {
                b = true;
            }
        }
        else if (_type == eTYPE.MEMORY_5_COLLECTED)
        {
            if (GameData.GetCollectionCnt() >= 5)
            {
                b = true;
            }
        }
        else if (_type == eTYPE.MEMORY_10_COLLECTED)
        {
            if (GameData.GetCollectionCnt() >= 10)
            {
                b = true;
            }
        }
        else if (_type == eTYPE.MEMORY_15_COLLECTED)
        {
            if (GameData.GetCollectionCnt() >= 15)
            {
                b = true;
            }
        }
        else if (_type == eTYPE.MEMORY_20_COLLECTED)
        {
            if (GameData.GetCollectionCnt() >= 20)
            {
                b = true;
            }
        }
        else if (_type == eTYPE.MEMORY_30_COLLECTED)
        {
            if (GameData.GetCollectionCnt() >= 30)
            {
                b = true;
            }
        }
        else if (_type == eTYPE.MEMORY_40_COLLECTED)
        {
            if (GameData.GetCollectionCnt() >= 40)
            {
                b = true;
            }
        }
        else if (_type == eTYPE.DREAM_STAR_COLLECTED)
        {
            if (GameData.HaveCollection(39))
            {
                b = true;
            }
        }
        else if (_type == eTYPE.INFI_CLEAR_50)
        {
            if (GameData.ClearInf >= 50)
            {
                b = true;
            }
        }
        else if (_type == eTYPE.INFI_CLEAR_200)
        {
            if (GameData.ClearInf >= 200)
            {
                b = true;
            }
        }

        // A new completion raises GameData.IsNewAchieve and sends the id at the same index in
        // ACHIEVE_IDS, with a null callback.
        if (b)
        {
            GameData.IsNewAchieve = true;
            DRARIRAGoogleGameCenter.UnlockAchievement(ACHIEVE_IDS[(int)_type], null);
        }

        // Writes false as well as true, so an incomplete type is stored again as 0 under a new
        // key.
        Set(_type, b);

        return b;
    }

    /// <summary>
    /// Korean and Spanish have their own tables, and every other system language falls back to
    /// English. The type must be 0 to 23, because it indexes the table directly.
    /// </summary>
    public static string GetInfoStr(eTYPE _type)
    {
        int idx = (int)_type;

        if (mLanguage == SystemLanguage.Korean)
        {
            return STR_INFO_KO[idx];
        }
        else if (mLanguage == SystemLanguage.Spanish)
        {
            return STR_INFO_ES[idx];
        }

        return STR_INFO_EN[idx];
    }

    //  0 : 오일 ,  1 : 텔포
    public static void GetReward(eTYPE _type, out int _item, out int _cnt)
    {
        // Types with no branch (NONE, INFI_CLEAR_50, INFI_CLEAR_200, MAX_TYPE) give item 0 with
        // count 0.
        _item = 0;
        _cnt = 0;

        // Item 0 is oil and item 1 is teleport, as ApplyReward reads them. Example:
        // CHAPTER_3_CLEAR gives item 1 with count 2, so ApplyReward adds 2 to GameData.Teleport.
        if (_type == eTYPE.SHARE_10_TIMES)
        {
            _item = 1;
            _cnt = 1;
        }
        else if (_type == eTYPE.FIRST_PURCHASE)
        {
            _item = 0;
            _cnt = 10;
        }
        else if (_type == eTYPE.FIRST_STAGE_CLEAR)
        {
            _item = 0;
            _cnt = 3;
        }
        else if (_type == eTYPE.CHAPTER_1_CLEAR)
        {
            _item = 0;
            _cnt = 5;
        }
        else if (_type == eTYPE.CHAPTER_2_CLEAR)
        {
            _item = 0;
            _cnt = 10;
        }
        else if (_type == eTYPE.CHAPTER_3_CLEAR)
        {
            _item = 1;
            _cnt = 2;
        }
        else if (_type == eTYPE.CHAPTER_4_CLEAR)
        {
            _item = 1;
            _cnt = 3;
        }
        else if (_type == eTYPE.CHAPTER_5_CLEAR)
        {
            _item = 1;
            _cnt = 3;
        }
        else if (_type == eTYPE.USE_OIL_10)
        {
            _item = 0;
            _cnt = 3;
        }
        else if (_type == eTYPE.USE_OIL_30)
        {
            _item = 0;
            _cnt = 10;
        }
        else if (_type == eTYPE.NOT_USE_OIL_CHAPTER_5_CLEAR)
        {
            _item = 0;
            _cnt = 10;
        }
        else if (_type == eTYPE.USE_TELEPORT_10)
        {
            _item = 1;
            _cnt = 2;
        }
        else if (_type == eTYPE.USE_TELEPORT_30)
        {
            _item = 1;
            _cnt = 3;
        }
        else if (_type == eTYPE.NOT_USE_TELEPORT_CHAPTER_5_CLEAR)
        {
            _item = 1;
            _cnt = 3;
        }
        else if (_type == eTYPE.MEMORY_1_COLLECTED)
        {
            _item = 0;
            _cnt = 1;
        }
        else if (_type == eTYPE.MEMORY_5_COLLECTED)
        {
            _item = 0;
            _cnt = 3;
        }
        else if (_type == eTYPE.MEMORY_10_COLLECTED)
        {
            _item = 0;
            _cnt = 3;
        }
        else if (_type == eTYPE.MEMORY_15_COLLECTED)
        {
            _item = 0;
            _cnt = 3;
        }
        else if (_type == eTYPE.MEMORY_20_COLLECTED)
        {
            _item = 1;
            _cnt = 1;
        }
        else if (_type == eTYPE.MEMORY_30_COLLECTED)
        {
            _item = 1;
            _cnt = 2;
        }
        else if (_type == eTYPE.MEMORY_40_COLLECTED)
        {
            _item = 1;
            _cnt = 3;
        }
        else if (_type == eTYPE.DREAM_STAR_COLLECTED)
        {
            _item = 0;
            _cnt = 10;
        }
    }

    /// <summary>
    /// Looks up the reward through GetReward and adds it to the matching GameData stock. It does
    /// not read or change completion, so each call adds the reward again.
    /// </summary>
    public static void ApplyReward(eTYPE _idx)
    {
        int tmpIdx = 0;
        int tmpCnt = 0;

        GetReward(_idx, out tmpIdx, out tmpCnt);

        if (tmpIdx == 0)
        {
            GameData.Oil += tmpCnt;
        }
        else if (tmpIdx == 1)
        {
            GameData.Teleport += tmpCnt;
        }
    }
}
