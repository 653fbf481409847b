/*
 * NONE is 0 and the other names follow in alphabetical order; values follow position, so inserting
 * a name shifts every later value.
 */
namespace Game
{
    public enum BuffFlag
    {
        NONE,
        ACTIVEEFFECT,
        ADDARROW,
        ADDBUFF,
        ADDITION_DAMAGE,
        ATK_DOWN,
        BLEED,
        BLINKING,
        BURN,
        CONFUSE,
        COOLDOWN,
        CREATEHEALBALL,
        DEF_DOWN,
        DIZZY,
        FREEZE,
        FROSTBITE,
        MDEF_DOWN,
        POISON,
        REMOVEBUFF,
        SLOW,
        START_X_PER_Y,
        SUMMON
    }
}
