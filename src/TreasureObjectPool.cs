using UnityEngine;

public class TreasureObjectPool : NewObjectPool<TreasureObject>
{
	void Start()
	{
		// Keeps at most 500 pooled objects and allocates one at a time. TELRIRELMainController.Instance
		// must exist by Start.
		MaxPoolLimit = 500;
		NumToAllocate = 1;
		ParentFolder = TELRIRELMainController.Instance.TreasurePool.transform;
	}
}
