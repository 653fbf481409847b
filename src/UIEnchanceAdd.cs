using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Material window of equipment enhancement for one equipment slot of a hero.
/// </summary>
public class UIEnchanceAdd : CUIWindow
{
    public UIEquipment ItemIcon;
    public UIGrid MaterialGrid;
    public UILabel RateLabel;
    public UILabel NoMaterialLabel;
    public UIButton EnchanceButton;
    public UIButton CloseButton;

    private Hero m_Hero;
    private int m_iSlot;
    private Item m_Item;
    private Dictionary<string, int> m_Selected = new Dictionary<string, int>();

    public override string GetPath()
    {
        return "UILocal/Prefabs/UIEnchanceAdd";
    }

    public override void Initialize()
    {
        CloseButton.onClick.Add(new EventDelegate(() => OnUndo()));
        EnchanceButton.onClick.Add(new EventDelegate(_Enchance));
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }

    /// <summary>
    /// The part worn in the slot, and one slot a held item that gives enchance exp
    /// (EnchanceAddExp); a tap on a material takes one more of it (up to what is held).
    /// </summary>
    public void Init(Hero hero, int equipmentSlot)
    {
        m_Hero = hero;
        m_iSlot = equipmentSlot;
        m_Item = hero.GetPart(equipmentSlot);
        m_Selected.Clear();
        ItemIcon.RefreshEquipment(m_Item);
        int count = 0;
        foreach (Item item in Singleton<MainPlayer>.Instance.GetItemLists())
        {
            if (item.Amount <= 0 || item.EnchanceAddExp <= 0)
            {
                continue;
            }
            Item material = item;
            GameObject go = NGUITools.AddChild(MaterialGrid.gameObject, Resources.Load("UILocal/Prefabs/ItemSlot") as GameObject);
            go.name = "Material" + count++;
            go.GetComponent<ItemSlot>().SetItem(material, false);
            UIButton button = go.GetComponent<UIButton>() ?? go.AddComponent<UIButton>();
            button.onClick.Add(new EventDelegate(() => _Select(material)));
        }
        NoMaterialLabel.gameObject.SetActiveSafe(count == 0);
        MaterialGrid.Reposition();
        _Refresh();
    }

    private void _Select(Item material)
    {
        int taken;
        m_Selected.TryGetValue(material.ID, out taken);
        if (taken < material.Amount)
        {
            m_Selected[material.ID] = taken + 1;
        }
        _Refresh();
    }

    // The chosen exp added to the part's, against the next level's chance.
    private int _SelectedExp()
    {
        int exp = 0;
        foreach (KeyValuePair<string, int> kv in m_Selected)
        {
            exp += new Item(kv.Key, 1).EnchanceAddExp * kv.Value;
        }
        return exp;
    }

    private void _Refresh()
    {
        RateLabel.text = m_Item.GetEnchancePlusString(false) + " " + (m_Item.EnchanceExp + _SelectedExp()) + " (" + m_Item.EnchancePercent / 100 + "%)";
    }

    /// <summary>
    /// Sends the chosen materials (hero/enchancepart); the reply gives the part's new level and
    /// exp, and the materials are spent.
    /// </summary>
    private void _Enchance()
    {
        if (m_Selected.Count == 0)
        {
            Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI80041"));
            return;
        }
        Dictionary<string, object> items = new Dictionary<string, object>();
        foreach (KeyValuePair<string, int> kv in m_Selected)
        {
            items.Add(kv.Key, kv.Value);
        }
        Dictionary<string, object> post = new Dictionary<string, object> { { "id", m_Hero.m_iHeroID }, { "part", m_iSlot }, { "items", items } };
        CUIWebService.RequestWithConnectUI("hero/enchancepart", MiniJSON.Json.Serialize(post), true, true, result =>
        {
            Dictionary<string, object> reply = result.jsonValue.GetMap();
            Hero.Part part = m_Hero.m_listParts[m_iSlot];
            int oldPower = m_Hero.Power;
            part.m_iLevel = reply.ContainsKey("level") ? System.Convert.ToInt32(reply["level"]) : part.m_iLevel;
            part.m_iExp = reply.ContainsKey("exp") ? System.Convert.ToInt32(reply["exp"]) : part.m_iExp + _SelectedExp();
            foreach (KeyValuePair<string, int> kv in m_Selected)
            {
                Singleton<MainPlayer>.Instance.DeleteItem(kv.Key, kv.Value, true);
            }
            Singleton<CUIManager>.Instance.ShowHeroForce(oldPower, m_Hero.m_iHeroID);
            OnUndo();
        });
    }
}
