/*
 * Pools components in three parallel lists indexed together: the component, a free flag per slot,
 * and the GameObject instance ID per slot. Slots are only appended or cleared all at once.
 * GetObject hands out the first free slot. ReturnToPool and AddNew mark a slot free again and
 * reparent it under poolParent. Objects the pool does not know are passed to the callback given at
 * construction. count rises on each return and falls on each hand-out, while totalCount follows
 * the number of slots.
 */
using UnityEngine;
using System.Collections.Generic;


//==================================================================
// 物件回收池
//==================================================================
public class SimplePool<T> where T : MonoBehaviour
{
	/// <summary>
	/// Static fields are per closed generic type, so there is one Instance per T, and the most
	/// recently constructed pool replaces it.
	/// </summary>
	public static SimplePool<T> Instance;

	protected System.Action<T> addOutOfRangeAction;
	public GameObject poolParent;
	protected int count;
	protected int totalCount;

	// 物件池清單
	protected List<T> list = new List<T>();
	protected List<int> listInstance = new List<int>();
	protected List<bool> listCheck = new List<bool>();

	// 建構元
	public SimplePool(int initMemAlloc, GameObject PoolParent, System.Action<T> AddOutOfRangeAction)
	{
		Instance = this;
		totalCount = count = 0;
		// The +1 only sets capacity; all three lists start empty.
		list = new List<T>(initMemAlloc + 1);
		listCheck = new List<bool> (initMemAlloc + 1);
		listInstance = new List<int>(initMemAlloc + 1);
		poolParent = PoolParent;
		addOutOfRangeAction = AddOutOfRangeAction;
	}

	// 池中物件數量
	public int Count
	{
		get { return count; }
	}

	// 池中物件總數量
	public int TotalCount
	{
		get { return totalCount; }
	}


	// 新增物件池
	public void AddNew(T obj)
	{
		if (obj == null || obj.gameObject == null)
			return;

		int index = IndexOf(obj);
		// 池子裡沒有則新增一個
		if (index == -1)
		{
			list.Add(obj);
			// A newly added object starts out free, and count rises with it.
			listCheck.Add(true);
			listInstance.Add(obj.gameObject.GetInstanceID());
			// Only the first registration resets the local position and rotation. A later return
			// through ReturnToPool(index) only reparents.
			obj.transform.parent = poolParent.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;
			count++;
			totalCount = list.Count;
		}
		// 已在池中則回收
		else
		{
			ReturnToPool(index);
		}
	}

	//回收物件到池子裡
	protected virtual void ReturnToPool(int index)
	{
		listCheck[index] = true;
		count++;
		list[index].transform.parent = poolParent.transform;
	}

	//回收物件到池子裡
	public virtual void ReturnToPool(T obj)
	{
		if (obj == null || obj.gameObject == null)
			return;

		int index = IndexOf(obj);
		if (index != -1)
		{
			ReturnToPool(index);
		}
		else
		{
			this.addOutOfRangeAction(obj);
		}
	}

	// 索引
	public int IndexOf(T obj)
	{
		if (obj == null || obj.gameObject == null)
			return -1;

		int id = obj.gameObject.GetInstanceID();
		// This is a linear search by GameObject instance ID, so lookup cost grows with the pool
		// size.
		for (int i = 0, icnt = listInstance.Count; i < icnt; i++)
		{
			if (listInstance[i] == id)
				return i;
		}
		return -1;
	}

	// 取得物件
	public virtual T GetObject()
	{
		// Returns the lowest-index free slot. When every slot is in use the result is null; the
		// pool does not grow by itself.
		int index = this.GetPooledIndex();
		if (index != -1)
		{
			count--;
			listCheck[index] = false;
			return list[index];
		}
		return null;
	}

	// 取得池中閒置的物件
	protected int GetPooledIndex()
	{
		for (int i = 0, icnt = listCheck.Count; i < icnt; i++)
		{
			if (listCheck[i])
				return i;
		}
		return -1;
	}

	// 清除所有池中物件
	public void ClearAll()
	{
		for (int i = 0, icnt = list.Count; i < icnt; i++)
		{
			if (list[i] != null && list[i].gameObject != null)
				Object.Destroy(list[i].gameObject);
		}
		list.Clear();
		listCheck.Clear();
		listInstance.Clear();
		count = totalCount = list.Count;
	}

	// 複製物件進池中
	public void CloneToPool(int count, Object _object)
	{
		for (int i = 0; i < count; i++)
		{
			// _object must be a GameObject for the cast. Each clone gets a new T component and is
			// registered as free.
			T temp = (Object.Instantiate(_object) as GameObject).AddComponent<T>();
			this.AddNew(temp);
		}
	}
}
