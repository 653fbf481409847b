namespace Game
{
    /// <summary>
    /// Team group IDs (MainPlayer.HeroTeam keys) of the ARAM modes.
    /// </summary>
    public enum UseTeamIndex
    {
        RankARAM = 4,
        GuildARAM = 5,
    }
}
