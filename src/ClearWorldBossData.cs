/*
 * Holds the outcome of one world boss battle as reported by the server: the boss HP before and
 * after, the damage figures, the reward lists and the clear state.
 */
using System.Collections.Generic;


public class ClearWorldBossData
{
    public enum State
    {
        OK,
        RoundEnd,
        StageEnd,
    }

    public long HPOld;
    public long HPNew;
    public long DamageTotal;
    public long Damage;
    public long BestDamage;
    public int DefeatCount;
    public int KillerID;
    public List<Item> BattleReward;
    public List<Item> KillerReward;
    public bool Finished;
    public State ClearState;
}
