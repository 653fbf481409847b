/*
 * Plays a UI sound when the UIButton on the same object fires the chosen trigger. Awake registers
 * one EventDelegate on the onClick, onPress or onPressOut list, and Update re-registers it
 * whenever it is missing. OnSound picks the enable or disable clip according to isActive.
 */
using UnityEngine;
public class UICheckBoxSoundPlayer : MonoBehaviour 
{	
	public enum Trigger
	{
		OnClick,
		OnPress,
		OnPressOut
	}
	/// <summary>
	/// Selects which clip OnSound plays.
	/// </summary>
	public bool isActive = true;
	public Trigger trigger;
	public string enableClipName = "UI_agree";
	public string disableClipName = "UI_cancel";

	private UIButton button;
	private EventDelegate soundEvent;

	private void Awake()
	{
		button = gameObject.GetComponent<UIButton>();
		// Without a UIButton no delegate is created, so Update does nothing.
		if(button != null)
		{
			soundEvent = new EventDelegate(OnSound);

			switch(trigger)
			{
				case Trigger.OnClick:		button.onClick.Add(soundEvent); break;
				case Trigger.OnPress:		button.onPress.Add(soundEvent); break;
				case Trigger.OnPressOut:	button.onPressOut.Add(soundEvent); break;
			}
		}
	}

	void Update()
	{
		// Re-adds the sound handler whenever it is missing from its trigger list, for example after another
		// script calls onClick.Clear().
		if(soundEvent != null)
		{
			switch(trigger)
			{
				case Trigger.OnClick:		if(! button.onClick.Contains(soundEvent)) button.onClick.Add(soundEvent); break;
				case Trigger.OnPress:		if(! button.onPress.Contains(soundEvent)) button.onPress.Add(soundEvent); break;
				case Trigger.OnPressOut:	if(! button.onPressOut.Contains(soundEvent)) button.onPressOut.Add(soundEvent); break;
			}
		}
	}
	
	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
		
	}

	private void OnSound()
	{	
		// Playing a clip returns at once. Only an empty clip name falls through to flip isActive.
		if(enabled)
		{
			if(isActive)
			{
				if(enableClipName != string.Empty)
				{
					Singleton<GameSoundManager>.Instance.PlaySoundUI(enableClipName);
					return;
				}

			}else if(disableClipName != string.Empty)
			{
				Singleton<GameSoundManager>.Instance.PlaySoundUI(disableClipName);
				return;
			}
			isActive = !isActive;
		}
	}
}
