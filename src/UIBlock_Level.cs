/*
 * Shows one place where an item drops as a clickable entry with an icon and a name, for the item
 * detail window. SetLevel sends the stage down one of two paths. A stage that is not a guide stage
 * appears only if the drop guide table marks it, and a click opens the drop guide window. A guide
 * stage takes its icon from a monster and its name from the level table, and a click either enters
 * the battle through OnGo or shows an alert. The item id given to SetLevel is kept, so a normal or
 * elite battle started here records it as the raid target.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class UIBlock_Level : MonoBehaviour
{
    public UILevel Stage;
    public UILabel StageName;
    public UITexture HeroIcon;
    public UIButton Block;
    /// <summary>
    /// Set by SetLevel, then passed to the raid target in OnGo and to the drop guide window in
    /// OnSpecialGo.
    /// </summary>
    private string ItemID = "0";

    public void SetLevel(string itemID, int _stageid)
    {
        ItemID = itemID;
        Stage.LevelID = _stageid;
        // Cleared first because every branch below appends the name with +=.
        StageName.text = string.Empty;
        if (!CommonData.Instance.IsStageGuide(_stageid))
        {
            var isVersion = CommonData.Instance.IsItemDropGuideVersion(_stageid);
            var icon = CommonData.Instance.GetItemDropGuideIcon(_stageid);

            // A stage that the drop guide table does not mark hides the whole entry and gets no
            // click handler.
            if (isVersion)
            {
                HeroIcon.mainTexture = Resources.Load("Texture/Icon/" + icon) as Texture;
                string levelName = CommonData.Instance.GetItemDropGuideName(_stageid);
                StageName.text += levelName;

                // The closure captures _stageid, so each entry opens the guide for its own stage.
                Block.onClick.Add(new EventDelegate(delegate
                {
                    OnSpecialGo(_stageid);
                }));
            }
            else
            {
                gameObject.SetActiveSafe(false);
            }
            
        }
        else
        {
            Dictionary<string, string> _data = CommonData.Instance.getEnemyID(_stageid, 5);

            // A missing MonID gives 0. The id is then mapped with GetNewMonsterTableKey before its
            // Icon column is read from the monster table.
            int _monsterID = _data.ContainsKey("MonID") ? int.Parse(_data["MonID"]) : 0;

            _monsterID = MonsterInfo.GetNewMonsterTableKey(_monsterID);

            HeroIcon.mainTexture = Resources.Load("Texture/Icon/" + CommonData.Instance.mMonsterTable.GetValue<string>(_monsterID, "Icon")) as Texture;

            // A cave stage replaces the monster icon with a fixed reward icon. Normal and elite
            // stages use the short level name, and elite ones are recolored. Any other type uses
            // the localized level name.
            var eType = BattleInfo.getLevelBattleType(_stageid);
            if (eType == BattleType.Cave)
            {
                HeroIcon.mainTexture = Resources.Load("Texture/Icon/ID_icon_reward04") as Texture;
                string levelName = Localization.Get(CommonData.Instance.mLevelTable.GetValue<string>(_stageid, "LevelNameID"));
                StageName.text += levelName;
            }
            else if (eType == BattleType.Normal || eType == BattleType.Elite)
            {
                string levelName = CommonData.Instance.mLevelTable.GetValue<string>(_stageid, "LevelTipID");
                StageName.text += CommonData.Instance.getSimpleLevelName(_stageid);
                if (eType == BattleType.Elite) Singleton<CUIManager>.Instance.SetEliteStageColor(StageName);
            }
            else
            {
                string levelName = Localization.Get(CommonData.Instance.mLevelTable.GetValue<string>(_stageid, "LevelNameID"));
                StageName.text += levelName;
            }

            // A click enters the stage only if the player has it open. A closed cave stage whose
            // system is already unlocked at the player's level shows alert UI80098, and every
            // other closed case shows UI80026.
            Block.onClick.Add(new EventDelegate(delegate
            {
                if (Singleton<MainPlayer>.Instance.IsLevelOpen(_stageid))
                {
                    OnGo(_stageid);
                }
                else if (eType == BattleType.Cave && CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "Cave"))
                {
                    Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI80098"));
                }
                else
                {
                    Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI80026"));
                }
            }));
        }

        // The inner level button's collider is switched off, so the entry responds to clicks only
        // through Block.
        Stage.LevelBtn.collider.enabled = false;
    }
    /// <summary>
    /// Opens the screen for the stage's battle type. Normal and elite stages open the battle window
    /// for the stage and record the raid target item, amount 0 and the stage id on BattleInfo. Cave
    /// and expedition open their own windows only once their system is unlocked at the player's
    /// level. Any other type does nothing.
    /// </summary>
    private void OnGo(int _stageid)
    {
        var eType = BattleInfo.getLevelBattleType(_stageid);
        switch (eType)
        {
            case BattleType.Normal:
            case BattleType.Elite:
                UIBattleSetting battlesetting = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Battle/UIBattle", true, true, false, false).GetComponent<UIBattleSetting>();
                battlesetting.setBattleUI(_stageid);
                Singleton<BattleInfo>.Instance.RaidsTargetItem = new Item(ItemID, 1);
                Singleton<BattleInfo>.Instance.RaidsTargetItemAmount = 0;
                Singleton<BattleInfo>.Instance.RaidsLevelID = _stageid;

                break;
            case BattleType.Cave:
                if (CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "Cave"))
                {
                    Hide();
                    Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Battle/UICaveInstance", true, true, true, false);
                }
                break;
            case Game.BattleType.Expedition:
                if (CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "Expedition"))
                {
                    Hide();
                    Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Expedition/UIExpedition", true, true, false, true);
                }
                break;
        }        
    }

    /// <summary>
    /// Bound only for entries from the drop guide table. A guide stage goes to OnGo; any other
    /// stage opens the drop guide window with the stage and the stored item id.
    /// </summary>
    private void OnSpecialGo(int _stageid)
    {
        if (CommonData.Instance.IsStageGuide(_stageid))
        {
            OnGo(_stageid);
        }
        else
        {
            Singleton<CUIManager>.Instance.ShowItemDropGuideWindow(_stageid, null, ItemID);
        }
    }

    private void _ShowSystemAlertMessge(string label)
    {
        // Fills the %level placeholder of UI1007 with the level at which the named system opens.
        Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI1007").Replace("%level", CommonData.Instance.SystemOpenLevel(label).ToString()));
    }

    public void Show()
    {
    }

    public void Hide()
    {
    }
}
