/// <summary>
/// One row of the RoundRandomData table: a random round choice with its enemy group, enemy limit
/// and mission params.
/// </summary>
public class RoundRandomData
{
    public int group;
    public int maxEnemy;
    public int questParam;
    public int questParam2;

    public RoundRandomData(int id, int index)
    {
        GUtTableKey1List<int> table = CommonData.Instance.mRoundRandomDataTable;
        group = table.GetValue<int>(id, index, "Group", 0);
        maxEnemy = table.GetValue<int>(id, index, "MaxEnemy", 0);
        questParam = table.GetValue<int>(id, index, "QuestParam", 0);
        questParam2 = table.GetValue<int>(id, index, "QuestParam2", 0);
    }
}
