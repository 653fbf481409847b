/// <summary>
/// A row of the skill table: the skill's ID and the effects it applies.
/// </summary>
public class SkillTable
{
    public int ID;
    public int[] EffectIDs;

    public void Init(int id, params int[] effectIDs)
    {
        ID = id;
        EffectIDs = effectIDs;
    }
}
