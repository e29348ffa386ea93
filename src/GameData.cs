/*
 * Holds the game's progress and item counts as static state, saves them to two encrypted files and
 * derives rank, collection slot and time limit from them. Init sets defaults, builds the
 * collection slots and calls Load, which writes both files from those defaults when either is
 * missing and then reads them back. Each file holds its values one per line followed by an MD5
 * line of those values, and on a mismatch that part is reset and rewritten. Saved values sit in
 * INT wrappers behind int or bool properties, while client-only fields live only in memory.
 */
using UnityEngine;

public class GameData
{
	public enum eGAME_MODE
	{
		STORY,
		INFINITY,
	};
	/// <summary>
	/// Player ranks by cleared stages; NONE is -1, so BEGINNER is 0 and each later rank is one
	/// higher.
	/// </summary>
	public enum eTCLASS
	{
		NONE				= -1,
		BEGINNER,
		FINDER,
		SEARCHER,
		PIONEER,
		MAZE_GUIDE,
		ADVENTURER,
		EXPLORERS,
		THESEUS,
		ICARUS,
	};
	private const int DATA_VER = 1;
	
	private const string	STAGE_ITEM_FILE_NAME 	= "save1.dat";
	private const string	COLLECTION_FILE_NAME 	= "save2.dat";

	/// <summary>
	/// Story stage cap: once ClearStage reaches it, Init keeps Stage at ClearStage instead of
	/// moving past it.
	/// </summary>
	public const int MAX_STORY_MAP_CNT			= 50;
	public const int MAX_INFINITY_MAP_CNT		= 50;
	/// <summary>
	/// Number of collection slots; the collection file holds this many value lines, with the hash
	/// line at this index.
	/// </summary>
	public const int MAX_COLLECTION_CNT			= 40;


	////////////////////////////////////////////////////////

	////////////////////////////////////////////////////////
	//	CLIENT ONLY
	
	public static eTCLASS TClass { get; set; }
	
	//	CLIENT ONLY
	private static eTCLASS	TClassPrev { get; set; }

	public static eGAME_MODE		GameMode { get; set; }
	public static bool				IsClearStage { get; set; }
	////////////////////////////////////////////////////////


	////////////////////////////////////////////////////////
	//	SAVED DATA
	private static INT	mStage			= new INT();
	private static INT	mClearStage		= new INT();
	private static INT	mStageInf		= new INT();
	private static INT	mClearInf		= new INT();
	private static INT	mCompass		= new INT();
	private static INT	mOil			= new INT();
	private static INT	mUseOilCnt		= new INT();
	private static INT	mNonuseOil		= new INT();
	private static INT	mTel			= new INT();
	private static INT	mUseTelCnt		= new INT();
	private static INT	mNonuseTele		= new INT();
	private static INT	mUseCompass		= new INT();
	private static INT	mUseOil			= new INT();
	private static INT	mHaveKey		= new INT();
	private static INT	mHaveHammer		= new INT();
	private static INT[]	mHaveCollections = new INT[MAX_COLLECTION_CNT];
	private static INT	mShareCnt		= new INT();
	private static INT	mIsBuyIAP		= new INT();

