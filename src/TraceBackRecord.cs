using System.Collections.Generic;

/// <summary>
/// The trace back event's rewards: per tab, reward ID to its Result.
/// </summary>
public class TraceBackRecord
{
    public enum Result
    {
        NoRecord,
        CanReceive,
        Received,
    }

    public Dictionary<int, Dictionary<int, int>> m_Record = new Dictionary<int, Dictionary<int, int>>();
}
