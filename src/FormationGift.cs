using System;

/// <summary>
/// One gift chest won in formation PVP: its slot, kind, level, open state and when it opens.
/// </summary>
public class FormationGift
{
    public int index;
    public int type;
    public int level;
    public int isopen;
    public DateTime opentime;
}
