/*
 * Fills a hero introduction window from one Hero. It sets up the data card, shows where the hero's
 * soul item can be obtained, sizes the attribute star bars, and sets skill icons whose press shows
 * a tip. It also wraps the hero's ability texts into one label. Skill tips sit on a panel placed
 * above the card's depth.
 */
using UnityEngine;

public class UIHeroIntro : CUIWindow
{
	public UIHeroDataCard HeroCardUI;
	public UIHeroApproach HeroApproach;
	public UISprite[] AttrStars;
	public UIButton[] SkillButtons;
	public UISprite[] SkillIcons;
	public UIPanel SkillTipPanel;
	public UILabel[] SkillTips;
	public UILabel AbilityText;

	public void Init(Hero h)
	{
		HeroCardUI.Init(Depth + 1);
		HeroCardUI.Refresh(h);
		HeroCardUI.m_bSkinHint = false;

		// 获得物品
		int soulItemID = h.m_HeroData.m_iSoulItemID;
		// A per-hero entry in CommonData.GetHeroItem overrides the soul item ID from the hero
		// data. Hide is handed to the approach widget as its callback.
		if (CommonData.Instance.GetHeroItem.ContainsKey(h.m_iHeroID))
			soulItemID = CommonData.Instance.GetHeroItem[h.m_iHeroID];
		HeroApproach.Init(new Item(soulItemID, 1), Hide);

		// 加载星级
		for (int i=0;i < AttrStars.Length; ++i)
		{
			var sprite = AttrStars[i];
			// Each bar is 52 pixels per star from the table, default 1; a table value of 3 gives
			// width 156.
			sprite.width = 52 * CommonData.Instance.mHeroAttrStarTable.GetValue<int>(h.m_iHeroID, i, "HeroAttrStar", 1);
		}

		// 技能信息
		for (int i=0;i < SkillTips.Length; ++i)
		{
			int id = 0;
			// Tip slots beyond the hero's skill count still get a tip text, using skill ID 0 and
			// position i+1.
			if (i < h.m_HeroData.m_iSkillID.Length)
				id = h.m_HeroData.m_iSkillID[i];
			// Tips start hidden; the press handlers bound in SetSkillIcon show and hide them.
			SkillTips[i].gameObject.SetActiveSafe(false);
			SkillTips[i].text = CommonData.Instance.GetHeroSkillTip(h, i + 1, id);
			var obj = SkillTips[i].transform.Find("Sprite").GetComponent<UISprite>();
			// The tip's background child named "Sprite" is sized from the label height after the
			// text is set, plus 60 pixels of padding.
			obj.height = SkillTips[i].height + 60;
		}

		// 加载技能图标
		GameObject obj1 = Resources.Load("UILocal/Atlas/" + CommonData.Instance.mHeroTable.GetValue<string>(h.m_iHeroID, "HeroDataSkillAtlas"), typeof(GameObject)) as GameObject;
		UIAtlas atlas = obj1.GetComponent<UIAtlas>();
		for (int i=0;i < h.m_HeroData.m_iSkillID.Length; ++i)
			SetSkillIcon(i, h, atlas);

		// 加载属性
		AbilityText.ProcessText();
		string str = Localization.Get("UI80120");
		AbilityText.UpdateNGUIText();
		// The printed height of the header alone is the baseline for detecting a wrap.
		float height = NGUIText.CalculatePrintedSize(str).y;
		// Walks columns HeroAB1, HeroAB2 and so on until the table lacks the next label; empty
		// entries for this hero are skipped.
		for (int i = 1; CommonData.Instance.mHeroAbilityTable.HasLabel("HeroAB" + i) ; ++i)
		{
			string key = CommonData.Instance.mHeroAbilityTable.GetValue<string>(h.m_iHeroID, "HeroAB" + i);
			if (string.IsNullOrEmpty(key))
				continue;
			string value = Localization.Get(key);
			AbilityText.UpdateNGUIText();
			Vector2 tmp = NGUIText.CalculatePrintedSize(str + value);
			// A taller result means appending this value wrapped the text, so a line break goes in
			// before it and the new height becomes the baseline. Example: header plus two
			// abilities fit one line, the third would wrap, so it starts a new line.
			if (tmp.y > height)
			{
				height = tmp.y;
				str += "\n";
			}
			str += value;
			str += "  ";
		}
		AbilityText.text = str;
	}

	void SetSkillIcon(int index, Hero h, UIAtlas atlas)
	{
		// The index must be within the hero's skill list; icons and buttons past their array
		// lengths are skipped.
		int skillID = h.m_HeroData.m_iSkillID[index];
		if (index < SkillIcons.Length)
		{
			SkillIcons[index].atlas = atlas;
			SkillIcons[index].spriteName = CommonData.Instance.mSkillTable.GetValue<string>(skillID, "SkillIcon");
		}
		if (index < SkillButtons.Length)
		{
			SkillButtons[index].onPress.Add(new EventDelegate(() =>
			{
				if (index < SkillTips.Length)
					SkillTips[index].gameObject.SetActiveSafe(true);
			}));
			SkillButtons[index].onPressOut.Add(new EventDelegate(() =>
			{
				if (index < SkillTips.Length)
					SkillTips[index].gameObject.SetActiveSafe(false);
			}));
		}

	}

	public override void Initialize()
	{
		// The tip panel sits one level above the hero card, which was given Depth + 1.
		SkillTipPanel.depth = Depth + 2;
	}

    public override string GetPath()
    {
        return "UILocal/Prefabs/UIHeroIntro";
    }

	public override bool OnUndo()
	{
		// Back/undo closes the window and reports the action as handled.
		OnClose();
		return true;
	}

}
