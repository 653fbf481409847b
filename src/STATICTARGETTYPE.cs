/// <summary>
/// Kind of static target; VIP is its only value, numbered 0.
/// </summary>
public enum STATICTARGETTYPE
{
    VIP
}
