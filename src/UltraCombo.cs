using System.Collections.Generic;

/// <summary>
/// The ultra combo (UC) charging settings, read from the UC_setting table.
/// </summary>
public class UltraCombo
{
    public float NA_Charging;
    public float HP_Charging;
    public float MP_Charging;
    public float QC_Charging;
    public float QC_Charging_MP;
    public float Object_Charging;
    public float Addition_Charging_Rate;
    public float Addition_Charging_Time;

    public void Init()
    {
        NA_Charging = Read("NA_Charging");
        HP_Charging = Read("HP_Charging");
        MP_Charging = Read("MP_Charging");
        QC_Charging = Read("QC_Charging");
        QC_Charging_MP = Read("QC_Charging_MP");
        Object_Charging = Read("Object_Charging");
        Addition_Charging_Rate = Read("Addition_Charging_Rate");
        Addition_Charging_Time = Read("Addition_Charging_Time");
    }

    /// <summary>
    /// A missing or unreadable setting reads as 0.
    /// </summary>
    static float Read(string label)
    {
        float value;
        float.TryParse(CommonData.Instance.GetUltraComboData(label), out value);
        return value;
    }

    /// <summary>
    /// The UC a hero can hold at the given UC level.
    /// </summary>
    public int GetUltraComboMaxAmount(int levelIndex)
    {
        // UC_MaxAmount lists the amount of each level; the levels past its end keep the last.
        List<string> amounts;
        if (!CommonData.Instance.mUltraComboTable.m_mapData.TryGetValue("UC_MaxAmount", out amounts) || amounts.Count == 0)
        {
            return 0;
        }
        int amount;
        int.TryParse(amounts[System.Math.Min(levelIndex, amounts.Count - 1)], out amount);
        return amount;
    }
}
