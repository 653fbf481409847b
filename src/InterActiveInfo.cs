/*
 * Carries the parameters of one interaction between controllers, such as damage, healing,
 * knock-back, hit effects and catch or cut-in timing, and converts it to and from a string-keyed
 * dictionary. ToData writes only the fields that differ from their zero or empty state, under the
 * short keys in InterActiveInfoKeys. GetData reads them back and leaves absent fields at their C#
 * defaults. m_Activer, m_fCaugthTime, m_CaughtAnimationID, the cut-in values, m_FlyItemTransform
 * and m_iCaughtEndPos are never written, so they do not survive a round trip.
 */
using System.Collections.Generic;
using UnityEngine;

public struct InterActiveInfo
{
	public InterActType m_Type;
	public IController m_Activer;
	public AnimationHandler.AnimationID m_AnimationID;
	public int m_iDamage;
	public int m_iHealHP;
	public int m_iHealSP;
	public int m_iHealUC;
	public float m_fDistance;
	public float m_fHitbackSpeed;
	public Vector3 m_vForward;
	public float m_fCaugthTime;
	public string m_sHitSFXName;
	public string m_sHitSound;
	public AnimationHandler.AnimationID m_CaughtAnimationID;
	public float m_fCutinTime;
	public int m_iCutin;
	public Transform m_FlyItemTransform;
	public int m_iCaughtEndPos;
	public EDamageType m_eDamageType;
	public bool m_bCritical;
	public bool m_bShowDamageBoard;
	public bool m_bShowResistDamageStr;

	/// <summary>
	/// One buffer shared by every ToData call across all instances; each call clears it, so a
	/// returned dictionary is overwritten by the next call and must be read or copied first.
	/// </summary>
	private static Dictionary<string, object> tmp;

	/// <summary>
	/// Builds a fresh value on each read; it sets a knock-back speed of 60 and a caught animation
	/// of WAIT.
	/// </summary>
	public static InterActiveInfo Default
	{
		get
		{
			InterActiveInfo result = new InterActiveInfo();
			result.m_Type = InterActType.NONE;
			result.m_Activer = null;
			result.m_AnimationID = AnimationHandler.AnimationID.VOID;
			result.m_iDamage = 0;
			result.m_iHealHP = 0;
			result.m_iHealSP = 0;
			result.m_iHealUC = 0;
			result.m_fDistance = 0f;
			result.m_fHitbackSpeed = 60f;
			result.m_vForward = Vector3.zero;
			result.m_fCaugthTime = 0f;
			result.m_sHitSFXName = string.Empty;
			result.m_sHitSound = string.Empty;
			result.m_CaughtAnimationID = AnimationHandler.AnimationID.WAIT;
			result.m_fCutinTime = 0f;
			result.m_iCutin = 0;
			result.m_FlyItemTransform = null;
			result.m_iCaughtEndPos = 0;
			result.m_eDamageType = EDamageType.Normal;
			result.m_bCritical = false;
			result.m_bShowDamageBoard = false;
			result.m_bShowResistDamageStr = false;
			return result;
		}
	}

	public Dictionary<string, object> ToData()
	{
		if (tmp == null)
			tmp = new Dictionary<string, object>();

		// Clearing drops the previous call's entries, so keys for fields now at their default are
		// not left over.
		tmp.Clear();
		if (m_Type != InterActType.NONE) tmp.Add(InterActiveInfoKeys.m_Type, (int)m_Type);
		// Both VOID and NONE count as no animation and are left out.
		if (m_AnimationID != AnimationHandler.AnimationID.VOID && m_AnimationID != AnimationHandler.AnimationID.NONE) tmp.Add(InterActiveInfoKeys.m_AnimationID, (int)m_AnimationID);
		if (m_iDamage != 0) tmp.Add(InterActiveInfoKeys.m_iDamage, m_iDamage);
		if (m_iHealHP != 0) tmp.Add(InterActiveInfoKeys.m_iHealHP, m_iHealHP);
		if (m_iHealSP != 0) tmp.Add(InterActiveInfoKeys.m_iHealSP, m_iHealSP);
		if (m_iHealUC != 0) tmp.Add(InterActiveInfoKeys.m_iHealUC, m_iHealUC);
		// Exact comparison with zero, so any non-zero distance, however small, is written.
		if (m_fDistance != 0) tmp.Add(InterActiveInfoKeys.m_fDistance, m_fDistance);
		// The default speed of 60 is non-zero and is therefore written; only an explicit 0 is
		// dropped.
		if (m_fHitbackSpeed != 0) tmp.Add(InterActiveInfoKeys.m_fHitbackSpeed, m_fHitbackSpeed);
		if (m_vForward != Vector3.zero) DungeonEditor.SaveVector3Data(m_vForward, InterActiveInfoKeys.m_vForward, ref tmp);
		if (!string.IsNullOrEmpty(m_sHitSFXName)) tmp.Add(InterActiveInfoKeys.m_sHitSFXName, m_sHitSFXName);
		if (!string.IsNullOrEmpty(m_sHitSound)) tmp.Add(InterActiveInfoKeys.m_sHitSound, m_sHitSound);
		// The damage type is written every time, so even an all-default value produces at least
		// this one key.
		tmp.Add(InterActiveInfoKeys.m_eDamageType, (int)m_eDamageType);
		// Flags are stored by key presence; the value 1 itself is never read back.
		if (m_bCritical) tmp.Add(InterActiveInfoKeys.m_bCritical, 1);
		if (m_bShowDamageBoard) tmp.Add(InterActiveInfoKeys.m_bShowDamageBoard, 1);
		if (m_bShowResistDamageStr) tmp.Add(InterActiveInfoKeys.m_bShowResistDamageStr, 1);

		return tmp;
	}

