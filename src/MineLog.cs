using System;

/// <summary>
/// One fight over a world mine: the opponent, the result, when, and which mine.
/// </summary>
public class MineLog
{
    public string OpponentName = string.Empty;
    public int OpponentIcon;
    public int OpponentLevel;
    public bool Win;
    public DateTime ResultTime;
    public int Index;
}
