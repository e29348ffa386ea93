/*
 * Keeps up to five monsters under one "Monster" object and forwards each move command to every
 * monster that has been created. Init frees any previous group and must run before AddMonsterArea.
 * On the first call for an index, AddMonsterArea creates a monster from the Prefab/Monster
 * resource, then passes each position to it as a move area. Indices of five or more are ignored.
 */
using UnityEngine;

public class MonMgr
{
	private const int MAX_MON_CNT		= 5;

	////////////////////////////////////
	////////////////////////////////////

	private static GameObject	mGroup = null;
	private static MzMonster[]	mMons;

	public static void Init(Transform _parent) {
		Free();

		mGroup = new GameObject("Monster");
		mGroup.transform.position = Vector3.zero;
		mGroup.transform.parent = _parent;

		mMons = new MzMonster[MAX_MON_CNT];
		for(int i=0; i<MAX_MON_CNT;i++)
			mMons[i] = null;
	}
	public static void Free() {
		if(mGroup != null)
			Object.Destroy(mGroup);
		mGroup = null;
		// Init must run again before any move call, because mMons is left null here.
		mMons = null;
	}
	public static void AddMonsterArea(int _idx, Vector3 _pos)
	{
		if(_idx >= MAX_MON_CNT)
			return;

		if(mMons[_idx] == null) {	// new
			GameObject obj = (GameObject)Object.Instantiate(DRARIRAUtil.LoadRes("Prefab/Monster"));
			obj.name = "mon" + (_idx+1);
			obj.transform.parent = mGroup.transform;
			mMons[_idx] = obj.GetComponent<MzMonster>();
		}
		mMons[_idx].AddMoveArea(_pos);

	}
	public static void StartMove()
	{
		for(int i=0; i<MAX_MON_CNT; i++)
			if(mMons[i] != null)
				mMons[i].StartMove();
	}
	public static void StopMove()
	{
		for(int i=0; i<MAX_MON_CNT; i++)
			if(mMons[i] != null)
				mMons[i].StopMove();
	}
	public static void PauseMove()
	{
		for(int i=0; i<MAX_MON_CNT; i++)
			if(mMons[i] != null)
				mMons[i].PauseMove();
	}
	public static void ResumeMove()
	{
		for(int i=0; i<MAX_MON_CNT; i++)
			if(mMons[i] != null)
				mMons[i].ResumeMove();
	}
	
}
