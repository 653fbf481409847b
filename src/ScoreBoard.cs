/// <summary>
/// Board of the score numbers, from its own pool.
/// </summary>
public class ScoreBoard : Board
{
}
