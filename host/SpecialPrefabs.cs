// The special instances' prefab content that the code reads from its fields' objects: the cave window's
// stage slots (SpecialInstanceSlot, four levels under the window it finds there) and the difficulty
// window's level nodes (UILevel buttons, each with its picture).
using UnityEngine;

public static class SpecialPrefabs
{
    // Two stage slots in the scroll view's grid: the cave 9001 and the festival's stage 9002.
    public static void CaveInstance(GameObject go)
    {
        GameObject grid = Prefabs.Build(go.GetComponent<UISpeciaInstance>().scrollpanel.gameObject, "Grid");
        int[] stages = { 9001, 9002 };
        for (int i = 0; i < stages.Length; i++)
        {
            GameObject cell = Prefabs.Build(grid, "Cell" + i);
            cell.transform.localPosition = new Vector3(i * 300f, 0f, 0f);
            GameObject slot = new GameObject("Stage" + stages[i]);
            slot.SetActive(false);
            slot.transform.parent = cell.transform;
            Prefabs.Fill(slot, slot.AddComponent<UIButton>());
            SpecialInstanceSlot stage = slot.AddComponent<SpecialInstanceSlot>();
            Prefabs.Fill(slot, stage);
            stage.stageID = stages[i];
            slot.SetActive(true);
        }
    }

    // Three level nodes, buttons named Level_1 to Level_3, each with its picture.
    public static void SelectDifficult(GameObject go)
    {
        UISelectDifficult select = go.GetComponent<UISelectDifficult>();
        // The stamina cost stands in a row of its own, which hides while no try is left.
        select.staminaCost.transform.parent = Prefabs.Build(go, "StaminaRow").transform;
        // An activity's stamina row, tries and buy button stand in its part, hidden until IsActiveQuest shows it.
        select.staminaCost2.transform.parent = Prefabs.Build(select.spriteObject2, "StaminaRow2").transform;
        select.Timescount2.transform.parent = select.BuyTimesBtn2.transform.parent = select.spriteObject2.transform;
        select.spriteObject2.SetActive(false);
        for (int i = 0; i < 3; i++)
        {
            UILevel level = LevelNode(select.panel.transform, i, new Vector3(i * 200f, 0f, 0f));
            Prefabs.Build(level.gameObject, "Icon", typeof(UITexture));
            level.gameObject.SetActive(true);
            select.LevelList.Add(level);
        }
    }

    // A level button named Level_1 and on (i from 0), built inactive for the caller to complete and show.
    private static UILevel LevelNode(Transform parent, int i, Vector3 position)
    {
        GameObject node = new GameObject("Level_" + (i + 1));
        node.SetActive(false);
        node.transform.parent = parent;
        node.transform.localPosition = position;
        node.AddComponent<UIButton>();
        node.AddComponent<BoxCollider>();
        UILevel level = node.AddComponent<UILevel>();
        level.Type = LevelType.Level;
        return level;
    }

    // The activity quests' subs and quest rows are cells of vertical wraps (indices 0 down), four each; a
    // row's reward slots are copies of the item slot prefab.
    public static void ActivityQuest(GameObject go)
    {
        UIActivityQuest quest = go.GetComponent<UIActivityQuest>();
        quest.QuestPanel.gameObject.AddComponent<UIScrollView>().movement = UIScrollView.Movement.Vertical;
        quest.QuestWrap.transform.parent = quest.QuestPanel.transform;
        quest.SubWrap.gameObject.AddComponent<UIScrollView>().movement = UIScrollView.Movement.Vertical;
        // The fund's buy panel holds its button, text and picture.
        quest.BuyBtn.transform.parent = quest.BuyText.transform.parent = quest.BuyTexture.transform.parent = quest.Buy_UI.transform;
        foreach ((UIWrapContent wrap, System.Type cell) in new[] { (quest.SubWrap, typeof(ActivityQuestSubBtn)), (quest.QuestWrap, typeof(ActivityQuestSlot)) })
        {
            for (int i = 0; i < 4; i++)
            {
                GameObject row = Prefabs.Build(wrap.gameObject, "Cell" + i, cell);
                row.transform.localPosition = new Vector3(0f, -i * wrap.itemSize, 0f);
                ActivityQuestSlot slot = row.GetComponent<ActivityQuestSlot>();
                if (slot != null)
                {
                    // A row's button (with its sprite and label) sits under its shown part, the VIP charge's label on its
                    // button, its VIP label in a frame of its own.
                    slot.m_btn.transform.parent = slot.showgo.transform;
                    slot.m_btnLabel.transform.parent = slot.m_btnSprite.transform.parent = slot.m_btn.transform;
                    slot.VipChargelb.transform.parent = slot.VipChargeBtn.transform;
                    // The frame waits hidden until a row with a VIP bonus shows it.
                    slot.Vip.transform.parent = Prefabs.Build(slot.showgo, "VipFrame").transform;
                    slot.Vip.transform.parent.gameObject.SetActive(false);
                    slot.itemPrefab = Resources.Load("UILocal/Prefabs/ItemSlot") as GameObject;
                }
                ActivityQuestSubBtn sub = row.GetComponent<ActivityQuestSubBtn>();
                if (sub != null)
                {
                    // A sub's button is its sprite, with its label and mark on it: hiding the sprite hides the sub.
                    Object.DestroyImmediate(sub.m_sprite.gameObject);
                    sub.m_sprite = sub.m_btn.gameObject.AddComponent<UISprite>();
                    sub.m_label.transform.parent = sub.m_btn.transform;
                    sub.Notify.transform.parent = sub.m_btn.transform;
                }
            }
        }
    }

