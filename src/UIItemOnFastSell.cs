/*
 * Dialog for choosing which equipment rarities and which level cap a bulk sale covers. Four
 * toggles map to ItemColor flags, and two arrow buttons move the cap in steps of 5. OK combines
 * the ticked toggles into one flag value and passes it with the cap to m_fnConfirm, without
 * closing the window. SetSetting can preload the toggles and cap or hide the level row, and
 * SetSelectLabel relabels the title and OK button.
 */
using System;
using UnityEngine;

public class UIItemOnFastSell : CUIWindow
{
	/// <summary>
	/// Each value is a separate bit so several colors combine into one value; white plus blue gives
	/// 1 | 4 = 5.
	/// </summary>
	public enum ItemColor{
		none = 0,
		white = 1,
		green = 2,
		blue = 4,
		purple = 8
	}

    public UILabel Label_Title;

    public UILabel Label_White;
    public UILabel Label_Green;
    public UILabel Label_Blue;
    public UILabel Label_Purple;

    public UIToggle Check_White;
    public UIToggle Check_Green;
    public UIToggle Check_Blue;
    public UIToggle Check_Purple;

    int baseselllevel = 5;
    public UILabel Label_Level;
    public UIButton Btn_right;
    public UIButton Btn_left;

    public UILabel Label_OK;
    public UIButton Btn_OK;

    public UILabel Label_Cancel;
    public UIButton Btn_Cancel;

	public GameObject GO_Level;
    public Action<ItemColor,int> m_fnConfirm;
    public override void Initialize()
    {

        // White and green start ticked; blue and purple do not.
        Check_White.startsActive = true;
        Check_Green.startsActive = true;
        Check_Blue.startsActive = false;
        Check_Purple.startsActive = false;



        Label_Title.text = Localization.Get("UI50030");

        Label_White.text = Localization.Get("UI50031");
        Label_Green.text = Localization.Get("UI50032");
        Label_Blue.text = Localization.Get("UI50033");
        Label_Purple.text = Localization.Get("UI50034");

        // The default cap is the player's level rounded down to a multiple of 5, minus 5: level 23
        // gives 20 - 5 = 15. Below level 10 the result is 0 or less and becomes 5.
        baseselllevel = Singleton<MainPlayer>.Instance.Level / 5 * 5 - 5;


        if (baseselllevel <= 0) baseselllevel = 5;

        Label_Level.text = Localization.Get("UI50035").Replace("%level", baseselllevel.ToString());

        Label_OK.text = Localization.Get("UI50036");
        Label_Cancel.text = Localization.Get("UI70016");

        Btn_right.onClick.Add(new EventDelegate(() =>
        {
            // Raises the cap by 5 only while the result stays at or below the MaxLevel setting,
            // which is read and parsed on each click.
            if (baseselllevel + 5 <= int.Parse(CommonData.Instance.GetSetting("MaxLevel")))
            {
                baseselllevel += 5;
                Label_Level.text = Localization.Get("UI50035").Replace("%level", baseselllevel.ToString());
            }
        }));
        Btn_left.onClick.Add(new EventDelegate(() =>
        {
            // Lowers the cap only while the result stays above 0, so 5 is the floor.
            if (baseselllevel - 5 > 0)
            {
                baseselllevel -= 5;
                Label_Level.text = Localization.Get("UI50035").Replace("%level", baseselllevel.ToString());
            }
        }));


        Btn_Cancel.onClick.Add(new EventDelegate(() =>
        {
            OnUndo();
        }));
        Btn_OK.onClick.Add(new EventDelegate(() =>
        {
			// Without a confirm handler OK does nothing; with no boxes ticked the handler receives
			// ItemColor.none.
			if (m_fnConfirm != null)
			{
				ItemColor iColor = ItemColor.none;
				if (Check_White.value)iColor |= ItemColor.white;
				if (Check_Green.value)iColor |= ItemColor.green;
				if (Check_Blue.value)iColor |= ItemColor.blue;
				if (Check_Purple.value)iColor |= ItemColor.purple;

				m_fnConfirm (iColor,baseselllevel);
			}
           

        }));
    }

    public void SetSetting(bool white, bool green, bool blue, bool purple,int level)
    {
        Check_White.value = white;
        Check_Green.value = green;
        Check_Blue.value = blue;
        Check_Purple.value = purple;
		// A negative level hides the level row and keeps the current cap, which is still passed on
		// confirm.
		if (level < 0) 
		{
			GO_Level.SetActiveSafe(false);
		}
		else 
		{
			GO_Level.SetActiveSafe(true);
			baseselllevel = level;
			Label_Level.text = Localization.Get ("UI50035").Replace ("%level", baseselllevel.ToString ());
		}

    }

    public void SetSelectLabel()
    {
        Label_Title.text = Localization.Get("UI50054");
        Label_OK.text = Localization.Get("UI40021");
    }
    public override string GetPath()
    {
        return "UILocal/Prefabs/BackPack/UIItemOnFastSell";
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }

}
