/*
 * Pools GameObjects by case-insensitive item name, using a settings asset loaded from Resources,
 * or an empty instance, as the shared pool. Each name maps to a mold used as a template and to a
 * list of BMRecycler copies. GetItem hands out a prepared copy, or instantiates a new one, and
 * marks it occupied; Abandon deactivates a copy and queues it. CoRecycle marks queued copies
 * prepared a frame later, so an abandoned copy is not handed out again in the same frame. Instance
 * runs Initialize only in play mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PriveLio.Diagnostics;

public class BMPool : ScriptableObject
{
	private const string poolSettingsAssetName   = "BMPoolSetting";
	private const string poolSettingsPath        = "Resources";
	private const string poolSettingsAssetExtension = ".asset";

	public string prefabPath = string.Empty;
	public GameObject[] prefabs;

	/// <summary>
	/// Keys are always lowercased names. molds holds the templates; pools holds every copy made
	/// from each template, whether in use or not.
	/// </summary>
	private Dictionary<string, GameObject> molds = new Dictionary<string, GameObject>();
	private Dictionary<string, List<BMRecycler>> pools = new Dictionary<string, List<BMRecycler>>();
	private Queue<BMRecycler> prepareQueue = new Queue<BMRecycler>();

	private static BMPool instance;
	public static BMPool Instance
	{
		get {
			if (instance == null) {
				// Loads the BMPoolSetting asset so the prefabs and prefabPath set on it apply;
				// without the asset, the pool starts empty and loads molds on demand.
				instance = Resources.Load(poolSettingsAssetName) as BMPool;
				if (instance == null) {
					instance = ScriptableObject.CreateInstance<BMPool>();
				}
				if (Application.isPlaying) {
					instance.Initialize();
				}
			}
			return instance;
		}
	}

	private static bool initialized;

	void OnEnable()
	{
		DontDestroyOnLoad(this);
	}

	IEnumerator CoRecycle()
	{
		while(true)
		{
			// Waits a frame before each drain, so copies abandoned during one frame become
			// prepared on a later one.
			yield return null;
			while(prepareQueue.Count>0)
			{
				prepareQueue.Dequeue().State = RECYCLE_STATE.PREPARED;
			}
		}
	}

	public static bool Contains(string itemName)
	{
		return Instance._Contains(itemName);
	}

	public static void WarmUpItem(string itemName,int count)
	{
		Instance._WarmUpItem(itemName,count);
	}

	public static GameObject GetItem(string itemName,Transform parent = null)
	{
		return Instance._GetItem(itemName,parent);
	}

	public static T GetItem<T>(string itemName,Transform parent = null)
	where T : Component
	{
		return Instance._GetItem<T>(itemName,parent);
	}

	public static List<GameObject> GetUsingItems(string itemName = null)
	{
		return Instance._GetUsingItems(itemName);
	}

	public static List<GameObject> GetUsingItems<T>(string itemName = null)
	where T: MonoBehaviour
	{
		return Instance._GetUsingItems<T>(itemName);
	}


	public static bool IsOccupied(GameObject go)
	{
		BMRecycler recycler = go.GetComponent<BMRecycler>();
		if(recycler == null)
		{
			Debug.LogError("Can't manage GameObject - "+go.name);
		}
		else
		{
			return recycler.State == RECYCLE_STATE.OCCUPIED;
		}
		return false;
	}

	public static void Abandon(GameObject go)
	{
		BMRecycler recycler = go.GetComponent<BMRecycler>();
		Debugger.Assert(recycler != null,go.name + " is not 'BMRecycler' item");
		Instance._Abandon(recycler);
	}

	public static void Clear()
	{
		Instance._Clear();
	}

	void Initialize()
	{
		if(initialized)
		{
			return;
		}

		if(prefabs != null)
		{
			foreach(GameObject go in prefabs)
			{
				if(go == null)
				{
					continue;
				}

				BMRecycler recycler = go.GetComponent<BMRecycler>();
				Debugger.Assert(recycler != null,go.name + " has not 'BMRecycler'");

				// Two prefabs whose names differ only by case make Add throw, because both map to
				// the same lowercased key.
				molds.Add(go.name.ToLower(),go);
				pools.Add(go.name.ToLower(),new List<BMRecycler>());
			}
		}

		TaskManager.StartCoroutine(CoRecycle());
		initialized = true;
	}

	bool _Contains(string itemName)
	{
		return molds.ContainsKey(itemName.ToLower());
	}

	void _WarmUpItem(string itemName,int count)
	{
		GameObject go = null;
		CheckMold(itemName);
		Debugger.Assert(_Contains(itemName),"Can't find item - "+itemName);

		List<BMRecycler> pool = pools[itemName.ToLower()];
		// Only tops the pool up to count, including copies in use. For example, 2 existing copies
		// and a count of 5 create 3 more, named with the suffixes _0 to _2.
		if(pool.Count >= count){
			return;
		}

		int delta = count - pool.Count;
		for(int i = 0; i<delta; ++i){
			go = Instantiate(molds[itemName.ToLower()]);
			go.name = itemName+"_"+i.ToString();
			BMRecycler recycler = go.GetComponent<BMRecycler>();
			// Release deactivates the copy, so it counts as prepared and GetItem can hand it out.
			recycler.Release();
			pool.Add(recycler);
		}
	}

	GameObject GetMold(string itemName)
	{
		if(!_Contains(itemName))
		{
			GameObject newMold = Resources.Load(prefabPath + "/"+itemName,typeof(GameObject)) as GameObject;
			Debugger.Assert(newMold != null,"Can't load resource - "+itemName);
			molds.Add(itemName.ToLower(),newMold);
			pools.Add(itemName.ToLower(),new List<BMRecycler>());
		}

		return molds[itemName.ToLower()];
	}

	void CheckMold(string itemName,Transform parent = null)
	{
		itemName = itemName.ToLower();
		// Also reloads when a mold was destroyed, since a destroyed Unity object compares equal to
		// null.
		if(!molds.ContainsKey(itemName) || molds[itemName] == null)
		{
			GameObject mold = Resources.Load(prefabPath+"/"+itemName) as GameObject;
			Debugger.Assert(mold != null,prefabPath + "/"+itemName + " is not located");
			// The mold is an inactive scene copy of the resource rather than the asset itself, so
			// copies made from it also start inactive until Reset.
			GameObject go = GameObject.Instantiate(mold);
			go.SetActive(false);
			go.name = itemName;

			if(parent != null) {
				go.transform.parent = parent;
			}

			molds[itemName] = go;
			pools[itemName] = new List<BMRecycler>();
		}
	}

	GameObject _GetItem(string itemName,Transform parent = null)
	{
		GameObject newItem = null;
		CheckMold(itemName, parent);
		Debugger.Assert(Contains(itemName),"Can't find item - "+itemName);

		List<BMRecycler> pool = pools[itemName.ToLower()];
		// Takes the first copy that is both in PREPARED state and inactive; abandoned copies still
		// waiting in prepareQueue are skipped.
		foreach(BMRecycler item in pool)
		{
			if(item.IsPrepared)
			{
				newItem = item.gameObject;
				break;
			}
		}

		BMRecycler recycler = null;
		if(newItem == null)
		{
			newItem = GameObject.Instantiate(molds[itemName.ToLower()]);
			newItem.name = itemName;
			recycler = newItem.GetComponent<BMRecycler>();
			pool.Add(recycler);
		}
		else
		{
			recycler = newItem.GetComponent<BMRecycler>();
		}

		if(parent != null)
		{
			newItem.transform.parent = parent;
		}

		// Reset activates the copy before it is marked occupied, so IsPrepared is false for it
		// from here on.
		recycler.Reset();
		recycler.State = RECYCLE_STATE.OCCUPIED;
		return newItem;
	}

	T _GetItem<T>(string itemName,Transform parent = null) where T: Component
	{
		GameObject go = this._GetItem(itemName, parent);

		if(go == null)
		{
			return null;
		}

		return go.GetComponent<T>();
	}

	List<GameObject> _GetUsingItems(string itemName)
	{
		List<GameObject> ret = new List<GameObject>();

		List<List<BMRecycler>> targetArrays = new List<List<BMRecycler>>();
		// A null name gathers every pool; an unknown name yields an empty list rather than loading
		// a mold.
		if(itemName==null)
		{
			foreach(List<BMRecycler> item in pools.Values)
			{
				targetArrays.Add(item);
			}
		}
		else
		{
			if(Contains(itemName))
			{
				targetArrays.Add(pools[itemName.ToLower()]);
			}
		}

		foreach(List<BMRecycler> list in targetArrays)
		{
			foreach(BMRecycler recycler in list)
			{
				// Anything not prepared counts as in use: occupied copies, abandoned ones still
				// waiting for the next frame, and any copy that is still active.
				if(!recycler.IsPrepared)
				{
					ret.Add(recycler.gameObject);
				}
			}
		}
		return ret;
	}

	List<GameObject> _GetUsingItems<T>(string itemName) where T: MonoBehaviour
	{
		List<GameObject> ret = new List<GameObject>();

		List<List<BMRecycler>> targetArrays = new List<List<BMRecycler>>();
		if(itemName==null)
		{
			foreach(List<BMRecycler> item in pools.Values)
			{
				targetArrays.Add(item);
			}
		}
		else
		{
			if(Contains(itemName))
			{
				targetArrays.Add(pools[itemName.ToLower()]);
			}
		}

		foreach(List<BMRecycler> list in targetArrays)
		{
			foreach(BMRecycler recycler in list)
			{
				if(!recycler.IsPrepared && recycler.GetComponent<T>() != null)
				{
					ret.Add(recycler.gameObject);
				}
			}
		}
		return ret;
	}

	void _Abandon(BMRecycler recycler)
	{
		// ABANDONED keeps the copy away from GetItem until CoRecycle marks it PREPARED on a later
		// frame.
		recycler.State = RECYCLE_STATE.ABANDONED;
		prepareQueue.Enqueue(recycler);
		recycler.Release();
	}

	void _Clear()
	{
		foreach(string key in pools.Keys)
		{
			foreach(BMRecycler recycler in pools[key])
			{
				GameObject.Destroy(recycler.gameObject);
			}

			pools[key].Clear();
		}

		pools.Clear();
		molds.Clear();
		initialized = false;
		// Rebuilds molds from the prefabs array after the clear; molds that were loaded on demand
		// are loaded again on their next use.
		Initialize();

		Resources.UnloadUnusedAssets();
	}
}
