/*
 * Shows a scrolling grid of the player's heroes, four per row, and lets the player pick one as the
 * profile icon. Initialize collects the hero IDs whose table entry names itself as its main ID,
 * sizes the wrap content to the row count, and fills each row lazily in onInitializeItem. A click
 * stores the hero's skin ID, or the hero ID when the hero is not found, in IconName and calls
 * OnUndo. OnUndo saves the icon if it changed, invokes Refresh, sends a tracking event and closes.
 */
using UnityEngine;
using System.Collections.Generic;

using System;




public class LobbySelectIcon : CUIWindow
{
    public string IconName = string.Empty;
    public UIButton CloseBtn;
    public UIGrid grid;
    public UIPanel scrollviewpanel;

    public UIWrapContent WrapContent;

    public Action Refresh;

    public override void Initialize()
    {

        IconName = Singleton<MainPlayer>.Instance.IconHero;

        // Puts the scroll panel one depth above the window's own panel so the grid draws on top.
        scrollviewpanel.depth = this.GetComponent<UIPanel>().depth + 1;

        CloseBtn.onClick.Add(new EventDelegate(OnClose));


        List<int> heroIDList = new List<int>();
        foreach (var value in Singleton<MainPlayer>.Instance.Heros.GetHeroIDLists())
        {

            // Keeps only heroes whose HeroDataMainID equals their own ID, so each main entry
            // appears once.
            if (CommonData.Instance.mHeroTable.GetValue<int>(value, "HeroDataMainID", 0) == value)
            {
                heroIDList.Add(value);
            }
        }

        // Rows run from 0 down to minIndex. With 10 heroes, minIndex is -2, so rows 0, -1 and -2
        // start at heroes 0, 4 and 8. Row -2 shows heroes 8 and 9 and hides the other two cells.
        WrapContent.minIndex = -(heroIDList.Count / 4);
        WrapContent.maxIndex = 0;

        // Rows are recycled, so each cell clears its click handlers before adding one; a reused
        // row then fires only for the heroes it now shows. Cell i shows hero Abs(index*4)+i and is
        // hidden past the end of the list.
        WrapContent.onInitializeItem = ( GameObject go, int Wrap, int index) =>{
     
           IconGridCtrl icon = go.GetComponent<IconGridCtrl>();

            if (heroIDList.Count > Mathf.Abs(index * 4))
            {

                icon.Icon1.gameObject.SetActiveSafe(true);
                icon.Icon1.Init(HeadIcon.IconType.Hero, getHeroID(heroIDList[Mathf.Abs(index * 4) + 0]));

                icon.Icon1.button.onClick.Clear();
                icon.Icon1.button.onClick.Add(new EventDelegate(() =>
                {
                    IconName = Convert.ToString(getHeroID(heroIDList[Mathf.Abs(index * 4) + 0]));
                    OnUndo();
                }));
            }
            else
            {
                icon.Icon1.gameObject.SetActiveSafe(false);
            }


            if (heroIDList.Count > Mathf.Abs(index * 4) + 1)
            {
                icon.Icon2.gameObject.SetActiveSafe(true);
                icon.Icon2.Init(HeadIcon.IconType.Hero, getHeroID(heroIDList[Mathf.Abs(index * 4) + 1]));

                icon.Icon2.button.onClick.Clear();
                icon.Icon2.button.onClick.Add(new EventDelegate(() =>
                {
                    IconName = Convert.ToString(getHeroID(heroIDList[Mathf.Abs(index * 4) + 1]));
                    OnUndo();
                }));
            }
            else
            {
                icon.Icon2.gameObject.SetActiveSafe(false);
            }


            if (heroIDList.Count > Mathf.Abs(index * 4) + 2)
            {
                icon.Icon3.gameObject.SetActiveSafe(true);
                icon.Icon3.Init(HeadIcon.IconType.Hero, getHeroID(heroIDList[Mathf.Abs(index * 4) + 2]));

                icon.Icon3.button.onClick.Clear();
                icon.Icon3.button.onClick.Add(new EventDelegate(() =>
                {
                    IconName = Convert.ToString(getHeroID(heroIDList[Mathf.Abs(index * 4) + 2]));
                    OnUndo();
                }));
            }
            else
            {
                icon.Icon3.gameObject.SetActiveSafe(false);
            }

            if (heroIDList.Count > Mathf.Abs(index * 4) + 3)
            {
                icon.Icon4.gameObject.SetActiveSafe(true);
                icon.Icon4.Init(HeadIcon.IconType.Hero, getHeroID(heroIDList[Mathf.Abs(index * 4) + 3]));

                icon.Icon4.button.onClick.Clear();
                icon.Icon4.button.onClick.Add(new EventDelegate(() =>
                {
                    IconName = Convert.ToString(getHeroID(heroIDList[Mathf.Abs(index * 4) + 3]));
                    OnUndo();
                }));
            }
            else
            {
                icon.Icon4.gameObject.SetActiveSafe(false);
            }


        };

    }
    public override string GetPath() { return "UILocal/Prefabs/SelectIcon"; }

    /// <summary>
    /// Also runs on back. Refresh is invoked only when the icon changed, so the opener must have
    /// assigned it for that case.
    /// </summary>
    public override bool OnUndo()
    {
        string s = IconName;
        if (Singleton<MainPlayer>.Instance.IconHero != s)
        {
            Singleton<MainPlayer>.Instance.IconHero = s;
            Singleton<MainPlayer>.Instance.SaveIcon();

            Refresh();

            GALVOTIXPlugin.Instance.sendGATrackEvent("SwitchHero","15.HeadChange");
        }
        OnClose();

        return true;
    }

    /// <summary>
    /// Resets the scroll view to its start once the window exists.
    /// </summary>
    void Start()
    {
        UIScrollView scrollView = scrollviewpanel.GetComponent<UIScrollView>();
        scrollView.ResetPosition();
    }


    /// <summary>
    /// Returns the owned hero's SkinID; if the player has no such hero, the ID is returned
    /// unchanged.
    /// </summary>
    int getHeroID(int ID)
    {

        Hero _hero = Singleton<MainPlayer>.Instance.GetHeroByID(ID);
        if (_hero != null)
        {
            ID = _hero.SkinID;
        }
        return ID;
    }
}
