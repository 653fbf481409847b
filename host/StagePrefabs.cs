// The stage windows' prefab content that the code reads from arrays or from children of its fields'
// objects: the stage map (UIBattleStageInfo: its level nodes, and the level node prefab with the
// children UILevel.setUP finds, its target item's slot among them) and the stage window's star chests (UIBattleStarReward).
using UnityEngine;

public static class StagePrefabs
{
    // A map of its levels joined by lines, as the stage map prefabs are laid out: Stage_1001 holds three,
    // the elite Stage_2001 one.
    public static void StageMap(GameObject go, int levels)
    {
        UIBattleStageInfo map = go.GetComponent<UIBattleStageInfo>();
        Prefabs.Build(go, "stage");
        // The newest open level is found at run time, not set in the prefab.
        Object.DestroyImmediate(map.LastLevel.gameObject);
        map.LastLevel = null;
        GameObject levelObj = map.LevelObj;
        Prefabs.Build(levelObj, "sfx_LoopPoints_Big");
        // The level's target item (Level's DropTargetFirst, DropTarget), filled by UIBattleStageInfo.
        Prefabs.Build(levelObj, "ItemSlot", typeof(ItemSlot));
        Prefabs.Build(Prefabs.Build(levelObj, "Level"), "Label", typeof(UILabel));
        GameObject star = Prefabs.Build(levelObj, "Star");
        for (int i = 0; i < 3; i++)
        {
            Prefabs.Build(star, "Star" + i, typeof(UISprite));
        }
        // The level and CP nodes are prefabs of their own (not in the map), which UILevel.setUP copies into each node.
        levelObj.transform.parent = null;
        map.CpObj.transform.parent = null;
        map.LevelList = new UILevel[levels * 2 - 1];
        for (int i = 0; i < map.LevelList.Length; i++)
        {
            bool line = i % 2 == 1;
            GameObject node = new GameObject(line ? "Line_" + (i / 2 + 1) : "Level_" + (i / 2 + 1));
            node.SetActive(false);
            node.transform.parent = go.transform;
            node.AddComponent(line ? typeof(UISprite) : typeof(UIButton));
            node.AddComponent<BoxCollider>();
            map.LevelList[i] = node.AddComponent<UILevel>();
            map.LevelList[i].Type = line ? LevelType.Line : LevelType.Level;
            node.SetActive(true);
        }
    }

    // Three chests, each with its open and closed sprites and its star label.
    public static void StarReward(GameObject go)
    {
        UIBattleStarReward reward = go.GetComponent<UIBattleSetting>().StarReward;
        Prefabs.Fill(reward.gameObject, reward);
        Prefabs.Fill(reward.RewardDialog.gameObject, reward.RewardDialog);
        reward.RewardDialog.Button.gameObject.AddComponent<BoxCollider>();
        reward.RewardDialog.ItemIcons = new ItemSlot[3];
        for (int i = 0; i < 3; i++)
        {
            reward.RewardDialog.ItemIcons[i] = Prefabs.Build(reward.RewardDialog.ItemGrid.gameObject, "Item" + i, typeof(ItemSlot)).GetComponent<ItemSlot>();
        }
        Chest(reward.MainBoxButton.gameObject);
        reward.BoxButtons = new UIButton[3];
        for (int i = 0; i < 3; i++)
        {
            reward.BoxButtons[i] = Prefabs.Build(reward.gameObject, "Box" + (i + 1), typeof(UIButton), typeof(BoxCollider)).GetComponent<UIButton>();
            Chest(reward.BoxButtons[i].gameObject);
        }
    }

    private static void Chest(GameObject button)
    {
        Prefabs.Build(button, "Open");
        Prefabs.Build(button, "Sprite");
        Prefabs.Build(button, "Label", typeof(UILabel));
    }

