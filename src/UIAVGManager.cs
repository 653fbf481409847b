/*
 * Runs as a singleton that owns one UIAVG instance under the UI root. It creates the instance on
 * the first Init or GetAVG call. When destroyed, it destroys that instance, unloads unused assets
 * and forces a garbage collection.
 */
using UnityEngine;
using System;
using System.Runtime.CompilerServices;

public class UIAVGManager : Singleton<UIAVGManager>
{
    GameObject _avg;

    public void Init()
    {
        if (_avg == null)
        {
            _avg = NGUITools.AddChild(Singleton<CUIManager>.Instance.UIRoot, Resources.Load("UILocal/Prefabs/UIAVG") as GameObject);
        }
    }

	
	/// <summary>
	/// Recreates the instance if it has been destroyed, because Unity's null check is true for
	/// destroyed objects.
	/// </summary>
	public UIAVG GetAVG()
    {
		if (_avg == null)
        {
			_avg = NGUITools.AddChild(Singleton<CUIManager>.Instance.UIRoot, Resources.Load("UILocal/Prefabs/UIAVG") as GameObject);
        }

		return _avg.GetComponent<UIAVG>();
    }

    public void UseDestroy()
    {
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Destroys the dialogue object along with the manager, then unloads unused resources and
    /// forces a collection.
    /// </summary>
    void OnDestroy()
    {        
        Destroy(_avg);
        MRelease.ClearAllObjectPoint(this);
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }
}
