/// <summary>
/// One row of the PassiveSkillEffect table.
/// </summary>
public class PassiveSkillEffectTable
{
    public int ID;
    public int Index;

    public PassiveSkillEffectTable(int id, int index)
    {
        ID = id;
        Index = index;
    }
}
