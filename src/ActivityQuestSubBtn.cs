/*
 * Holds a quest sub-button's sprite, label, button, linked sub, notify object and on/off sprite
 * names.
 */
using UnityEngine;

public class ActivityQuestSubBtn : MonoBehaviour {
	
	public UISprite m_sprite;
	public UILabel m_label;
	public UIButton m_btn;
	
	public ActivityQuestSub m_sub;
	
	public GameObject Notify;
	
	[HideInInspector] public string spriteON = "ID_button_p08a_1";
	
	[HideInInspector] public string spriteOFF = "ID_button_p08a";
}