	public static int Stage {
		get	{return mStage.Get();}
		set	{mStage.Set(value);}
	}
	public static int ClearStage {
		get	{return mClearStage.Get();}
		set	{mClearStage.Set(value);}
	}
	public static int StageInf {
		get	{return mStageInf.Get();}
		set	{mStageInf.Set(value);}
	}
	public static int ClearInf {
		get	{return mClearInf.Get();}
		set	{mClearInf.Set(value);}
	}
	public static int Compass {
		get	{return mCompass.Get();}
		set	{mCompass.Set(value);}
	}
	public static int Oil {
		get	{return mOil.Get();}
		set	{mOil.Set(value);}
	}
	public static int UseOilCnt {
		get	{return mUseOilCnt.Get();}
		set	{mUseOilCnt.Set(value);}
	}
	/// <summary>
	/// Bool properties store 1 for true and 0 for false, and read any nonzero value as true.
	/// </summary>
	public static bool NonuseOil {
		get {return mNonuseOil.Get() == 0 ? false : true;}
		set {mNonuseOil.Set(value ? 1 : 0);}
	}
	public static int Teleport {
		get	{return mTel.Get();}
		set	{mTel.Set(value);}
	}
	public static int UseTelCnt {
		get	{return mUseTelCnt.Get();}
		set	{mUseTelCnt.Set(value);}
	}
	public static bool NonuseTele {
		get {return mNonuseTele.Get() == 0 ? false : true;}
		set {mNonuseTele.Set(value ? 1 : 0);}
	}
	public static bool UseCompass {
		get {return mUseCompass.Get() == 0 ? false : true;}
		set {mUseCompass.Set(value ? 1 : 0);}
	}
	public static bool UseOil {
		get {return mUseOil.Get() == 0 ? false : true;}
		set {mUseOil.Set(value ? 1 : 0);}
	}
	public static bool HaveKey {
		get {return mHaveKey.Get() == 0 ? false : true;}
		set {mHaveKey.Set(value ? 1 : 0);}
	}
	public static bool HaveHammer {
		get {return mHaveHammer.Get() == 0 ? false : true;}
		set {mHaveHammer.Set(value ? 1 : 0);}
	}
	public static int ShareCnt {
		get	{return mShareCnt.Get();}
		set	{mShareCnt.Set(value);}
	}
	public static bool IsBuyIAP {
		get {return mIsBuyIAP.Get() == 0 ? false : true;}
		set {mIsBuyIAP.Set(value ? 1 : 0);}
	}

	public static bool IsNewAchieve {get; set;}	// CLIENT ONLY
	public static bool IsNewCollection {get; set;} // CLIENT ONLY
	////////////////////////////////////////////////////////

	

	////////////////////////////////////////////////////////
	public static void Init()
	{
		NonuseOil 	= false;
		NonuseTele 	= false;

		GameMode		= eGAME_MODE.STORY;
		Stage			= 1;
		IsClearStage	= false;
		ClearInf		= 0;
		ClearStage		= 0;
		if(ClearStage <= 0)
			Stage = 1;
		Compass			= 0;
		Oil				= 0;
		Teleport		= 0;
		// The slots must exist before Load, because LoadCollection and SetHaveCollection call Set
		// on each element and the array starts out holding nulls.
		for(int i=0; i<mHaveCollections.Length; i++)
			mHaveCollections[i] = new INT(0);

		//	LOAD
		Load();
		// Resumes at the first uncleared story stage: ClearStage 12 gives Stage 13, while
		// ClearStage 50 stays at 50.
		if(ClearStage >= MAX_STORY_MAP_CNT)
			Stage = ClearStage;
		else
			Stage = ClearStage + 1;
		TClass = GetTClass();
		// Matching the previous rank to the loaded one makes IsOpenClass report false until a
		// later clear changes TClass.
		TClassPrev = TClass;
	}
	
	
	
	////////////////////////////////////////////////////////
	
	public static void Load()
	{
		//	file save
		if(!DRARIRAUtil.IsExistFile(STAGE_ITEM_FILE_NAME) ||
			!DRARIRAUtil.IsExistFile(COLLECTION_FILE_NAME) ) {
			// Writes both files from the current in-memory values, so a missing file is created
			// before the reads below, and an existing one is overwritten as well.
			Save();
		}
		LoadStageItem();
		LoadCollection();
	}
	
	// save1 (stage, item)
	private static void ClearStageItem() {
		IsClearStage	= false;
		Stage 			= 1;
		ClearStage		= 0;
		ClearInf 		= 0;
		Compass 		= 0;
		Oil 			= 0;
		UseOilCnt 		= 0;
		NonuseOil		= false;
		Teleport 		= 0;
		UseTelCnt 		= 0;
		NonuseTele		= false;
		mShareCnt.Set(0);
		IsBuyIAP		= false;
	}
	
	// save2 (collection)
	private static void ClearCollection() {
		for(int i=0; i<MAX_COLLECTION_CNT; i++)
			SetHaveCollection(i, false);
	}
	
