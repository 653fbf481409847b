/// <summary>
/// Board of the damage and heal numbers, from its own pool.
/// </summary>
public class DamageBoard : Board
{
}
