using System.Collections.Generic;

/// <summary>
/// A row of the ai table: an AI and the behaviours it tries, in order (Behavior1 to Behavior5).
/// </summary>
public class AI
{
    /// <summary>
    /// How many behaviour columns a row has.
    /// </summary>
    const int BehaviorCount = 5;

    public int m_iAIID;
    public List<int> m_vBehavior = new List<int>();

    public AI(int aiID)
    {
        m_iAIID = aiID;
        for (int i = 1; i <= BehaviorCount; ++i)
        {
            m_vBehavior.Add(CommonData.Instance.mAITable.GetValue<int>(aiID, "Behavior" + i, 0));
        }
    }
}
