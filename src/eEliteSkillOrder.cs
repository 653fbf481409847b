/// <summary>
/// Two orders, with First as 0 and Second as 1.
/// </summary>
public enum eEliteSkillOrder
{
    First,
    Second
}
