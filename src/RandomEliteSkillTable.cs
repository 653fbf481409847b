/// <summary>
/// One row of the EliteSkill table: a weighted set of skills given to an elite.
/// </summary>
public class RandomEliteSkillTable
{
    public int Chances;
    public int[] skillIDs;

    public RandomEliteSkillTable(string id, int index)
    {
        // The row's weight and its four skills (SkillID1..4), as the elite's skill slots.
        GUtTableKey1List<string> table = CommonData.Instance.mEliteSkillTable;
        Chances = table.GetValue<int>(id, index, "Chances", 0);
        skillIDs = new int[4];
        for (int i = 0; i < skillIDs.Length; i++)
        {
            skillIDs[i] = table.GetValue<int>(id, index, "SkillID" + (i + 1), 0);
        }
    }
}