    // An expedition map: three level doors (ExpeditionStage, each its own level button, door animation and rock).
    public static void ExpeditionMap(GameObject go)
    {
        for (int i = 0; i < 3; i++)
        {
            UILevel level = LevelNode(go.transform, i, new Vector3(i * 300f - 300f, 0f, 0f));
            GameObject node = level.gameObject;
            node.AddComponent<UISprite>();
            ExpeditionStage stage = node.AddComponent<ExpeditionStage>();
            stage.type = LevelType.Level;
            stage.uiLevel = level;
            stage.ani = node.AddComponent<Animation>();
            stage.ani.AddClip(new AnimationClip(), "ID_infDungeon_door01_stay_w");
            stage.ClearSprite = Prefabs.Build(node, "ClearSprite", typeof(UISprite));
            // The rock before the door: the end of its start clip (the map's number, the level's; a second
            // long) opens the next door after a clear.
            AnimationClip rock = new AnimationClip();
            rock.SetCurve(string.Empty, typeof(Transform), "localPosition.y", AnimationCurve.Linear(0f, 0f, 1f, 0f));
            stage.RockAni = Prefabs.Build(node, "Rock", typeof(Animation)).GetComponent<Animation>();
            stage.RockAni.AddClip(rock, "UIexpedition0" + go.name.Substring(go.name.Length - 1) + "_" + (i + 1) + "_start");
            node.SetActive(true);
        }
    }

    // A door's effect: its opening burst and its loop, whose particle (with its material) the code gives the star texture.
    public static void DoorEffect(GameObject go)
    {
        Prefabs.Build(go, "open_01");
        GameObject particle = Prefabs.Build(Prefabs.Build(go, "01"), "sword_154", typeof(ParticleSystem), typeof(MeshRenderer));
        particle.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Mobile/Particles/Additive"));
    }

    // The trace back window: its three tabs, cells of a vertical wrap in the left scroll view, each a button
    // with its label and hint; each reward place holds an item slot; the buy button scales when pressed.
    public static void TraceBack(GameObject go)
    {
        UITraceBack back = go.GetComponent<UITraceBack>();
        back.m_LeftScrollView.movement = UIScrollView.Movement.Vertical;
        back.m_LeftScrollView.gameObject.AddComponent<UIPanel>();
        back.m_LeftWrap.transform.parent = back.m_LeftScrollView.transform;
        for (int i = 0; i < 3; i++)
        {
            GameObject tab = Prefabs.Build(back.m_LeftWrap.gameObject, "Tab" + i, typeof(UIButton));
            tab.transform.localPosition = new Vector3(0f, -i * back.m_LeftWrap.itemSize, 0f);
            Prefabs.Build(tab, "Label", typeof(UILabel));
            Prefabs.Build(tab, "Notify", typeof(CUIHint));
        }
        // The quest list's template row, which ShowQuest copies: its name, reward grid, button with its label,
        // state and progress.
        back.m_QuestScroll.movement = UIScrollView.Movement.Vertical;
        back.m_QuestWrap.transform.parent = back.m_QuestScroll.transform;
        GameObject row = Prefabs.Build(back.m_QuestWrap.gameObject, "Row0");
        Prefabs.Build(row, "Name", typeof(UILabel));
        Prefabs.Build(row, "Grid", typeof(UIGrid));
        Prefabs.Build(Prefabs.Build(row, "Button", typeof(UIButton)), "Label", typeof(UILabel));
        Prefabs.Build(row, "State", typeof(UILabel));
        Prefabs.Build(row, "Progress", typeof(UILabel));
        foreach (UILoadCommon place in back.m_RewardItemParent)
        {
            Prefabs.Build(place.gameObject, "ItemSlot", typeof(ItemSlot));
        }
        back.m_RewardBuyButton.gameObject.AddComponent<UIButtonScale>();
        back.m_RewardReceiveButton.transform.parent = back.m_RewardReceive.transform;
        back.m_RewardBuyButton.transform.parent = back.m_RewardBuy.transform;
        back.m_RewardBuyPrice.transform.parent = back.m_RewardBuy.transform;
        // The gifts page holds its reward places, the take and the bundle (its old price, and its button's
        // label on the button); the quests page holds its panel and list. src shows one page a tab.
        back.m_RewardBuyFakePrice.transform.parent = back.m_RewardBuy.transform;
        back.m_RewardBuyButtonLabel.transform.parent = back.m_RewardBuyButton.transform;
        foreach (UILoadCommon place in back.m_RewardItemParent)
        {
            place.transform.parent = back.m_Reward.transform;
        }
        back.m_RewardReceive.transform.parent = back.m_RewardBuy.transform.parent = back.m_Reward.transform;
        back.m_QuestPanel.transform.parent = back.m_QuestScroll.transform.parent = back.m_Quest.transform;
    }
}
