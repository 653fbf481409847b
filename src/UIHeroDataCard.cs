/*
 * Fills a hero card UI from a Hero object. Init wires the two button callbacks and the demo and
 * team-power flags; Refresh then pushes name, star, rank, level, power and skin-hint data into the
 * labels and sprites. The star background and card art are prefab instances parented under the
 * card panel, and each refresh destroys the previous instance before loading a new one, so at most
 * one of each is kept.
 */
using UnityEngine;
using System;

public class UIHeroDataCard : MonoBehaviour 
{
	public UIPanel HeroCardPanel;
	public UIButton ShowEquipmentButton;
	public UISprite RankIcon;
	public UILabel RankValue;
	public UILabel TitleText;
	public UILabel NameText;
	public UISprite MainAttrIcon;
	public UISprite StarAmount;
	private GameObject StarBackground;
	public UILabel LevelText;
	public UILabel HeroValueText;
	public UISprite HeroCardFrame;
	public UISprite HeroCardButtom;
	
	public UIButton HeroFullCardButton;
	
	private GameObject HeroCardTexture;

	public CUIHint SkinHint;
	
	public bool m_bSkinHint = true;
	private bool m_noteampower;
	
	/// <summary>
	/// In demo mode both click callbacks are ignored and the skin hint is turned off; noteampower
	/// drops the green bonus part of the power label.
	/// </summary>
	public void Init(int depth, Action onCardClick = null, Action onEquipClick = null, bool m_bDemo = false, bool noteampower = false)
	{
		HeroCardPanel.depth = depth;
		HeroFullCardButton.onClick.Add (new EventDelegate (() => 
		                                                   {
			// The callback and demo flag are captured by the lambda, so the check happens at click
			// time with the values given to Init.
			if(onCardClick != null && !m_bDemo)
			{
				onCardClick();
			}
		}));
		
		ShowEquipmentButton.onClick.Add (new EventDelegate (() => 
		                                                    {
			if(onEquipClick != null && !m_bDemo)
			{
				onEquipClick();
			}
		}));
		
		m_noteampower = noteampower;

		if(m_bDemo)
		{
			m_bSkinHint = false;
		}
	}
	
	public void Refresh(Hero h)
	{
		TitleText.text = h.ColorNamePlus(false, false);
		NameText.text = h.Title(false);
		MainAttrIcon.spriteName = h.MainAttrIconName;

		StarAmount.spriteName = Hero.GetHeroStarSpriteName (h.m_iStar);
		SetStarAmount (h.Star);
		SetPowerLabel (h.Power, h.GetOtherAddPower ());
		
		if(LevelText != null)
		{
			LevelText.text = "Lv" + h.m_iLevel;
		}

		// The hint shows only when m_bSkinHint is on and the main player reports a skin hint for
		// this hero ID.
		SkinHint.SetActiveType(m_bSkinHint && Singleton<MainPlayer>.Instance.IsHeroSkinHint(h.m_iHeroID));

		SetStar (h.m_iStar);
		SetRank (h.m_iRank);
		ChangeCard (h);
	}
	
	public void SetStarAmount(int amount)
	{
		// Height grows by 50 per star, so 3 stars give a 150 pixel tall sprite.
		StarAmount.height = 50 * amount;
	}
	
	public void ChangeCard(Hero h)
	{
		
		if(HeroCardTexture != null){
			Destroy(HeroCardTexture);
		}
		
		// The prefab path is keyed by the skin ID; if none loads, the old texture has already been
		// destroyed and the card shows no art.
		GameObject card = (GameObject)Resources.Load("UILocal/Prefabs/HeroTexture/" + h.SkinID, typeof(GameObject));
		if(card != null)
		{
			HeroCardTexture = (GameObject)Instantiate(card);
			// Local position and scale are copied from the prefab after reparenting so the
			// instance keeps the prefab's layout inside the panel.
			HeroCardTexture.transform.parent = HeroCardPanel.transform;
			HeroCardTexture.transform.localPosition = card.transform.localPosition;
			HeroCardTexture.transform.localScale = card.transform.localScale;
		}
	}
	
	public void SetPowerLabel(int power, int addPower)
	{
		if(HeroValueText != null)
		{
			// NGUI colour tags: the caption is light, the value white, e.g. power 1200 with
			// addPower 300 gives 1200 followed by a green +300.
			HeroValueText.text = "[FFDFAD]" + Localization.Get("UI80032") + "[FFFFFF]" + power;

			if(!m_noteampower)
			{
				HeroValueText.text += "[00FF00]+" + addPower;
			}
		}
	}
	
	private void SetStar(int star)
	{
		HeroCardButtom.spriteName = Hero.GetHeroStarBackgroundName (star);
		
		if(RankIcon != null)
		{
			RankIcon.spriteName = Hero.GetHeroStarTopRightName(star);
		}
		
		string heroTexture = Hero.GetHeroStarTextureName (star);
		
		HeroCardFrame.spriteName = heroTexture;
		HeroFullCardButton.normalSprite = heroTexture;
		HeroFullCardButton.hoverSprite = heroTexture;
		HeroFullCardButton.pressedSprite = heroTexture;
		
		if(StarBackground != null)
		{
			Destroy(StarBackground);
		}
		
		// The same prefab loads for every star value; only the instance is replaced.
		GameObject star0 = (GameObject)Resources.Load("UILocal/Prefabs/Hero/white", typeof(GameObject));
		if(star0 != null)
		{
			StarBackground = (GameObject)Instantiate(star0);
			StarBackground.transform.parent = HeroCardPanel.transform;
			StarBackground.transform.localPosition = star0.transform.localPosition;
			StarBackground.transform.localScale = star0.transform.localScale;
		}

		if(RankValue != null)
		{
			// The rank label colour comes from the star tier, not the rank.
			RankValue.color = CommonData.Instance.GetColor(CommonData.Instance.GetHeroStarColorString(star));
		}
	}

	private void SetRank(int rank)
	{
		if(RankValue != null)
		{
			RankValue.text = Hero.GetHeroRankText(rank, true);
		}
	}
}