	/// <summary>
	/// Starts from new InterActiveInfo(), not Default, so a missing knock-back speed key yields 0
	/// rather than 60. Each value is converted to a string and parsed, which accepts boxed numbers
	/// or numeric strings. A non-numeric value makes int.Parse or float.Parse throw.
	/// </summary>
	public static InterActiveInfo GetData(Dictionary<string, object> data)
	{
		InterActiveInfo result = new InterActiveInfo();
		if (data.ContainsKey(InterActiveInfoKeys.m_Type)) result.m_Type = (InterActType)int.Parse(data[InterActiveInfoKeys.m_Type].ToString());
		if (data.ContainsKey(InterActiveInfoKeys.m_AnimationID)) result.m_AnimationID = (AnimationHandler.AnimationID)int.Parse(data[InterActiveInfoKeys.m_AnimationID].ToString());
		if (data.ContainsKey(InterActiveInfoKeys.m_iDamage)) result.m_iDamage = int.Parse(data[InterActiveInfoKeys.m_iDamage].ToString());
		if (data.ContainsKey(InterActiveInfoKeys.m_iHealHP)) result.m_iHealHP = int.Parse(data[InterActiveInfoKeys.m_iHealHP].ToString());
		if (data.ContainsKey(InterActiveInfoKeys.m_iHealSP)) result.m_iHealSP = int.Parse(data[InterActiveInfoKeys.m_iHealSP].ToString());
		if (data.ContainsKey(InterActiveInfoKeys.m_iHealUC)) result.m_iHealUC = int.Parse(data[InterActiveInfoKeys.m_iHealUC].ToString());
		if (data.ContainsKey(InterActiveInfoKeys.m_fDistance)) result.m_fDistance = float.Parse(data[InterActiveInfoKeys.m_fDistance].ToString());
		if (data.ContainsKey(InterActiveInfoKeys.m_fHitbackSpeed)) result.m_fHitbackSpeed = float.Parse(data[InterActiveInfoKeys.m_fHitbackSpeed].ToString());
		if (data.ContainsKey(InterActiveInfoKeys.m_vForward)) result.m_vForward = DungeonEditor.LoadVector3Data(InterActiveInfoKeys.m_vForward, data);
		if (data.ContainsKey(InterActiveInfoKeys.m_sHitSFXName)) result.m_sHitSFXName = data[InterActiveInfoKeys.m_sHitSFXName].ToString();
		if (data.ContainsKey(InterActiveInfoKeys.m_sHitSound)) result.m_sHitSound = data[InterActiveInfoKeys.m_sHitSound].ToString();
		if (data.ContainsKey(InterActiveInfoKeys.m_eDamageType)) result.m_eDamageType = (EDamageType)int.Parse(data[InterActiveInfoKeys.m_eDamageType].ToString());
		// A flag is true whenever its key exists, whatever value is stored under it.
		result.m_bCritical = data.ContainsKey(InterActiveInfoKeys.m_bCritical);
		result.m_bShowDamageBoard = data.ContainsKey(InterActiveInfoKeys.m_bShowDamageBoard);
		result.m_bShowResistDamageStr = data.ContainsKey(InterActiveInfoKeys.m_bShowResistDamageStr);
		return result;
	}

	/// <summary>
	/// Keys shared by ToData and GetData; a key changed here no longer matches dictionaries written
	/// with the previous key.
	/// </summary>
	public struct InterActiveInfoKeys
	{
		public static readonly string m_Type = "T";
		public static readonly string m_AnimationID = "AniID";
		public static readonly string m_iDamage = "iD";
		public static readonly string m_iHealHP = "iHH";
		public static readonly string m_iHealSP = "iHS";
		public static readonly string m_iHealUC = "iHU";
		public static readonly string m_fDistance = "fD";
		public static readonly string m_fHitbackSpeed = "fHS";
		public static readonly string m_vForward = "vF";
		public static readonly string m_sHitSFXName = "fHSN";
		public static readonly string m_sHitSound = "fHSd";
		public static readonly string m_eDamageType = "eDT";
		public static readonly string m_bCritical = "bC";
		public static readonly string m_bShowDamageBoard = "bSDB";
		public static readonly string m_bShowResistDamageStr = "bSRD";
	}
}
