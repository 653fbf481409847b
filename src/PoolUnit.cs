using UnityEngine;

/// <summary>
/// sourceName, not the GameObject name, keys the pool.
/// </summary>
public class PoolUnit : MonoBehaviour
{
	public bool isPooled { get; set; }
	
	// this virtual function is to give prefabs a method to clean themselves up when they are pooled.
	public virtual void OnPool()
	{
	}
	

	
	// name to use as the key for the pool
	public string sourceName;
	public Transform Blob;
}
