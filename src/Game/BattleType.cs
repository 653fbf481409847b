/*
 * Kinds of battle; None is 0, the default value of an unset field.
 */
namespace Game
{
    public enum BattleType
    {
        None,
        Normal,
        Elite,
        Story,
        Cave,
        Expedition,
        Guild,
        Pyramid,
        Unlimited,
        Festival,
        Fetter,
        ARAM,
        ARAMStory,
        PVP,
        PVP2,
        PVP3,
        PVP4,
        Mine,
        Opening,
        WorldBoss
    }
}