	/// <summary>
	/// Reads save1 as eleven value lines in the order ToStrStageItem writes them, with the MD5 line
	/// at index 11; a file with fewer lines throws on the array index.
	/// </summary>
	private static void LoadStageItem()
	{
		byte[] key1 	= System.Text.Encoding.UTF8.GetBytes("_______stageitem");
		byte[] iv1 		= System.Text.Encoding.UTF8.GetBytes("STAGEITEM_______");

		string dec_str 	= DRARIRAUtil.DecryptData(DRARIRAUtil.FileRead(STAGE_ITEM_FILE_NAME), key1, iv1);
		string[] item1 	= dec_str.Split('\n');
		Stage 		= DRARIRAUtil.ToInt(item1[0]);
		ClearStage	= DRARIRAUtil.ToInt(item1[1]);
		ClearInf 	= DRARIRAUtil.ToInt(item1[2]);
		Oil 		= DRARIRAUtil.ToInt(item1[3]);
		UseOilCnt 	= DRARIRAUtil.ToInt(item1[4]);
		mNonuseOil.Set(DRARIRAUtil.ToInt(item1[5]));
		Teleport 	= DRARIRAUtil.ToInt(item1[6]);
		UseTelCnt 	= DRARIRAUtil.ToInt(item1[7]);
		mNonuseTele.Set(DRARIRAUtil.ToInt(item1[8]));
		mShareCnt.Set(DRARIRAUtil.ToInt(item1[9]));
		mIsBuyIAP.Set(DRARIRAUtil.ToInt(item1[10]));

		//	CHECK HASH
		if(DRARIRAUtil.CheckHash(item1[11], DRARIRAUtil.MD5Hash(ToStrStageItem())) == false) {
			ClearStageItem();
			SaveStageItem();
		}
	}
	/// <summary>
	/// The field order here defines the file layout, and LoadStageItem reads by fixed index, so
	/// adding or reordering a value means changing both together; every line, the last included,
	/// ends with a newline.
	/// </summary>
	private static string ToStrStageItem()
	{
		string str = string.Empty;
		str += Stage + "\n";
		str += ClearStage + "\n";
		str += ClearInf + "\n";
		str += Oil + "\n";
		str += UseOilCnt + "\n";
		str += mNonuseOil.Get() + "\n";
		str += Teleport + "\n";
		str += UseTelCnt + "\n";
		str += mNonuseTele.Get() + "\n";
		str += ShareCnt + "\n";
		str += mIsBuyIAP.Get() + "\n";

		return str;
	}
	
	private static void LoadCollection()
	{
		byte[] key2 	= System.Text.Encoding.UTF8.GetBytes("______collection");
		byte[] iv2 		= System.Text.Encoding.UTF8.GetBytes("COLLECTION______");

		string dec_str 	= DRARIRAUtil.DecryptData(DRARIRAUtil.FileRead(COLLECTION_FILE_NAME), key2, iv2);
		string[] item2 	= dec_str.Split('\n');
		// Each of the first 40 lines fills one slot, and the line at index 40 holds the hash.
		for(int i=0; i<MAX_COLLECTION_CNT; i++) {
			mHaveCollections[i].Set(DRARIRAUtil.ToInt(item2[i]));
		}

		//	CHECK HASH
		if(DRARIRAUtil.CheckHash(item2[MAX_COLLECTION_CNT], DRARIRAUtil.MD5Hash(ToStrCollection())) == false) {
			ClearCollection();
			SaveCollection();
		}
	}
	
	private static string ToStrCollection()
	{
		string str = string.Empty;
		for(int i=0; i<MAX_COLLECTION_CNT; i++) {
			str += mHaveCollections[i].Get() + "\n";
		}
		return str;
	}	
	
	public static void Save()
	{
		SaveStageItem();
		SaveCollection();
	}
	
	public static void SaveStageItem() {
		string str_stageitem = ToStrStageItem();
		byte[] key1 	= System.Text.Encoding.UTF8.GetBytes("_______stageitem");
		byte[] iv1 		= System.Text.Encoding.UTF8.GetBytes("STAGEITEM_______");
		// The hash line is appended after the values, so the file ends with it and a trailing
		// newline.
		string item1 	= DRARIRAUtil.MD5Hash(str_stageitem) + "\n";
		DRARIRAUtil.FileWrite(STAGE_ITEM_FILE_NAME, DRARIRAUtil.EncryptData(str_stageitem + item1, key1, iv1));
	}
	
