/*
 * Fills a scrollable grid with one item per row of a fetter table entry, reusing item objects from
 * earlier calls and loading more from a prefab when needed. It also reads the player's fetter
 * record for that fetter and keeps the hero IDs of up to two equipped entries. Those two IDs are
 * sent to the fetter manager when a different fetter is shown or when the component is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIHeroDataFetter : MonoBehaviour {
    public UIScrollView scrollView;
    public UIGrid _grid;

    public System.Action RefreshUIHeroData;

    //需要特殊处理的装备
    private int fetterID = 0;
    /// <summary>
    /// Hero IDs of the equipped entries, where 0 means no hero is recorded.
    /// </summary>
    private int equip1 = 0;
    private int equip2 = 0;

    List<UIHeroFetterItem> fetterList = new List<UIHeroFetterItem>();

    public void Init(int id) {
        // Sends the state of the fetter being replaced before the slots are cleared; calling Init
        // again with the same id sends nothing.
        if(fetterID != 0 && fetterID != id) {
            Singleton<MainPlayer>.Instance.fetterManager.SendEquip(fetterID, equip1, equip2);
        }

        equip1 = 0;
        equip2 = 0;

        fetterID = id;

        scrollView.enabled = true;
        // Hides every pooled item first, so items beyond this fetter's row count stay hidden.
        for(int i = 0, j = fetterList.Count; i < j; ++i) {
            fetterList[i].gameObject.SetActiveSafe(false);
        }

        int count = CommonData.Instance.mMainFetter.GetIDCount(id);
        for(int i = 0; i < count; ++i) {
            int hero = CommonData.Instance.mMainFetter.GetValue<int>(fetterID, i, "FetterHero", 0);
            string name = Localization.Get(CommonData.Instance.mMainFetter.GetValue<string>(fetterID, i, "FetterName", null));
            int maxLevel = CommonData.Instance.mMainFetter.GetValue<int>(fetterID, i, "FetterMaxLevel", 0);
            int maxColor = CommonData.Instance.mMainFetter.GetValue<int>(fetterID, i, "FetterMaxColor", 0);

            if(i < fetterList.Count) {
                fetterList[i].gameObject.SetActiveSafe(true);
                UIHeroFetterItem fetterItem = fetterList[i];
                fetterItem.Init(fetterID, hero, name, maxLevel, maxColor);
                fetterItem.RefreshUIHeroData = this.RefreshUIHeroData;
            } else {
                GameObject go = NGUITools.AddChild(_grid.gameObject, Resources.Load("UILocal/Prefabs/Hero/UIHeroFetterItem") as GameObject);
                UIHeroFetterItem fetterItem = go.GetComponent<UIHeroFetterItem>();
                fetterItem.Init(fetterID, hero, name, maxLevel, maxColor);
                fetterItem.RefreshUIHeroData = this.RefreshUIHeroData;
                fetterList.Add(fetterItem);
            }
        }

        //获取上阵的装备状态
        if(Singleton<MainPlayer>.Instance.fetterManager.FetterRecord.ContainsKey(fetterID)) {
            for(int i = 0, j = Singleton<MainPlayer>.Instance.fetterManager.FetterRecord[fetterID].Count; i < j; ++i) {
                // Takes the first two equipped records in list order. For example, with records A
                // (not equipped), B, C and D (all equipped), equip1 becomes B, equip2 becomes C,
                // and D is ignored.
                if(equip1 == 0) {
                    if(Singleton<MainPlayer>.Instance.fetterManager.FetterRecord[fetterID][i].Equip) {
                        equip1 = Singleton<MainPlayer>.Instance.fetterManager.FetterRecord[fetterID][i].HeroID;
                    }
                } else if(equip2 == 0 && Singleton<MainPlayer>.Instance.fetterManager.FetterRecord[fetterID][i].Equip) {
                    equip2 = Singleton<MainPlayer>.Instance.fetterManager.FetterRecord[fetterID][i].HeroID;
                }
            }
        }

        _grid.Reposition();
        scrollView.ResetPosition();
        // With fewer than four items, scrolling is turned off after the position reset.
        if(count < 4) {
            scrollView.enabled = false;
        }
    }

    void OnDestroy() {
        Singleton<MainPlayer>.Instance.fetterManager.SendEquip(fetterID, equip1, equip2);
    }
}
