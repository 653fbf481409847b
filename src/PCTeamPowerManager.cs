/// <summary>
/// Looks up in the PCTeamPower table the attack and defence rates for a team power against a level power.
/// </summary>
public class PCTeamPowerManager
{
    public bool TryGetPowerRate(int heroPower, int levelPower, ref int atkRate, ref int defRate)
    {
        throw new System.NotImplementedException();
    }
}
