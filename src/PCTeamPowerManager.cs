/// <summary>
/// Looks up in the PCTeamPower table the attack and defence rates for a team power against a level power.
/// </summary>
public class PCTeamPowerManager
{
    /// <summary>
    /// As BattleInfo reads the level power tables: the first row (in table order) whose Power is
    /// below the level's lead over the team (levelPower - heroPower) gives AtkRate and DefRate,
    /// the last row when none is; false when the table has no rows.
    /// </summary>
    public bool TryGetPowerRate(int heroPower, int levelPower, ref int atkRate, ref int defRate)
    {
        GUtTableKey0List table = CommonData.Instance.mPCTeamPower;
        if (table.Count() == 0)
        {
            return false;
        }
        int lead = levelPower - heroPower;
        int row = table.Count() - 1;
        for (int i = 0; i < table.Count(); i++)
        {
            if (lead > table.GetValue<int>(i, "Power", 0))
            {
                row = i;
                break;
            }
        }
        atkRate = table.GetValue<int>(row, "AtkRate", 100);
        defRate = table.GetValue<int>(row, "DefRate", 100);
        return true;
    }
}
