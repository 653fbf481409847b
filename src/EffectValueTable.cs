/// <summary>
/// One row of the EffectValue table.
/// </summary>
public class EffectValueTable
{
    public int Value;
    public float SkillLifeTime;
    public float CoolDown;
    public int MPCost;
    public int HPPercentCost;
    public int ArrowCost;
    public int HitPercent;

    /// <summary>
    /// Every column is read from CommonData's mEffectValueTable by the pair valueID and index, with
    /// the string naming the column. The type argument decides how each cell comes back, so
    /// HPPercentCost and HitPercent arrive as whole numbers.
    /// </summary>
    public EffectValueTable(int valueID, int index)
    {
        GUtTableKey1List<int> table = CommonData.Instance.mEffectValueTable;
        Value = table.GetValue<int>(valueID, index, "Value");
        SkillLifeTime = table.GetValue<float>(valueID, index, "SkillLifeTime");
        CoolDown = table.GetValue<float>(valueID, index, "CoolDown");
        MPCost = table.GetValue<int>(valueID, index, "MPCost");
        HPPercentCost = table.GetValue<int>(valueID, index, "HPPercentCost");
        ArrowCost = table.GetValue<int>(valueID, index, "ArrowCost");
        HitPercent = table.GetValue<int>(valueID, index, "HitPercent");
    }
}
