/*
 * Holds the current world boss as parsed from the server. State values follow declaration order,
 * Live 0 to Generate 4 and None 5; BossStage is another name for 0.
 */
using System;

public class WorldBossData
{
    public enum State
    {
        Live,
        Revive,
        NextBoss,
        Escape,
        Generate,

        None,
        BossStage = Live,
    }

    public int StageID;
    public int RoundID;
    public int BossID;
    public int BossLV;
    public long BossHP;
    public int DefeatCount;
    public string Killer = string.Empty;
    public State BossStage = State.None;
    public DateTime BossTime = new DateTime();
    public DateTime StageEndTime = new DateTime();
    public long BossAllHP;
 }
