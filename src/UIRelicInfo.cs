/*
 * Popup showing one relic's level, star break level, stars and attributes. Its buttons hand the
 * relic to the relic window's level, star or rank upgrade and then close. init takes the relic
 * from the player's relic record by id, so every value except Dattr comes from the record entry
 * rather than from the passed object.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIRelicInfo : CUIWindow
{
	public UIRelicSlot m_uirelicSlot;

	public UILabel relicName;

	public UILabel Level;

	public UILabel StarBreakLv;

	public UISprite Star;

	public UIButton lvUPBtn;

	public UIButton StarUPBtn;

	public UIButton RankUPBtn;

	public UILabel attr;

	public UIRelic m_uiRelic;

	public UIButton closeBtn;

	public UILabel Dattr;

	private Relic m_relic;

	public override void Initialize()
	{
		this.lvUPBtn.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.LvUP)));
		this.StarUPBtn.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.StarUP)));
		this.RankUPBtn.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.RankUP)));
		this.closeBtn.onClick.Add(new EventDelegate(delegate()
		{
			this.OnUndo();
		}));
	}

	public void init(Relic r)
	{
		// Every later step reads m_relic, so r is used only for its id and for Dattr.
		this.m_relic = Singleton<MainPlayer>.Instance.relicRecord.record[r.id];
		this.m_uirelicSlot.Init(this.m_relic);
		this.relicName.text = this.m_relic.RelicName;
		this.Level.text = "+" + this.m_relic.level;
		this.StarBreakLv.text = string.Format(Localization.Get("UI290023"), this.m_relic.starBreakLv);
		// The star sprite widens by 46 per star, so 3 stars give 138.
		this.Star.width = 46 * this.m_relic.StarCount;
		Dictionary<ItemAttribute, int> dictionary = new Dictionary<ItemAttribute, int>();
		Singleton<MainPlayer>.Instance.relicRecord.getRelicAttr(ref dictionary, this.m_relic, HeroData.EMainAttr.None, false);
		this.attr.text = Singleton<MainPlayer>.Instance.relicRecord.getAttrString(dictionary, true);
		this.Dattr.text = r.DattrString();
	}

	private void LvUP()
	{
		// m_uiRelic must be set by the opener before any button is pressed.
		this.m_uiRelic.onLv(this.m_relic);
		this.OnUndo();
	}

	private void StarUP()
	{
		this.m_uiRelic.onStar(this.m_relic);
		this.OnUndo();
	}

	private void RankUP()
	{
		this.m_uiRelic.onRank(this.m_relic);
		this.OnUndo();
	}

	public override string GetPath()
	{
		return "UILocal/Prefabs/Relic/UIRelicInfo";
	}

	public override bool OnUndo()
	{
		this.OnClose();
		return true;
	}
}
