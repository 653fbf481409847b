/*
 * Shows a stamp's before and after level: the two level numbers, the attribute bonuses at each
 * level and the icon at each. Init maps the stamp id to a column of the mGrowStampMain table to
 * find an effect id and an icon for a level. getAttr reads that effect's stat values from
 * mGrowStampEffect, and getAttrString turns the positive ones into colored label text. Initialize
 * wires the button to OnUndo, which runs onOK before OnClose.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIGrowingStsmpLevelUp : CUIWindow {
	public UISprite oldSP;
	public UISprite newSP;
	public UILabel oldLvLb;
	public UILabel newLvLb;
	public UILabel oldLb;
	public UILabel newLb;
	public UIButton Btn;
	public System.Action onOK;
	public override void Initialize ()
	{
		Btn.onClick.Add (new EventDelegate (() => {
			OnUndo();
		}));
	}
	/// <summary>
	/// oldLevel and newLevel are table row keys; each one goes through effect id, attribute
	/// dictionary and text in turn, so both labels follow the same format.
	/// </summary>
	public void Init(int id, int oldLevel, int newLevel)
	{
		oldLvLb.text = oldLevel.ToString ();
		newLvLb.text = newLevel.ToString ();

		oldLb.text = getAttrString (getAttr (getEffectID (id, oldLevel)));
		// Each attribute line ends in a newline, and dropping the last character removes only that
		// trailing one; with no positive attributes the text is empty and is left as is.
		if (oldLb.text.Length > 0)
			oldLb.text = oldLb.text.Substring (0, oldLb.text.Length - 1);
		newLb.text = getAttrString (getAttr (getEffectID (id, newLevel)));
		if (newLb.text.Length > 0)
			newLb.text = newLb.text.Substring (0, newLb.text.Length - 1);

		oldSP.spriteName = getIconName (id, oldLevel);
		newSP.spriteName = getIconName (id, newLevel);
	}
	public override string GetPath ()
	{
		return "UILocal/Prefabs/GrowingStamp/UIGrowingStsmpLevelUp";
	}

	/// <summary>
	/// Button click and undo both end here; onOK runs first, then OnClose, and the result is always
	/// true.
	/// </summary>
	public override bool OnUndo()
	{
		if(onOK != null)
			onOK();
		OnClose();
		return true;
	}

	/// <summary>
	/// Keeps dictionary order and skips zero or negative values, so a level whose effect has no
	/// bonuses yields an empty string.
	/// </summary>
	string getAttrString(Dictionary<ItemAttribute,int> attrDict)
	{
		var str = string.Empty;
		foreach(var pair in attrDict)
		{
			if (pair.Value > 0)
				str += _attrString (CommonData.Instance.ItemAttrToString (pair.Key), pair.Value);
		}
		return str;
	}

	/// <summary>
	/// Values are stored in hundredths: v = 1250 becomes 12.5. The bracketed hex codes switch the
	/// label color before the key and again before the value, and each entry ends with a newline.
	/// </summary>
	string _attrString(string key, int v)
	{
		var str = string.Empty;
		var val = (float)v /100.0f;
		str += "[FFE300]" + key + "[FFFFFF]" + val.ToString();
		str += "\n";
		return str;
	}

	/// <summary>
	/// id is cast to BuildID and picks one of four effect columns (A to D), read at the row for
	/// level; any other id returns 0, which getAttr treats as no effect.
	/// </summary>
	int getEffectID(int id, int level)
	{
		switch ((GrowingStampRecord.BuildID)id)
		{
		case GrowingStampRecord.BuildID.StrBuild:
			return CommonData.Instance.mGrowStampMain.GetValue<int>(level, "effect_id_A");
		case GrowingStampRecord.BuildID.DexBuild:
			return CommonData.Instance.mGrowStampMain.GetValue<int>(level, "effect_id_B");
		case GrowingStampRecord.BuildID.IntBuild:
			return CommonData.Instance.mGrowStampMain.GetValue<int>(level, "effect_id_C");
		case GrowingStampRecord.BuildID.VitBuild:
			return CommonData.Instance.mGrowStampMain.GetValue<int>(level, "effect_id_D");
		}
		return 0;
	}

	/// <summary>
	/// Returns an empty dictionary when eid is 0. Otherwise it steps i from 1 to 27 and casts each
	/// to ItemAttribute; each matching case reads that stat's column at row eid and adds it, and
	/// values with no case are skipped.
	/// </summary>
	Dictionary<ItemAttribute, int> getAttr(int eid)
	{
		var ret = new Dictionary<ItemAttribute, int>();
		if (eid != 0)
		{
			int v = 0;
			// The bound 28 is fixed here, so an attribute whose enum value is 28 or more is never
			// read, even if it has a case.
			for (int i = 1, j = 28; i < j; ++i)
			{
				switch((ItemAttribute)i)
				{
				case ItemAttribute.Str:
					v = CommonData.Instance.mGrowStampEffect.GetValue<int>(eid, "DragonSTR");
					ret.Add(ItemAttribute.Str, v);
					break;
				case ItemAttribute.Dex:
					v = CommonData.Instance.mGrowStampEffect.GetValue<int>(eid, "DragonDEX");
					ret.Add(ItemAttribute.Dex, v);
					break;
				case ItemAttribute.Int:
					v = CommonData.Instance.mGrowStampEffect.GetValue<int>(eid, "DragonINT");
					ret.Add(ItemAttribute.Int, v);
					break;
				case ItemAttribute.Vit:
					v = CommonData.Instance.mGrowStampEffect.GetValue<int>(eid, "DragonVIT");
					ret.Add(ItemAttribute.Vit, v);
					break;
				case ItemAttribute.HP:
					v = CommonData.Instance.mGrowStampEffect.GetValue<int>(eid, "DragonHP");
					ret.Add(ItemAttribute.HP, v);
					break;
				case ItemAttribute.MP:
					v = CommonData.Instance.mGrowStampEffect.GetValue<int>(eid, "DragonMana");
					ret.Add(ItemAttribute.MP, v);
					break;
				case ItemAttribute.AD:
					v = CommonData.Instance.mGrowStampEffect.GetValue<int>(eid, "DragonAD");
					ret.Add(ItemAttribute.AD, v);
					break;
				case ItemAttribute.AR:
					v = CommonData.Instance.mGrowStampEffect.GetValue<int>(eid, "DragonAR");
					ret.Add(ItemAttribute.AR, v);
					break;
				case ItemAttribute.AD_Penetrate:
					v = CommonData.Instance.mGrowStampEffect.GetValue<int>(eid, "DragonArP");
					ret.Add(ItemAttribute.AD_Penetrate, v);
					break;
				case ItemAttribute.AD_Crit_Damage:
					v = CommonData.Instance.mGrowStampEffect.GetValue<int>(eid, "DragonADCriD");
					ret.Add(ItemAttribute.AD_Crit_Damage, v);
					break;
				case ItemAttribute.AP:
					v = CommonData.Instance.mGrowStampEffect.GetValue<int>(eid, "DragonAP");
					ret.Add(ItemAttribute.AP, v);
					break;
				case ItemAttribute.MR:
					v = CommonData.Instance.mGrowStampEffect.GetValue<int>(eid, "DragonMR");
					ret.Add(ItemAttribute.MR, v);
					break;
				case ItemAttribute.AP_Penetrate:
					v = CommonData.Instance.mGrowStampEffect.GetValue<int>(eid, "DragonMP");
					ret.Add(ItemAttribute.AP_Penetrate, v);
					break;
				case ItemAttribute.AP_Crit_Damage:
					v = CommonData.Instance.mGrowStampEffect.GetValue<int>(eid, "DragonAPCriD");
					ret.Add(ItemAttribute.AP_Crit_Damage, v);
					break;
				case ItemAttribute.Crit:
					v = CommonData.Instance.mGrowStampEffect.GetValue<int>(eid, "DragonCri");
					ret.Add(ItemAttribute.Crit, v);
					break;
				case ItemAttribute.HP_Restore:
					v = CommonData.Instance.mGrowStampEffect.GetValue<int>(eid, "DragonHPR");
					ret.Add(ItemAttribute.HP_Restore, v);
					break;
				case ItemAttribute.MP_Restore:
					v = CommonData.Instance.mGrowStampEffect.GetValue<int>(eid, "DragonManaR");
					ret.Add(ItemAttribute.MP_Restore, v);
					break;
				case ItemAttribute.Buff_Heal:
					v = CommonData.Instance.mGrowStampEffect.GetValue<int>(eid, "DragonBH");
					ret.Add(ItemAttribute.Buff_Heal, v);
					break;
				case ItemAttribute.AD_Life_Steal:
					v = CommonData.Instance.mGrowStampEffect.GetValue<int>(eid, "DragonADLifeSteal");
					ret.Add(ItemAttribute.AD_Life_Steal, v);
					break;
				case ItemAttribute.AP_Life_Steal:
					v = CommonData.Instance.mGrowStampEffect.GetValue<int>(eid, "DragonAPLifeSteal");
					ret.Add(ItemAttribute.AP_Life_Steal, v);
					break;
				case ItemAttribute.AS:
					v = CommonData.Instance.mGrowStampEffect.GetValue<int>(eid, "DragonAS");
					ret.Add(ItemAttribute.AS, v);
					break;
				case ItemAttribute.RR:
					v = CommonData.Instance.mGrowStampEffect.GetValue<int>(eid, "DragonRR");
					ret.Add(ItemAttribute.RR, v);
					break;
				case ItemAttribute.CD_Reduce:
					v = CommonData.Instance.mGrowStampEffect.GetValue<int>(eid, "DragonCDR");
					ret.Add(ItemAttribute.CD_Reduce, v);
					break;
				case ItemAttribute.R_HP_Per_Kill:
					v = CommonData.Instance.mGrowStampEffect.GetValue<int>(eid, "DragonKillHPR");
					ret.Add(ItemAttribute.R_HP_Per_Kill, v);
					break;
				case ItemAttribute.R_MP_Per_Kill:
					v = CommonData.Instance.mGrowStampEffect.GetValue<int>(eid, "DragonKillManaR");
					ret.Add(ItemAttribute.R_MP_Per_Kill, v);
					break;
				case ItemAttribute.Cost_Reduce:
					v = CommonData.Instance.mGrowStampEffect.GetValue<int>(eid, "DragonCostDown");
					ret.Add(ItemAttribute.Cost_Reduce, v);
					break;
				case ItemAttribute.CR:
					v = CommonData.Instance.mGrowStampEffect.GetValue<int>(eid, "DragonCR");
					ret.Add(ItemAttribute.CR, v);
					break;
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Uses the same id mapping as getEffectID but reads the icon columns; an unknown id gives an
	/// empty sprite name.
	/// </summary>
	public string getIconName(int id, int level)
	{
		switch ((GrowingStampRecord.BuildID)id)
		{
		case GrowingStampRecord.BuildID.StrBuild:
			return CommonData.Instance.mGrowStampMain.GetValue<string>(level, "icon_id_A");
		case GrowingStampRecord.BuildID.DexBuild:
			return CommonData.Instance.mGrowStampMain.GetValue<string>(level, "icon_id_B");
		case GrowingStampRecord.BuildID.IntBuild:
			return CommonData.Instance.mGrowStampMain.GetValue<string>(level, "icon_id_C");
		case GrowingStampRecord.BuildID.VitBuild:
			return CommonData.Instance.mGrowStampMain.GetValue<string>(level, "icon_id_D");
		}
		return string.Empty;
	}
}
