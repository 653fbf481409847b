/*
 * Stores a transform snapshot for each id. ids and datas are parallel lists matched by index, and
 * a missing id yields a default Data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WingParameter : MonoBehaviour
{
	[Serializable]
	public struct Data
	{
		public Data(GameObject source)
		{
			// A null source still gives an identity rotation and unit scale. The parent's name is
			// stored in lower case.
			if (source == null)
			{
				parentName = string.Empty;
				localPosition = Vector3.zero;
				localRotation = Quaternion.identity;
				localScale = Vector3.one;
			}
			else
			{
				parentName = source.transform.parent != null ? source.transform.parent.name.ToLower() : string.Empty;
				localPosition = source.transform.localPosition;
				localRotation = source.transform.localRotation;
				localScale = source.transform.localScale;
			}
		}
		public string parentName;
		public Vector3 localPosition;
		public Quaternion localRotation;
		public Vector3 localScale;
	}
	public List<int> ids = new List<int>();
	public List<Data> datas = new List<Data>();

	int GetIndex(int id)
	{
		// Searching from the end means the last duplicate id wins.
		for (int i = ids.Count - 1; i >= 0; i--)
		{
			if (ids[i] == id)
			{
				return i;
			}
		}
		return -1;
	}
	public Data GetData(int id)
	{
		int index = GetIndex(id);
		if (index >= 0)
		{
			return datas[index];
		}
		// A default Data has a null name, zero scale and an all-zero rotation.
		return new Data();
	}
}
