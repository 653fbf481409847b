/*
 * Shows today's guild activity, capped at 600, over the "GuildActivePerson" setting, and anchors
 * its widget to a given object.
 */
using System;
using UnityEngine;


public class UIGuildStaminaInfo : CUIWindow
{
    public UIWidget _wi;
    public UILabel _text;
    public override void Initialize()
    {
        string a = string.Empty;
        // Counts of 600 or more show as 600, so 750 becomes "600/…".
        if (Singleton<MainPlayer>.Instance.TodayGuildActive >= 600)
        {
            a = "600";
        }
        else
        {
            a = Convert.ToString(Singleton<MainPlayer>.Instance.TodayGuildActive);
        }
        _text.text = a + "/" + Convert.ToString(CommonData.Instance.GetSetting("GuildActivePerson"));
    }

    public void SetUI(GameObject ga)
    {
        // Offsets are left, bottom, right and top, in pixels from the target.
        _wi.SetAnchor(ga, -90, -90, 200, -50);
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/Guild/UIGuildStaminaInfo";
    }

    public override bool OnUndo()
    {
        return true;
    }
}
