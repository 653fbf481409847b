/// <summary>
/// One row of the EliteSkill table: a weighted set of skills given to an elite.
/// </summary>
public class RandomEliteSkillTable
{
    public int Chances;
    public int[] skillIDs;

    public RandomEliteSkillTable(string id, int index)
    {
        throw new System.NotImplementedException();
    }
}
