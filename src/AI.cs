using System.Collections.Generic;

/// <summary>
/// A row of the ai table: an AI and the behaviours it tries, in order.
/// </summary>
public class AI
{
    public int m_iAIID;
    public List<int> m_vBehavior = new List<int>();

    public AI(int aiID)
    {
        throw new System.NotImplementedException();
    }
}
