namespace Game
{
    /// <summary>
    /// Entry conditions of a level (the Level table's LevellimitType columns).
    /// </summary>
    public enum LevelLimitType
    {
        None = 0,
        HeroPower = 1,
    }
}