	public static void SaveCollection() {
		string str_collection = ToStrCollection();
		byte[] key2		= System.Text.Encoding.UTF8.GetBytes("______collection");
		byte[] iv2		= System.Text.Encoding.UTF8.GetBytes("COLLECTION______");
		string item2	= DRARIRAUtil.MD5Hash(str_collection) + "\n";
		DRARIRAUtil.FileWrite(COLLECTION_FILE_NAME, DRARIRAUtil.EncryptData(str_collection + item2, key2, iv2));
	}
	///////////////////////////////////////////////////////
	////////////////////////////////////////////////////////



	////////////////////////////////////////////////////////
	//////////////// COLLECTION

///////////////////////////////////////////////////
	public static void SetHaveCollection(int _idx, bool _b) {
		mHaveCollections[_idx].Set(_b ? 1 : 0);
	}
	public static bool HaveCollection(int _idx) {
		// Only a stored 1 counts as owned, unlike the bool properties above, which accept any
		// nonzero value.
		return mHaveCollections[_idx].Get() == 1 ? true : false;
	}
	///////////////////////////////////////////////////

	public static bool IsCompleteCollection()
	{
		for(int i=0; i<MAX_COLLECTION_CNT; i++) {
			if(HaveCollection(i) == false)
				return false;
		}
		return true;
	}
	public static int GetCollectionCnt()
	{
		int cnt = 0;
		for(int i=0; i<MAX_COLLECTION_CNT; i++) {
			if(HaveCollection(i))
				cnt++;
		}
		return cnt;
	}

	/// <summary>
	/// _mode is not read. Stages 10 through 49 map to slots 0 through 39, one per collection slot,
	/// so stage 25 gives 15; any other stage gives -1.
	/// </summary>
	public static int GetCollectionStage(eGAME_MODE _mode, int _stage)
	{
		if(_stage >= 10 && _stage <= 49)
			return _stage - 10;
		return -1;
	}
	////////////////////////////////////////////////////////	
	////////////////////////////////////////////////////////
	
	
	////////////////////////////////////////////////////////
	////////////// ETC
	
	// HARD CODING
	public static eTCLASS GetTClass()
	{
		// Every five cleared stages raise the rank by one: ClearStage 0 to 4 gives NONE, 12 gives
		// FINDER, and 45 or more gives ICARUS.
		if(ClearStage < 5)				return eTCLASS.NONE;			// lock
		else if(ClearStage < 10)		return eTCLASS.BEGINNER;
		else if(ClearStage < 15)		return eTCLASS.FINDER;
		else if(ClearStage < 20)		return eTCLASS.SEARCHER;
		else if(ClearStage < 25)		return eTCLASS.PIONEER;
		else if(ClearStage < 30)		return eTCLASS.MAZE_GUIDE;
		else if(ClearStage < 35)		return eTCLASS.ADVENTURER;
		else if(ClearStage < 40)		return eTCLASS.EXPLORERS;
		else if(ClearStage < 45)		return eTCLASS.THESEUS;
		else							return eTCLASS.ICARUS;
	}
	// HARD CODING
	public static bool IsOpenClass()
	{
		// True while TClass differs from the rank recorded by Init or CloseClass; calling
		// CloseClass makes it false again.
		if(TClass != TClassPrev)
			return true;
		else
			return false;
	}
	public static void CloseClass() {
		TClassPrev = TClass;
	}

	public static void AddShareCnt(int _a) {
		int s_cnt = ShareCnt + _a;
		// Caps the count at 10, so ShareCnt 8 plus 5 stores 10; the sum has no lower bound, so a
		// negative _a can take it below zero.
		if(s_cnt >= 10)
			s_cnt = 10;
		mShareCnt.Set(s_cnt);
	}
	
	// HARD CODING
	public static int GetLimitTime(int _stage)
	{
		// Tiers by stage number: 1 to 3 gives 30, 4 to 10 gives 60, stage 25 gives 150, and
		// anything above 40 gives 240.
		if(_stage <= 3)				return 30;
		if(_stage <= 10)			return 60;
		else if(_stage <= 20)		return 90;
		else if(_stage <= 30)		return 150;
		else if(_stage <= 40)		return 210;
		else						return 240;
	}
}
