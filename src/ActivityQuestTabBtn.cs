/*
 * Holds a quest tab button's linked tab, sprite, label, button, notify object and on/off sprite
 * names.
 */
using UnityEngine;

public class ActivityQuestTabBtn : MonoBehaviour {
	
	public ActivityQuestTab m_tab;
	
	public UISprite m_sprite;
	public UILabel m_label;
	public UIButton m_btn;
	
	public GameObject Notify;

	[HideInInspector] public string sprite_ON = "ID_button_p07a_1";
	
	[HideInInspector] public string sprite_OFF = "ID_button_p07a";
}