    // The level info window: the enemy icons' panel, three rank stars, and the rows that its code
    // shows and hides through the parents of the sweep buttons, the tries and the sweep tickets.
    public static void LevelInfo(GameObject go)
    {
        UILevelInfo info = go.GetComponent<UILevelInfo>();
        info.Headslot.AddComponent<UIPanel>();
        for (int i = 0; i < info.RankStar.Length; i++)
        {
            info.RankStar[i] = Prefabs.Build(info.starSlot.gameObject, "Star" + i, typeof(UISprite)).GetComponent<UISprite>();
        }
        GameObject raids = Prefabs.Build(go, "RaidsRow");
        info.RaidsBtn.transform.parent = raids.transform;
        info.Raids10Btn.transform.parent = raids.transform;
        Prefabs.Build(info.RaidsBtn.gameObject, "Label", typeof(UILabel));
        Prefabs.Build(info.Raids10Btn.gameObject, "Label", typeof(UILabel));
        GameObject daily = Prefabs.Build(Prefabs.Build(go, "DailyRow"), "DailyTimesBg");
        info.DailyTimes.transform.parent = daily.transform;
        info.BuyTimesBtn.transform.parent = daily.transform.parent;
        info.RaidsTicket.transform.parent = info.raidsCurrencylb.transform.parent = Prefabs.Build(go, "TicketRow").transform;
        // The expedition raids through RaidsBtn: this button stays hidden.
        info.raidsExpeditionBtn.gameObject.SetActive(false);
    }

    // The mail box: its vertical scroll view holding four reused mail cells.
    public static void MailBox(GameObject go)
    {
        UIMailBox box = go.GetComponent<UIMailBox>();
        box.scrollpanel.gameObject.AddComponent<UIScrollView>().movement = UIScrollView.Movement.Vertical;
        box.WrapContent.transform.parent = box.scrollpanel.transform;
        for (int i = 0; i < 4; i++)
        {
            Prefabs.Build(box.WrapContent.gameObject, "Mail" + i, typeof(MailSlot), typeof(UIButton), typeof(BoxCollider));
        }
    }

    // A mail: its scroll view, the grids of its money and items, and the OK button's label.
    public static void Mail(GameObject go)
    {
        UIMail mail = go.GetComponent<UIMail>();
        mail.scrollpanel.gameObject.AddComponent<UIScrollView>();
        Prefabs.Build(mail.currencyWidget.gameObject, "Grid", typeof(UIGrid));
        Prefabs.Build(mail.itemWidget.gameObject, "Grid", typeof(UIGrid)).GetComponent<UIGrid>().maxPerLine = 5;
        Prefabs.Build(mail.OKBtn.gameObject, "Label", typeof(UILabel));
    }

    // The quest list's scroll panel.
    public static void Quest(GameObject go)
    {
        go.GetComponent<UIQuest>().m_Scroll.gameObject.AddComponent<UIPanel>();
    }

    // A sweep's extra rewards: its item row lies in a clipped panel, and its buttons carry labels.
    public static void RaidsExAdd(GameObject go)
    {
        RaidsExAdd add = go.GetComponent<RaidsExAdd>();
        add.Scrollprent.transform.parent = Prefabs.Build(go, "Scroll", typeof(UIPanel)).transform;
        Prefabs.Build(add.AgainBtn.gameObject, "Label", typeof(UILabel));
        Prefabs.Build(add.OKBtn.gameObject, "Label", typeof(UILabel));
    }

    // The boss hub's digit sprites of the best and the guild's damage (eight and ten digits).
    public static void BossMain(GameObject go)
    {
        UIBossMain boss = go.GetComponent<UIBossMain>();
        boss.BestDamageSpriteArray = new UISprite[8];
        boss.GuildDamageSpriteArray = new UISprite[10];
        for (int i = 0; i < boss.BestDamageSpriteArray.Length; i++)
        {
            boss.BestDamageSpriteArray[i] = Prefabs.Build(go, "BestDamage" + i, typeof(UISprite)).GetComponent<UISprite>();
        }
        for (int i = 0; i < boss.GuildDamageSpriteArray.Length; i++)
        {
            boss.GuildDamageSpriteArray[i] = Prefabs.Build(go, "GuildDamage" + i, typeof(UISprite)).GetComponent<UISprite>();
        }
    }
}
