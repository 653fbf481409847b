/*
 * Holds a fixed set of default world boss values: HP, damage figures, ranks, stamina settings,
 * names and an icon ID. The constructor moves the end time and the next start time forward from
 * the moment the object is created. No other code is shown reading or changing these values.
 */
using System;

public class BossManager
{
    public bool isFinalKilled;
    public int BossID = 90001;
    public int BossHP = 100000;
    public int BossDamaged = 35020;
    public int BossStaminaRecoveryTime = 3600;
    public int BossStaminaCost = 20;
    public int BossDamageMax = 10000;
    public DateTime BossStartTime = DateTime.Now;
    public DateTime BossEndTime = DateTime.Now;
    public int DamamgePerGame = 5000;
    public int GuildRank = 12;
    public int BossKillPoint = 50000;
    public int PlayerGuildRank = 33;
    public int BestDamage = 12531;
    public int GuildDamage = 20000;
    public string FinalAttackerName = "ㄅㄅㄅㄅ";
    public int BossState = 3;
    public DateTime NextBossStartTime = DateTime.Now;
    public uint BossStamina = 3;
    public string ClearBossName = "狹間毀滅者-凱歐斯";
    public string ClearBossTextureName = "ID_BOSS_1";
    public int ClearBossDamage = 5533;
    public int ClearBossRemainHP = 3500;
    public int ClearBossPlayerIconID = 0x3e9;

    /// <summary>
    /// Field initializers run before this body, so both offsets start from the same construction
    /// time. The end time lands 36500 s (10 h 8 min 20 s) later and the next start 150000 s (41 h
    /// 40 min) later.
    /// </summary>
    public BossManager()
    {
        this.BossEndTime = this.BossEndTime.AddSeconds(36500.0);
        this.NextBossStartTime = this.NextBossStartTime.AddSeconds(150000.0);
    }
}
