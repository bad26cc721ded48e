/*
 * Tracks the state of one pooled copy. A copy counts as prepared only when it is in PREPARED state
 * and inactive; Release and Reset switch its active flag off and on.
 */
using UnityEngine;

public class BMRecycler : MonoBehaviour {
	public RECYCLE_STATE State = RECYCLE_STATE.PREPARED;

	public bool IsPrepared
	{
		get {
			return State == RECYCLE_STATE.PREPARED && IsRecycleable;
		}
	}

	public virtual bool IsRecycleable
	{
		get
		{
			return !gameObject.activeSelf;
		}
	}

	public virtual void Release()
	{
		gameObject.SetActive(false);
	}

	public virtual void Reset()
	{
		gameObject.SetActive(true);
	}

}
