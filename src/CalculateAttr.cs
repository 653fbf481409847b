/*
 * Static formulas that turn a hero's four main attributes into derived combat stats, each public
 * Calculate method adding a private bonus to the given base value. The attribute named by
 * EMainAttr earns an extra share in the AD, AP and HP bonuses; the other bonuses use fixed
 * weights. Integer bonuses are rounded half away from zero before being added, AR and MR stay
 * float and are floored at zero, and IsCritical turns CRI and CR into a roll out of 1000.
 */
using UnityEngine;
using System;

public class CalculateAttr
{
	/***********ad*************/
	private static int MainAttrAddAD(HeroData.EMainAttr m_eMainAttr, int m_str, int m_int, int m_agi, int m_vit)
	{
		float fResult = 0f;

		// The main attribute adds 0.25 per point on top of the fixed 0.5 STR and 0.125 AGI below;
		// e.g. main STR, str 10, agi 0: 2.5 + 5 = 7.5, rounded to 8. A value outside the four
		// cases adds no extra share.
		switch (m_eMainAttr)
		{
		case HeroData.EMainAttr.Str:
			{
				fResult = fResult + (m_str * 0.25f);
			}
			break;

		case HeroData.EMainAttr.Int:
			{
				fResult = fResult + (m_int * 0.25f);
			}
			break;

		case HeroData.EMainAttr.Agi:
			{
				fResult = fResult + (m_agi * 0.25f);
			}
			break;

		case HeroData.EMainAttr.Vit:
			{
				fResult = fResult + (m_vit * 0.25f);
			}
			break;
		}

		fResult = fResult + (m_str * 0.5f);
		fResult = fResult + (m_agi * 0.125f);

		// AwayFromZero makes 6.5 round to 7, where Math.Round's default would give 6.
		return (int)Math.Round(fResult, System.MidpointRounding.AwayFromZero);
	}
	public static int CalculateAD(int AD, HeroData.EMainAttr m_eMainAttr, int m_str, int m_int, int m_agi, int m_vit)
	{
		return AD + MainAttrAddAD(m_eMainAttr, m_str, m_int, m_agi, m_vit);
	}

	/***********ap*************/
	private static int MainAttrAddAP(HeroData.EMainAttr m_eMainAttr, int m_str, int m_int, int m_agi, int m_vit)
	{
		float fResult = 0f;

		switch (m_eMainAttr)
		{
		case HeroData.EMainAttr.Str:
			{
				fResult = fResult + (m_str * 0.25f);
			}
			break;

		case HeroData.EMainAttr.Int:
			{
				fResult = fResult + (m_int * 0.25f);
			}
			break;

		case HeroData.EMainAttr.Agi:
			{
				fResult = fResult + (m_agi * 0.25f);
			}
			break;

		case HeroData.EMainAttr.Vit:
			{
				fResult = fResult + (m_vit * 0.25f);
			}
			break;
		}

		// AP weighs INT at 1 per point; e.g. main INT, int 8, agi 8: 2 + 8 + 1 = 11.
		fResult = fResult + (m_int * 1f);
		fResult = fResult + (m_agi * 0.125f);

		return (int)Math.Round(fResult, System.MidpointRounding.AwayFromZero);
	}
	public static int CalculateAP(int AP, HeroData.EMainAttr m_eMainAttr, int m_str, int m_int, int m_agi, int m_vit)
	{
		return AP + MainAttrAddAP(m_eMainAttr, m_str, m_int, m_agi, m_vit);
	}

	/***********ar*************/
	private static float MainAttrAddAR(int m_str, int m_vit, int m_agi)
	{
		return m_str * 0.5f + m_vit * 0.25f + m_agi * 0.25f;
	}
	public static float CalculateAR(float AR, int m_str, int m_vit, int m_agi)
	{
		// Not rounded; the clamp stops a negative base going below zero, e.g. base -10 with str,
		// vit and agi all 4: -10 + 4 = -6, returned as 0.
		return Mathf.Max(0f, AR + MainAttrAddAR(m_str, m_vit, m_agi));
	}

