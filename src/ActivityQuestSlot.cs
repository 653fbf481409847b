/*
 * Holds a quest row's inspector-assigned references: content and value labels, a button with its
 * sprite and label, VIP widgets, item slots and an item prefab, with no logic of its own.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActivityQuestSlot : MonoBehaviour {


	public GameObject 	showgo;
	public UIGrid 		m_grid;

	public UILabel 		m_content;
	public UILabel 		m_value;
	
	public UIButton 	m_btn;
	public UISprite 	m_btnSprite;
	public UILabel 		m_btnLabel;
	public UILabel notBtnLabel;
	
	public ActivityQuest m_quest;
	
	public UILabel Vip;
	public UIButton VipChargeBtn;
	public UILabel VipChargelb;
	
	/// <summary>
	/// Starts as an empty list, so it is never null before any slots are added.
	/// </summary>
	public List<ItemSlot> m_itemSoltList = new List<ItemSlot>();
	public GameObject 	  itemPrefab;
	
	/// <summary>
	/// The three-argument Color constructor leaves alpha at 1.
	/// </summary>
	[HideInInspector] public Color 	m_closeColor = new Color(0, (float)1.0, (float)0.09019608);
	[HideInInspector] public Color 	m_notFullTargetColor = new Color(0, (float)0.91764706, 1);
	[HideInInspector] public string getBtnSprite = "ID_button_p01";
	[HideInInspector] public string goBtnSprite = "ID_button_p03";
}
