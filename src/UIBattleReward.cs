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

    /// <summary>
    /// The stars won, the gold, experience and items of the stage, and the button that leaves.
    /// </summary>
    public UILabel RankLabel;
    public UILabel GoldLabel;
    public UILabel ExpLabel;
    public UILabel ItemLabel;
    public UIButton OKBtn;

    System.Action m_OnFinished;

    public override string GetPath()
    {
        return "UILocal/Prefabs/UIBattleReward";
    }

    public override void Initialize()
    {
        OKBtn.onClick.Add(new EventDelegate(_OnOK));
        OKBtn.gameObject.SetActive(false);
    }

    void _OnOK()
    {
        if (m_OnFinished != null)
            m_OnFinished();
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }

    /// <summary>
    /// A cleared stage: its result (BattleInfo.ClearInfo) goes to the server (fighting/clearinstance);
    /// its answer gives the player the gold, experience and items, which the window shows with the
    /// stars won. The OK button then leaves.
    /// </summary>
    public void Init(UIType type, int levelID, Dictionary<int, Hero> heroList, int rank, System.Action onFinished, bool skip)
    {
        m_OnFinished = onFinished;
        RankLabel.text = new string('*', rank);
        BattleInfo battle = Singleton<BattleInfo>.Instance;
        battle.returnDataToServer(() =>
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            CJsonValue reward = CJsonValue.CreateFromObject(battle.returnData);
            int gold = reward.Get<int>("gold", 0);
            int exp = reward.Get<int>("exp", 0);
            player.SetMoney(MainPlayer.EMoney.eCoin, player.GetMoney(MainPlayer.EMoney.eCoin) + (uint)gold);
            player.AddExp(exp);
            List<string> names = new List<string>();
            List<object> items = battle.returnData.ContainsKey("items") ? battle.returnData["items"] as List<object> : null;
            for (int i = 0; items != null && i < items.Count; i++)
            {
                CJsonValue item = CJsonValue.CreateFromObject(items[i]);
                int itemID = item.Get<int>("itemid", 0);
                int count = item.Get<int>("count", 1);
                player.AddItem(itemID, count);
                names.Add(Localization.Get(CommonData.Instance.mItemTable.GetValue<string>(itemID, "Item_Name", itemID.ToString())) + " x" + count);
            }
            GoldLabel.text = gold.ToString();
            ExpLabel.text = exp.ToString();
            ItemLabel.text = string.Join(", ", names.ToArray());
            OKBtn.gameObject.SetActive(true);
            if (skip)
                _OnOK();
        });
    }

    public void InitWorldBoss(Dictionary<int, Hero> heroList, System.Action onFinished)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// The rune war's mine battle: the stars of a won one (the rune taken) or none, and the button
    /// that leaves; the mines are read again when the world map opens.
    /// </summary>
    public void InitMine(bool win, Dictionary<int, Hero> heroList, System.Action onFinished, bool skip)
    {
        m_OnFinished = onFinished;
        RankLabel.text = win ? "***" : string.Empty;
        OKBtn.gameObject.SetActive(true);
        if (skip)
            _OnOK();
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