	/***********mr*************/
	private static float MainAttrAddMR(int m_int, int m_str, int m_agi)
	{
		return m_int * 0.5f + m_str * 0.25f + m_agi * 0.25f;
	}
	public static float CalculateMR(float MR, int m_int, int m_str, int m_agi)
	{
		return Mathf.Max(0f, MR + MainAttrAddMR(m_int, m_str, m_agi));
	}

	/***********hp*************/
	private static int MainAttrAddHP(HeroData.EMainAttr m_eMainAttr, int m_str, int m_vit, int m_agi, int m_int)
	{
		float fResult = 0f;

		// Parameter order here is str, vit, agi, int. E.g. main VIT, vit 10, str 5, agi 3: 20 + 20
		// + 80 + 6 = 126 added to base HP.
		switch (m_eMainAttr)
		{
		case HeroData.EMainAttr.Str:
			{
				fResult = fResult + (m_str * 2f);
			}
			break;

		case HeroData.EMainAttr.Int:
			{
				fResult = fResult + (m_int * 2f);
			}
			break;

		case HeroData.EMainAttr.Agi:
			{
				fResult = fResult + (m_agi * 2f);
			}
			break;

		case HeroData.EMainAttr.Vit:
			{
				fResult = fResult + (m_vit * 2f);
			}
			break;
		}

		fResult = fResult + (m_str * 4f);
		fResult = fResult + (m_vit * 8f);
		fResult = fResult + (m_agi * 2f);

		return (int)Math.Round(fResult, System.MidpointRounding.AwayFromZero);
	}
	public static int CalculateHP(int HP, HeroData.EMainAttr m_eMainAttr, int m_str, int m_vit, int m_agi, int m_int)
	{
		return HP + MainAttrAddHP(m_eMainAttr, m_str, m_vit, m_agi, m_int);
	}

	/***********cri*************/
	private static int MainAttrAddCRI(int m_agi)
	{
		float fResult = m_agi * 0.25f;
		return (int)Math.Round(fResult, System.MidpointRounding.AwayFromZero);
	}
	public static int CalculateCRI(int CRI, int m_agi)
	{
		return CRI + MainAttrAddCRI(m_agi);
	}

	/***********cr*************/
	private static int MainAttrAddCR(int m_int, int m_agi, int m_vit)
	{
		float fResult = m_int * 0.125f + m_agi * 0.125f + m_vit * 0.25f;
		return (int)Math.Round(fResult, System.MidpointRounding.AwayFromZero);
	}
	public static int CalculateCR(int CR, int m_int, int m_agi, int m_vit)
	{
		return CR + MainAttrAddCR(m_int, m_agi, m_vit);
	}

	/***********判斷是否爆機率*************/
	public static bool IsCritical(int CRI, int CR)
	{
		// The int overload of Range returns 0 to 999, so CRI - CR is a chance in thousandths: CRI
		// 150 and CR 50 crit on 100 rolls of 1000, and a difference of zero or less never crits.
		return UnityEngine.Random.Range(0, 1000) < CRI - CR;
	}


	/***********arp*************/
	private static int MainAttrAddARP(int m_agi, int m_str, int m_vit)
	{
		// Vitality weighs three times agility or strength here; e.g. agi 8, str 8, vit 8: 1 + 1 +
		// 3 = 5.
		float fResult = m_agi * 0.125f + m_str * 0.125f + m_vit * 0.375f;
		return (int)Math.Round(fResult, System.MidpointRounding.AwayFromZero);
	}
	public static int CalculateARP(int ARP, int m_agi, int m_str, int m_vit)
	{
		return ARP + MainAttrAddARP(m_agi, m_str, m_vit);
	}

	/***********mrp*************/
	private static int MainAttrAddMRP(int m_agi, int m_int, int m_vit)
	{
		float fResult = m_agi * 0.125f + m_int * 0.125f + m_vit * 0.375f;
		return (int)Math.Round(fResult, System.MidpointRounding.AwayFromZero);
	}
	public static int CalculateMRP(int MRP, int m_agi, int m_int, int m_vit)
	{
		return MRP + MainAttrAddMRP (m_agi, m_int, m_vit);
	}
}
