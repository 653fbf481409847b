using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Team window: picks the heroes of a team group for a battle kind (UIType), within the level's
/// limits, and calls onConfirm when the team goes to fight. levelID is the level the team is for.
/// </summary>
public class UITeam : CUIWindow
{
    public enum UIType
    {
        BattleNormal,
        BattleExpedition,
        RaidsExpedition,
        EnterFight,
        ARAMEnterFight,
        Arena,
        SetGroup,
        WorldBoss,
        Runes,
        RunesWolrd,
    }

    public int levelID = 0;

    /// <summary>
    /// Whether the fight window follows the team pick.
    /// </summary>
    public bool isShowFightWindow = true;

    /// <summary>
    /// Whether the lobby music fades out when the team goes to fight.
    /// </summary>
    public bool m_bFadeOutBGM = true;

    public override string GetPath()
    {
        return "UILocal/Prefabs/UITeam";
    }

    public override void Initialize()
    {
        throw new System.NotImplementedException();
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }

    public void Init(int teamGroupID, int levelPower, System.Action onConfirm, UIType type, Dictionary<Game.LevelLimitType, int> levelLimits = null)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// The world mine whose owner the team challenges: the owner's heroes are the enemy team.
    /// </summary>
    public void SetWorldMineEnemyTeam(MineWorld mineWorld)
    {
        Singleton<BattleInfo>.Instance.PVPOpponentTeam.Clear();
        Singleton<BattleInfo>.Instance.PVPOpponentTeam.AddRange(mineWorld.m_Heros);
    }
}
