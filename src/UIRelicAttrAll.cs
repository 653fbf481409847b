/*
 * Shows the relic attribute totals for each of the four main attributes, one label column per
 * attribute. Initialize runs one query per attribute into the shared attrDict and passes it to
 * setAttr, which fills that column. Only the strength pass writes the row titles, so the other
 * columns line up with them by position alone.
 */
using System.Collections.Generic;

public class UIRelicAttrAll : CUIWindow
{
	public UIButton backBtn;

	public UILabel title;

	public List<UILabel> m_title = new List<UILabel>();

	public List<UILabel> m_str = new List<UILabel>();

	public List<UILabel> m_dex = new List<UILabel>();

	public List<UILabel> m_int = new List<UILabel>();

	public List<UILabel> m_vit = new List<UILabel>();

	public Dictionary<ItemAttribute, int> attrDict = new Dictionary<ItemAttribute, int>();

	public override void Initialize()
	{
		this.backBtn.onClick.Add(new EventDelegate(delegate()
		{
			this.OnUndo();
		}));
		// attrDict is cleared before each query so it holds only what that query writes.
		this.attrDict.Clear();
		Singleton<MainPlayer>.Instance.relicRecord.getAllAttr(ref this.attrDict, HeroData.EMainAttr.Str);
		this.setAttr(this.m_str, true);
		this.attrDict.Clear();
		Singleton<MainPlayer>.Instance.relicRecord.getAllAttr(ref this.attrDict, HeroData.EMainAttr.Agi);
		this.setAttr(this.m_dex, false);
		this.attrDict.Clear();
		Singleton<MainPlayer>.Instance.relicRecord.getAllAttr(ref this.attrDict, HeroData.EMainAttr.Int);
		this.setAttr(this.m_int, false);
		this.attrDict.Clear();
		Singleton<MainPlayer>.Instance.relicRecord.getAllAttr(ref this.attrDict, HeroData.EMainAttr.Vit);
		this.setAttr(this.m_vit, false);
	}

	public override string GetPath()
	{
		return "UILocal/Prefabs/Relic/UIRelicAttrAll";
	}

	public override bool OnUndo()
	{
		this.OnClose();
		return true;
	}

	/// <summary>
	/// Writes attrDict into labs in enumeration order, divided by 100 with two decimals, so a
	/// stored 1250 shows as 12.50. labs, and m_title when one is true, need at least as many labels
	/// as attrDict has entries.
	/// </summary>
	private void setAttr(List<UILabel> labs, bool one = false)
	{
		int num = 0;
		foreach (KeyValuePair<ItemAttribute, int> current in this.attrDict)
		{
			labs[num].text = (current.Value / 100f).ToString("0.00");
			if (one)
			{
				this.m_title[num].text = CommonData.Instance.ItemAttrToString(current.Key);
			}
			num++;
		}
	}
}
