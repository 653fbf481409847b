/*
 * Pools PoolUnit components of type T in per-name queues, cloning registered source templates when
 * a queue runs dry. AddSource/AddSource2D must register a template before AllocateFromSource, Get
 * or Get2D can create copies of it. Get and Get2D take an idle object out and wake it; Add and
 * Add2D run OnPool and put it back, destroying it when the queue is full. The 3D path switches the
 * object off or disables its behaviours, while the 2D path leaves it active and parks it at
 * HUDGameUI.OutScreenPos. Every pooled object, clone and source is reparented under ParentFolder,
 * so it must be set before any of these calls.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class NewObjectPool<T> : MonoBehaviour where T:PoolUnit
{
	//-------------------------------------Value

	public UnityEngine.Transform ParentFolder;
	/// <summary>
	/// Static per closed type T, so when several pools of the same T awake, the last one wins.
	/// </summary>
	public static NewObjectPool<T> Instance;
	/// <summary>
	/// True toggles only the root GameObject in Get and PoolObject; false walks the hierarchy
	/// through SetTransformActiveRecursively.
	/// </summary>
	public bool AutoActive;
	
	/// <summary>
	/// Templates keyed by name; Dictionary.Add in AddSource throws on a duplicate key, so each name
	/// can be registered once until Release or ClearAll.
	/// </summary>
	private readonly Dictionary<string, T> sources = new Dictionary<string, T>();
	/// <summary>
	/// Idle instances per name; PoolObject and PoolObject2D keep each queue at or below
	/// MaxPoolLimit.
	/// </summary>
	private readonly Dictionary<string, UniqueQueue<T>> objects = new Dictionary<string, UniqueQueue<T>>();
	/// <summary>
	/// Batch size used by Get and Get2D when a queue is empty; with 0, an empty known queue is not
	/// refilled and Get returns null.
	/// </summary>
	public int NumToAllocate = 1;
	/// <summary>
	/// Checked both when allocating and when returning: with a limit of 25 and 25 idle objects, the
	/// next Add destroys the returned object instead of queueing it.
	/// </summary>
	public int MaxPoolLimit = 25;
	
	//-------------------------------------Value
	public static bool IsDebugMsg = false;
	/// <summary>
	/// When set, the recursive walk stores the first descendant named "Blob" on the PoolUnit.
	/// </summary>
	public static bool isNPCPool=false;
	public NewObjectPool(){}
	
	/// <summary>
	/// Shared scratch lists, one set per closed type T; GetComponents and GetComponentsInChildren
	/// refill them on every call, so their contents only hold for the current call.
	/// </summary>
	static List<GameSFX> tmpSFXList = new List<GameSFX>();

	static List<Animation> tmpAniList = new List<Animation> (16);
	static List<MonoBehaviour> tmpComponentList = new List<MonoBehaviour> (16);
	//-------------------------------------Function
	void OnDestroy() { MRelease.ClearAllObjectPoint(this); }

	/// <summary>
	/// Subclasses that override this should call the base so Instance and ParentFolder are still
	/// set; without the main controller, ParentFolder keeps its inspector value.
	/// </summary>
	protected virtual void Awake()
    {
		Instance = this;
        if (TELRIRELMainController.Instance != null)
        {
			ParentFolder = TELRIRELMainController.Instance.PoolCollecter.transform;
        }
    }

	//prefabobjName => 用prefab 名稱 去創造
	//source => 生成的新Obj 可以被其他遊戲指定為 source 用來clone創造其他同樣的pool

    public void Allocate2D(UnityEngine.Object prefabobj, int number)
    {
        // The prefab's name is the key, so two prefabs with the same name share one queue.
        string objName = prefabobj.name;

        //Init
        if (!objects.ContainsKey(objName))
        {
            objects.Add(objName, new UniqueQueue<T>());
        }

        for (int _i = 0; _i < number; _i++)
        {
            // GetPoolCount grows by one for each object PoolObject2D queues, so the loop stops as
            // soon as the queue reaches the limit.
            if (this.MaxPoolLimit <= this.GetPoolCount(objName))
                break;

            // prefabobj must be a GameObject for the cast to succeed; a fresh T is added to each
            // instance.
            T script = (UnityEngine.Object.Instantiate(prefabobj) as GameObject).AddComponent<T>();
            script.sourceName = objName;
            PoolObject2D(script, objName);
        }
    }

    public void AllocateFromSource(string objName, int number)
    {
        // Unknown names are logged and no queue entry is created for them.
        if(!IsContainsSource(objName))
        {
			DebugFight.LogError("Allocate_Drop Error: Trying to allocat :"+objName+" but is not contains in source.");
            return;
        }

        //Init
        if(!objects.ContainsKey(objName))
        {
            objects.Add(objName, new UniqueQueue<T>());
        }

        for(int _i=0;_i<number;_i++)
        {
            if(this.MaxPoolLimit <= this.GetPoolCount(objName))
				break;

            // CloneSource already sets sourceName to the key, so the next line writes the same
            // value.
            T script = CloneSource(objName);
            script.sourceName = objName;
            PoolObject(script, objName);
        }
    }
	
    public void AllocateFromSource2D(string objName, int number)
    {
        if (!IsContainsSource(objName))
        {
            DebugFight.LogError("Allocate_Drop Error: Trying to allocat :" + objName + " but is not contains in source.");
            return;
        }

        //Init
        if (!objects.ContainsKey(objName))
        {
            objects.Add(objName, new UniqueQueue<T>());
        }

        for (int _i = 0; _i < number; _i++)
        {
            if (this.MaxPoolLimit <= this.GetPoolCount(objName))
                break;

            T script = CloneSource(objName);
            script.sourceName = objName;
            PoolObject2D(script, objName);
        }
    }

	/// <summary>
	/// Returns the same condition Get uses to decide whether to allocate: the name is unknown, or
	/// its queue is empty and NumToAllocate is positive.
	/// </summary>
	public bool TEST(string prefabobjName)
	{
		if (!objects.ContainsKey(prefabobjName)||
            (objects[prefabobjName].Count==0 && NumToAllocate>0 ))
		{
			return true;
		}
		return false;
	}

	public T Get(string prefabobjName) 
    {
		T target=null;
		// An unknown name triggers allocation whatever NumToAllocate is.
		if (!objects.ContainsKey(prefabobjName) || ( objects[prefabobjName].Count <=0 && NumToAllocate>0 ) )  
        {			
			AllocateFromSource(prefabobjName, this.NumToAllocate);
			if(IsDebugMsg)
				DebugFight.Log("Pool Allocate ("+prefabobjName+") : "+this.NumToAllocate);
		}
		
		if (IsDebugMsg)
			DebugFight.Log("Get Pool (" + (objects[prefabobjName].Count - 1) + "): " + prefabobjName);
		
		//Maybe count == 0
		if (objects[prefabobjName].Count <= 0)
		{
			// Reached when allocation added nothing, for example when MaxPoolLimit is 0 or
			// NumToAllocate is 0.
			return null;
		}
		
		target = objects [prefabobjName].Dequeue ();
		if (this.AutoActive)
			target.gameObject.SetActive (true);
		else
			SetTransformActiveRecursively(target.gameObject.transform, true, target);

		// Cleared only after activation, so the object counts as pooled until it is live again.
		target.isPooled = false;
		return target;
	}

    public T Get2D(string prefabobjName, bool forced = false)
    {
        T target = null;
        if (!objects.ContainsKey(prefabobjName) || (objects[prefabobjName].Count <= 0 && NumToAllocate > 0))
        {
            AllocateFromSource2D(prefabobjName, this.NumToAllocate);
            if (IsDebugMsg)
                DebugFight.Log("Pool Allocate (" + prefabobjName + ") : " + this.NumToAllocate);
        }

        if (IsDebugMsg)
            DebugFight.Log("Get Pool (" + (objects[prefabobjName].Count - 1) + "): " + prefabobjName);

        //Maybe count == 0
        if (objects[prefabobjName].Count <= 0)
        {
            if (forced)
            {
                // Takes the first child of ParentFolder, which can be a source or an object from
                // another name's queue, and queues it under this name so the Dequeue below has
                // something to return.
                if (ParentFolder.childCount > 0)
                {
                    PoolObject2D(ParentFolder.GetChild(0).GetComponent<T>(), prefabobjName);
                }
            }
            else
            {
                return null;
            }            
        }

        target = objects[prefabobjName].Dequeue();
        // The 2D path always uses the full activation walk and ignores AutoActive.
        SetTransformActiveRecursively2D(target.transform, true);
        target.isPooled = false;
        return target;
    }
	
	public int GetPoolCount(string prefabName)
	{
		// Returns 0 for unknown names so the allocation loops can call it before the key exists.
		if(!objects.ContainsKey(prefabName))
			return 0;
		return objects[prefabName].Count;
	}
	
	public bool IsContainsSource(string key)
	{
		return sources.ContainsKey(key);
	}
	
	public void AddSource(string key, T source)
	{
		sources.Add (key, source);
		source.sourceName = key;
		// The 3D template is switched off so it stays hidden under ParentFolder, and CloneSource
		// copies that state into each clone until Get wakes it.
		NewObjectPool<T>.SetTransformActiveRecursively(source.gameObject.transform, false, source);
		source.transform.parent = ParentFolder;
        source.transform.localPosition = Vector3.zero;
        source.transform.localRotation = Quaternion.identity;
	}

    public void AddSource2D(string key, T source)
    {
        sources.Add(key, source);
		source.sourceName = key;
		// A 2D template is kept active.
		SetTransformActiveRecursively2D(source.gameObject.transform, true);
		source.transform.parent = ParentFolder;
        source.transform.localPosition = Vector3.zero;
        source.transform.localRotation = Quaternion.identity;
    }
	
	public T CloneSource(string key)
	{
		if (!sources.ContainsKey(key))
			return null;
		T target;
		T prefab = sources [key];
		target = (UnityEngine.Object.Instantiate (prefab.gameObject) as GameObject).GetComponent<T>();
        // Setting the name to the key drops the "(Clone)" suffix Instantiate adds.
        target.name = target.sourceName = key;
		target.transform.parent = ParentFolder;
        target.transform.localPosition = Vector3.zero;
        target.transform.localRotation = Quaternion.identity;
		return target;
	}
	
	public void Add(T obj)
	{
		// The object goes back under its own sourceName, so it must have been set by AddSource,
		// CloneSource or an Allocate method; a missing queue is created on demand.
		string key = obj.sourceName;
		if(!objects.ContainsKey (key))
		{			
			objects.Add(key, new UniqueQueue<T>());
		}			
		PoolObject(obj, key);
	}

    public void Add2D(T obj)
    {
        string key = obj.sourceName;
        if (!objects.ContainsKey(key))
        {
            objects.Add(key, new UniqueQueue<T>());
        }
        PoolObject2D(obj,key);
    }

    

    private void PoolObject2D(T obj, string objName)
    {
        // OnPool runs and isPooled is set before the limit check, so an overflow object is cleaned
        // up before it is destroyed.
        obj.OnPool();//pool clean first
        obj.isPooled = true;
        if (objects[objName].Count >= this.MaxPoolLimit)
        {
            UnityEngine.Object.Destroy(obj.gameObject);
            return;
        }
        if (IsDebugMsg)
            DebugFight.Log("Add Pool (" + (objects[objName].Count + 1) + "): " + objName);

        obj.transform.parent = ParentFolder;
        // 2D objects stay active and are moved off screen instead of being switched off.
        obj.transform.localPosition = HUDGameUI.OutScreenPos;
        obj.transform.localRotation = Quaternion.identity;
        objects[objName].Enqueue(obj);
    }
	
	public void ClearAll()
	{
		sources.Clear();
		objects.Clear();
		// Object.Destroy is deferred to the end of the frame, so childCount stays stable during
		// the loop; it also destroys children that never came from this pool.
		for (int i = 0; i < this.ParentFolder.childCount; i++) {
            if(this.ParentFolder.GetChild(i)!=null)
                UnityEngine.Object.Destroy(this.ParentFolder.GetChild(i).gameObject);
		}

	}
	
    private void ReleaseSources(string key)
    {
        T source;
        if(sources.TryGetValue(key, out source))
        {
            UnityEngine.Object.Destroy(source.gameObject);
            sources.Remove(key);
        }
    }
    private void ReleaseObjects(string key)
    {
        UniqueQueue<T> queue;
        if(objects.TryGetValue(key, out queue))
        {
            while(queue.Count>0)
            {
                UnityEngine.Object.Destroy(queue.Dequeue().gameObject);
            }
            objects.Remove(key);
        }
    }
    
    /// <summary>
    /// Destroys the template and the idle instances only; objects currently handed out are left
    /// alive.
    /// </summary>
    public void Release(string key)
    {
        this.ReleaseSources(key);
        this.ReleaseObjects(key);
    }

    //準備拋到物件池時會先執行這段
    private void PoolObject(T obj, string objName)
    {
		obj.OnPool();//pool clean first
		obj.isPooled = true;
		if(objects[objName].Count>= this.MaxPoolLimit)
		{
			UnityEngine.Object.Destroy(obj.gameObject);
			return;
		}
		if (IsDebugMsg)
			DebugFight.Log("Add Pool (" + (objects [objName].Count+1) + "): "+ objName);

		//將FX物件子類別直接刪除
		this.transform.GetComponentsInChildren<GameSFX>(tmpSFXList);
        for (int i = 0, max = tmpSFXList.Count; i < max; i++)
        {
			DestroyImmediate (tmpSFXList[i].gameObject);
		}

		if(this.AutoActive)
			obj.gameObject.SetActive(false);
		else
			SetTransformActiveRecursively(obj.gameObject.transform, false,obj);

		obj.transform.parent = ParentFolder;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localRotation = Quaternion.identity;
        objects[objName].Enqueue(obj);
    }

	static bool _SetTransformActiveRecursively (Transform trans, bool active, PoolUnit obj ) {
        
		// The Blob reference, once stored, makes every other descendant get its scale reset to
		// one.
		if (isNPCPool && obj.Blob==null && trans.name == "Blob"){//ugly code
			obj.Blob = trans;
		}
		if(obj.Blob!=null && obj.Blob!=trans)
			trans.localScale = Vector3.one;
		
		// SetTransformActive returns true on every path shown, so the loop visits each child once,
		// from last to first.
		if (!NewObjectPool<T>.SetTransformActive (trans, active)) { 
			return false;	
		}
		
		//不shadow leaf event 
		if (trans.childCount > 0) {
			for (int i = trans.childCount-1; i>=0; i--) {
				if (!NewObjectPool<T>._SetTransformActiveRecursively (trans.GetChild(i), active, obj)) {
					i++;
                    continue;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// The root is neither checked for Blob nor scale-reset; only its descendants pass through the
	/// private walk.
	/// </summary>
	public static bool SetTransformActiveRecursively (Transform trans, bool active, PoolUnit obj ) {
		if (!NewObjectPool<T>.SetTransformActive (trans, active)) { 
			return false;	
		}
		//不shadow leaf event 
		if (trans.childCount > 0) {
			for (int i = trans.childCount-1; i>=0; i--) {
				if (!NewObjectPool<T>._SetTransformActiveRecursively (trans.GetChild(i), active, obj)) {
					i++;
					continue;
				}
			}
		}
		return true;
	}

    /// <summary>
    /// Sets activeSelf on every node, root first and then children from index 0 upward; always
    /// returns true.
    /// </summary>
    public bool SetTransformActiveRecursively2D(Transform trans, bool active)
    {
        if (trans.gameObject.activeSelf != active)
        {
            trans.gameObject.SetActive(active);
        }

        //不shadow leaf event 
        if (trans.childCount > 0)
        {
            for (int i = 0; i < trans.childCount; i++)
            {
                if (!SetTransformActiveRecursively2D(trans.GetChild(i), active))
                {
                    i--;
                    continue;
                } 
            }
        }
        return true;
    }
	
	/// <summary>
	/// A transform with Animation components is not switched off: deactivating stops each clip and
	/// disables its MonoBehaviours other than UIPanel, so the GameObject stays active and the
	/// recursion still reaches its children. Without animations, the GameObject itself is toggled.
	/// </summary>
	private static bool SetTransformActive (Transform trans, bool active) {
        
#region Animation


        //先停
        trans.GetComponents<Animation>(tmpAniList);
        int count = tmpAniList.Count;
        //Components
        if (count > 0)
        {
            for (int j = 0; j < count; j++)
            {
                Animation ani = tmpAniList[j];
                if (!active)
                {
                    ani.Stop();
                }

                //Component list
                trans.GetComponents<MonoBehaviour>(tmpComponentList);
                for (int i = 0, max = tmpComponentList.Count; i < max; i++)
                {
                    MonoBehaviour co = tmpComponentList[i];
                    // Null entries are skipped so that a missing script cannot break the enable
                    // pass.
                    if (co == null)
                        continue;

                    Type type = co.GetType();
                    //排除特例
                    if (type == typeof(Animation)
                        || type == typeof(UIPanel))
                    {
                        continue;
                    }

                    co.enabled = active;
                }
            }
        }
        else {
            trans.gameObject.SetActive(active); 
        }

#endregion
        return true;

	}
	
	/// <summary>
	/// Takes one idle instance through Get, which also wakes it, then destroys it; this only
	/// happens when a source exists and the queue is not empty.
	/// </summary>
	public void Remove(string name) {
		if(IsContainsSource(name) && GetPoolCount(name) > 0)
			Destroy(Get(name).gameObject);
   } 
	

}
