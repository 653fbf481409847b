/*
 * Pooled holder for one HP bar and one radar marker. Initialize adds HUDHPBar and HUDTargetRadar2
 * to the given parent and registers both with a HUDScreen. Register registers them again and sets
 * their screen. OnPool disables both and clears the bar texture's owner.
 */
using UnityEngine;

public class HUDPoolObject:PoolUnit
{
	public HUDHPBar HUDHPBarPosControl;
	
	public HUDTargetRadar2 HUDRadarPosControl;
	
	
	public void Initialize(GameObject parent, HUDScreen hudscreen)
	{
		HUDHPBarPosControl = parent.AddComponent<HUDHPBar>();
		
		HUDRadarPosControl = parent.AddComponent<HUDTargetRadar2>();
		
		
		
		// Same call as in Register except that the last flag is false.
		hudscreen.RegisterHPBar(null, HUDHPBarPosControl, string.Empty, false, false);
		hudscreen.RegisterRadar(HUDRadarPosControl);
	}
	
	public void Register(HUDScreen hudscreen)
	{
		hudscreen.RegisterHPBar(null, HUDHPBarPosControl, string.Empty, false ,true);
		HUDHPBarPosControl.SetHUDScreen(hudscreen);
		
		hudscreen.RegisterRadar(HUDRadarPosControl);
		HUDRadarPosControl.SetHUDScreen(hudscreen);
	}
	
	/// <summary>
	/// Each part is checked for null because OnPool may run on an instance that was never
	/// initialized.
	/// </summary>
	public override void OnPool()
	{
		if(HUDHPBarPosControl != null)
		{
			HUDHPBarPosControl.Disable();
			HUDHPBarPosControl.DestoryName();
			
			if(HUDHPBarPosControl._hpBarTexture != null)
			{
				HUDHPBarPosControl._hpBarTexture.Owner = null;
			}
		}
		
		if(HUDRadarPosControl != null)
		{
			HUDRadarPosControl.Disable();
		}
	}
	
	public void Toggle(bool toggle)
	{
		if(HUDHPBarPosControl != null)
		{
			HUDHPBarPosControl.ShowBar(toggle, false);
		}
		
		if(HUDRadarPosControl != null)
		{
			HUDRadarPosControl.ToggleRadar(toggle);
		}
	}
	
	
	public void AddSubName(string Name, HUDScreen hudscreen)
	{
		hudscreen.UpdateSubName(HUDHPBarPosControl, Name);
	}
	
	void OnDestroy()
	{
        MRelease.ClearAllObjectPoint(this);
	}

	/// <summary>
	/// Skips the position update while the bar is hidden.
	/// </summary>
	public void UpdateHPBarPosition()
	{
		if(HUDHPBarPosControl != null && HUDHPBarPosControl.isShowBar)
		{
			HUDHPBarPosControl.UpdateHPBarTexturePosition();
		}
	}
	
	public void UpdateHPBarPositionMainPC()
	{
		//判斷是否顯示
		if(HUDHPBarPosControl != null && HUDHPBarPosControl.isShowBar)
		{
			HUDHPBarPosControl.UpdateHPBarTexturePositionMainPC();
		}
	}
}
