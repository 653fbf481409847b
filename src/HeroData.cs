/*
 * Holds one hero's static definition, read from CommonData's hero table for a single row ID in the
 * constructor. After construction, the fields are plain public values that nothing here reads from
 * the table again.
 */
using UnityEngine;

public class HeroData
{
    /// <summary>
    /// Filled by casting the table's HeroDataNormalAttack integer: 0 is Normal and 1 is Magic.
    /// </summary>
    public enum ENormalAttackType
    {
        Normal,
        Magic
    }

    /// <summary>
    /// Filled by casting HeroDataMainAttr: 0 None, 1 Str, 2 Agi, 3 Int, 4 Vit. Any other integer
    /// still casts without error, giving an unnamed value.
    /// </summary>
    public enum EMainAttr
    {
        None,
        Str,
        Agi,
        Int,
        Vit
    }

    public int m_iID;

    public HeroData.ENormalAttackType m_eNormalAttackType;

    /// <summary>
    /// The Str initializer is overwritten by the constructor's table value.
    /// </summary>
    public HeroData.EMainAttr m_eMainAttr = HeroData.EMainAttr.Str;

    public int m_iMaxLevel;

    public int m_iExpType;

    public int m_iStartStar;

    public int m_iSoulItemID;

    public int m_iPoseID;

    /// <summary>
    /// Four skill slots: index 0 holds HeroDataSkillID_1, and so on up to index 3, which holds
    /// HeroDataSkillID_4.
    /// </summary>
    public int[] m_iSkillID = new int[4];

    public string m_sModelName = string.Empty;

    public string m_iIconName = string.Empty;

    public string m_iNameID = string.Empty;

    public string m_iInfoID = string.Empty;

    public string m_iTipID = string.Empty;

    public float m_fBodySize;

    public int m_iHitSlowSpeed;

    public int m_iHitSlowSpeedDuration;
    public int m_iDataMainID;
    public int m_iShowUI;

    /// <summary>
    /// Each field comes from the row for id in the hero table. The reads up to the skill IDs pass 0
    /// as an extra argument; the reads from HeroDataModelName onward pass none. The skill array
    /// keeps its length of 4 and is filled slot by slot.
    /// </summary>
    public HeroData(int id)
    {
        this.m_iID = id;

        this.m_eMainAttr = (HeroData.EMainAttr)CommonData.Instance.mHeroTable.GetValue<int>(id, "HeroDataMainAttr", 0);
        this.m_eNormalAttackType = (HeroData.ENormalAttackType)CommonData.Instance.mHeroTable.GetValue<int>(id, "HeroDataNormalAttack", 0);
        this.m_iMaxLevel = CommonData.Instance.mHeroTable.GetValue<int>(id, "HeroDataMaxLV", 0);
        this.m_iExpType = CommonData.Instance.mHeroTable.GetValue<int>(id, "HeroDataEXPType", 0);
        this.m_iStartStar = CommonData.Instance.mHeroTable.GetValue<int>(id, "HeroDataStar", 0);
        this.m_iSoulItemID = CommonData.Instance.mHeroTable.GetValue<int>(id, "HeroDataSoulItemID", 0);
        this.m_iSkillID[0] = CommonData.Instance.mHeroTable.GetValue<int>(id, "HeroDataSkillID_1", 0);
        this.m_iSkillID[1] = CommonData.Instance.mHeroTable.GetValue<int>(id, "HeroDataSkillID_2", 0);
        this.m_iSkillID[2] = CommonData.Instance.mHeroTable.GetValue<int>(id, "HeroDataSkillID_3", 0);
        this.m_iSkillID[3] = CommonData.Instance.mHeroTable.GetValue<int>(id, "HeroDataSkillID_4", 0);
        this.m_sModelName = CommonData.Instance.mHeroTable.GetValue<string>(id, "HeroDataModelName");
        this.m_iIconName = CommonData.Instance.mHeroTable.GetValue<string>(id, "HeroDataCardIconName");
        this.m_iPoseID = CommonData.Instance.mHeroTable.GetValue<int>(id, "HeroDataPoseID");
        this.m_iNameID = CommonData.Instance.mHeroTable.GetValue<string>(id, "HeroNameID");
        this.m_iInfoID = CommonData.Instance.mHeroTable.GetValue<string>(id, "HeroIntroductionID");
        this.m_iTipID = CommonData.Instance.mHeroTable.GetValue<string>(id, "HeroTipID");
        this.m_fBodySize = CommonData.Instance.mHeroTable.GetValue<float>(id, "Bodysize");
        this.m_iHitSlowSpeed = CommonData.Instance.mHeroTable.GetValue<int>(id, "HitSlowSpeed");
        this.m_iHitSlowSpeedDuration = CommonData.Instance.mHeroTable.GetValue<int>(id, "HitSlowSpeedDuration");
        this.m_iDataMainID = CommonData.Instance.mHeroTable.GetValue<int>(id, "HeroDataMainID");
        this.m_iShowUI = CommonData.Instance.mHeroTable.GetValue<int>(id, "InHeroUI");
    }
}
