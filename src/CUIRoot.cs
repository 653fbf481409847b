/*
 * When the attached UIRoot uses Constrained scaling, Start sets its manual height from
 * CUIManager's screen height; OnDestroy passes the component to MRelease.ClearAllObjectPoint.
 */
using UnityEngine;

public class CUIRoot : MonoBehaviour {

	public CUIRoot()
	{

	}

	void Start ()
    {
        UIRoot uiRoot = GetComponent<UIRoot>();

        if (uiRoot != null)
        {
            if (uiRoot.scalingStyle == UIRoot.Scaling.Constrained)
            {
                uiRoot.manualHeight = Singleton<CUIManager>.Instance.GetScreenHeight();
            }
        }
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
