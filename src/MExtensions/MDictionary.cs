/*
 * Maps keys to values with two parallel public lists, where Keys[i] pairs with Values[i]. Lookups
 * scan linearly with Equals and return the first match, skipping null keys. count caches
 * Keys.Count after each Add, Remove, RemoveAt and Clear, and every loop is bounded by it.
 */
namespace MExtensions {
using UnityEngine;
using System.Collections.Generic;

public class MDictionary<T,T2>
{
	public List<T> Keys;
	public List<T2> Values;	
	
	private int count;
		
	public MDictionary()
	{
		Keys = new List<T>();
		Values = new List<T2>();
	}
	
	public MDictionary(int Lenght)
	{
		Keys = new List<T>(Lenght);
		Values = new List<T2>(Lenght);
	}
	
	/// <summary>
	/// The key must be present: IndexOf gives -1 otherwise and the list indexer throws. The setter
	/// cannot add a new key.
	/// </summary>
	public T2 this[T key]
	{
		get { return Values[IndexOf(key)]; }
		set { Values[IndexOf(key)] = value; }
	}

	public int Count
	{
		get {return count;}
	}
	
	/// <summary>
	/// Duplicates are not checked; a second Add with the same key is shadowed by the first in every
	/// lookup.
	/// </summary>
	public void Add(T key,ref T2 value)
	{
		Keys.Add(key);
		Values.Add(value);
		count = Keys.Count;
		
		if (Keys.Count != Values.Count)
		{
			Debug.LogError("MDictionary Error: Keys.Count or Values.Count error! Please do not use Keys.Add() or Values.Add() or Keys.Remove() or Values.Remove()!");
		}
	}
	
	public void Remove(T key)
	{
		if (count == 0)
			return;
		
		int i = IndexOf(key);
		
		// An absent key gives -1 here, so Remove does nothing.
		if (i < 0 || i >= count)
		{
			return;
		}
		
		Keys.RemoveAt(i);
		Values.RemoveAt(i);
		
		count = Keys.Count;
		
		if (Keys.Count != Values.Count)
		{
			Debug.LogError("MDictionary Error: Keys.Count or Values.Count error! Please do not use Keys.Add() or Values.Add() or Keys.Remove() or Values.Remove()!");
		}
	}
	
	public void RemoveAt(int index)
	{
		if (count == 0 || index < 0 || index >= count)
			return;
		
		Keys.RemoveAt(index);
		Values.RemoveAt(index);
		
		count = Keys.Count;
		
		if (Keys.Count != Values.Count)
		{
			Debug.LogError("MDictionary Error: Keys.Count or Values.Count error! Please do not use Keys.Add() or Values.Add() or Keys.Remove() or Values.Remove()!");
		}
	}
	
	public void Clear()
	{
		Keys.Clear();
		Values.Clear();
		
		count = Keys.Count;
	}
	
	public bool ContainsKey(T key)
	{
		for(int i = 0; i < count; i++)
		{
			// Null keys are skipped, so a null key is never found, not even after Add.
			if (Keys[i] == null)
				continue;
			
			if (Keys[i].Equals(key))
			{
				return true;
			}
		}
		return false;
	}
	
	public bool ContainsKey(T key,out T2 outputValue)
	{
		for(int i = 0; i < count; i++)
		{
			if (Keys[i] == null)
				continue;
			
			if (Keys[i].Equals(key))
			{
				outputValue = Values[i];
				return true;
			}
		}
		outputValue = default(T2);
		return false;
	}
	
	public bool ContainsKey(T key,out int index)
	{
		for(int i = 0; i < count; i++)
		{
			if (Keys[i] == null)
				continue;
			
			if (Keys[i].Equals(key))
			{
				index = i;
				return true;
			}
		}
		index = -1;
		return false;
	}
	
	public int IndexOf(T key)
	{
		for(int i = 0; i < count; i++)
		{
			if (Keys[i] == null)
				continue;
			
			if (Keys[i].Equals(key))
			{
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Uses the index overload of ContainsKey, so an absent key yields default(T2) and false.
	/// </summary>
	public bool TryGetValue(T key, out T2 value)
	{
		int index = -1;
		if (ContainsKey(key,out index))
		{
			value = Values[index];
			return true;	
		}
		value = default(T2);
		return false;
	}
}
}
