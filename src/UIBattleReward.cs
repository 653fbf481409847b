using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Battle result window: rewards, hero experience and rank of the finished battle, with one
/// Init per battle type. onFinished runs when the player leaves it.
/// </summary>
public class UIBattleReward : CUIWindow
{
    public enum UIType
    {
        eReward,
        eArena,
        eLose,
        eFormationPVP,
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/UIBattleReward";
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

    public void Init(UIType type, int levelID, Dictionary<int, Hero> heroList, int rank, System.Action onFinished, bool skip)
    {
        throw new System.NotImplementedException();
    }

    public void InitWorldBoss(Dictionary<int, Hero> heroList, System.Action onFinished)
    {
        throw new System.NotImplementedException();
    }

    public void InitMine(bool win, Dictionary<int, Hero> heroList, System.Action onFinished, bool skip)
    {
        throw new System.NotImplementedException();
    }

    public void InitExpedition(Dictionary<int, Hero> heroList, System.Action onFinished, bool skip)
    {
        throw new System.NotImplementedException();
    }

    public void InitGuild(Dictionary<int, Hero> heroList, int guildHurt, System.Action onFinished, bool skip)
    {
        throw new System.NotImplementedException();
    }

    public void InitArena(UIType type, Dictionary<int, Hero> heroList, System.Action onFinished, bool skip)
    {
        throw new System.NotImplementedException();
    }

    public void InitFormationPVP(UIType type, Dictionary<int, Hero> heroList, System.Action onFinished, bool skip)
    {
        throw new System.NotImplementedException();
    }

    public void InitEndlessLevel(Dictionary<int, Hero> heroList, System.Action onFinished)
    {
        throw new System.NotImplementedException();
    }
}
