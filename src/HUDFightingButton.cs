/*
 * HUDButton that initializes against a parent panel and clears references on destroy.
 */
using UnityEngine;

public class HUDFightingButton : HUDButton
{
	public void Initialize( UIPanel parentPanel )
	{
		Init( parentPanel, true, true );
	}

	protected override void OnDestroy()
	{
		Destroy();
		EnablingCtrl = null;
        MRelease.ClearAllObjectPoint(this);
    }
}
