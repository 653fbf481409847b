using UnityEngine;
using System.Collections;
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
    /// <summary>
    /// What the mode counts: the guild dungeon's damage, the world boss's damage, the endless level.
    /// </summary>
    public UILabel ScoreLabel;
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
        Singleton<BattleInfo>.Instance.returnDataToServer(() => _ShowReturnData(skip));
    }

    /// <summary>
    /// The answer of the cleared battle (BattleInfo.returnData) gives the player the gold,
    /// experience and items, which the window shows; then the OK button leaves (at once with skip).
    /// </summary>
    void _ShowReturnData(bool skip)
    {
        BattleInfo battle = Singleton<BattleInfo>.Instance;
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
        _ShowItemNames(names, skip);
    }

    /// <summary>
    /// A world boss fight: the damage dealt goes to the server (fighting/clearWorldBoss), whose answer
    /// the boss result window (UIClearBoss) shows over this one; then the OK button leaves.
    /// </summary>
    public void InitWorldBoss(Dictionary<int, Hero> heroList, System.Action onFinished)
    {
        m_OnFinished = onFinished;
        WorldBossManager manager = Singleton<MainPlayer>.Instance.worldBossManager;
        ScoreLabel.text = manager.PlayerDamage.ToString();
        // ClearWorldBoss calls back as soon as it sends; its answer is ClearData.
        manager.ClearData = null;
        manager.ClearWorldBoss(manager.PlayerDamage, true, null);
        StartCoroutine(_ShowClearBoss(manager));
    }

    IEnumerator _ShowClearBoss(WorldBossManager manager)
    {
        while (manager.ClearData == null)
            yield return null;
        Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Boss/UIClearBoss");
        OKBtn.gameObject.SetActive(true);
    }

    /// <summary>
    /// The rune war's mine battle: the stars of a won one (the rune taken) or none, and the button
    /// that leaves; the mines are read again when the world map opens.
    /// </summary>
    public void InitMine(bool win, Dictionary<int, Hero> heroList, System.Action onFinished, bool skip)
    {
        m_OnFinished = onFinished;
        RankLabel.text = win ? "***" : string.Empty;
        _ShowItemNames(new List<string>(), skip);
    }

    /// <summary>
    /// An expedition level cleared: its result, with the heroes' HP, MP and UC at the end, goes to the
    /// server (fighting/clearinstance); the expedition goes on from the next level with them.
    /// </summary>
    public void InitExpedition(Dictionary<int, Hero> heroList, System.Action onFinished, bool skip)
    {
        m_OnFinished = onFinished;
        Singleton<BattleInfo>.Instance.returnDataToServer(() =>
        {
            ScoreLabel.text = Singleton<MainPlayer>.Instance.ExpeditionRecord.ToString();
            _ShowReturnData(skip);
        });
    }

    /// <summary>
    /// A guild dungeon fought: the damage it recorded for the guild is shown, its result goes to the
    /// server (fighting/clearinstance, which answers the guild's points and the reward).
    /// </summary>
    public void InitGuild(Dictionary<int, Hero> heroList, int guildHurt, System.Action onFinished, bool skip)
    {
        m_OnFinished = onFinished;
        ScoreLabel.text = guildHurt.ToString();
        Singleton<BattleInfo>.Instance.returnDataToServer(() => _ShowReturnData(skip));
    }

    /// <summary>
    /// An arena fight, won (eArena) or lost (eLose): its result goes to the server (arena/clearpvp),
    /// and the window shows the rank before and after it and the daily reward the rank now earns.
    /// The OK button then leaves.
    /// </summary>
    public void InitArena(UIType type, Dictionary<int, Hero> heroList, System.Action onFinished, bool skip)
    {
        m_OnFinished = onFinished;
        BattleInfo battle = Singleton<BattleInfo>.Instance;
        battle.ClearPVP(type == UIType.eArena ? BattleInfo.PVPtype.win : BattleInfo.PVPtype.lose, () =>
        {
            RankLabel.text = battle.OldPVPrank + " > " + battle.PVPrank;
            ShowItems(battle.itemlist, skip);
        });
    }

    /// <summary>
    /// A formation PVP fight: its result (BattleInfo.pvptype) goes to the server
    /// (arena/clearformationpvp), which may give a gift chest (shown in UIFormationPVP); the window
    /// shows the score with its change. The OK button then leaves.
    /// </summary>
    public void InitFormationPVP(UIType type, Dictionary<int, Hero> heroList, System.Action onFinished, bool skip)
    {
        m_OnFinished = onFinished;
        BattleInfo battle = Singleton<BattleInfo>.Instance;
        battle.ClearFormationPVP(battle.pvptype, () =>
        {
            int score = Singleton<MainPlayer>.Instance.FormationPVPInfor.Score;
            RankLabel.text = score + " (" + (score - battle.OldFormationPVPScore).ToString("+0;-0") + ")";
            ShowItems(new List<Item>(), skip);
        });
    }

    void ShowItems(List<Item> items, bool skip)
    {
        List<string> names = new List<string>();
        for (int i = 0; i < items.Count; i++)
        {
            names.Add(items[i].Name + " x" + items[i].Amount);
        }
        _ShowItemNames(names, skip);
    }

    /// <summary>
    /// The items given, then the OK button that leaves (at once with skip).
    /// </summary>
    void _ShowItemNames(List<string> names, bool skip)
    {
        ItemLabel.text = string.Join(", ", names.ToArray());
        OKBtn.gameObject.SetActive(true);
        if (skip)
            _OnOK();
    }

    /// <summary>
    /// An endless level cleared: its result goes to the server (fighting/clearinstance), after which
    /// the player stands one endless level further, the level the window shows.
    /// </summary>
    public void InitEndlessLevel(Dictionary<int, Hero> heroList, System.Action onFinished)
    {
        m_OnFinished = onFinished;
        Singleton<BattleInfo>.Instance.returnDataToServer(() =>
        {
            ScoreLabel.text = Singleton<MainPlayer>.Instance.endlessLevel.ToString();
            _ShowReturnData(false);
        });
    }
}
