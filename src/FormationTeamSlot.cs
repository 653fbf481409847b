/*
 * Sets up one hero cell in the formation team list, either hidden when blank or as a hero icon
 * that shows the hero's total power. The icon's style depends on the cell type. A click on the
 * icon first reports the cell's hero id and the cell itself through the SetHero callback, then
 * runs the plain click action, and SetNormal and SetSelect later change only the icon's look.
 */
using UnityEngine;
using System;

public class FormationTeamSlot : MonoBehaviour
{
    public UILabel m_MainPower;
    public GameObject m_BotInfo;
    public UIHeroIcon m_HeroIcon;

    Action<int, FormationTeamSlot> m_setHero;
    int m_HeroID;
    int m_Type;

    /// <summary>
    /// For any type other than BLANK, h must be non-null, since its power is read. m_HeroID changes
    /// only when a hero is given, so a blank cell keeps the id from its previous hero.
    /// </summary>
    public void SettingUI(int type, Hero h = null, Action Onclick = null, Action<int, FormationTeamSlot> SetHero = null)
    {
        m_Type = type;

        if (h != null)
        {
            m_HeroID = h.m_iHeroID;

            // Registers the icon button for the new-player guide under this hero's id.
            NewGuideButton.AddNewGuideButton(m_HeroIcon.m_Button.gameObject, "Hero", "UIFormationTeam", m_HeroID.ToString(), null, true);
        }

        m_setHero = SetHero;

        if (type == (int)CommonData.FTTYPE.BLANK)
        {
            m_HeroIcon.SetType(UIHeroIcon.Type.eHide);
            m_BotInfo.SetActiveSafe(false);
        }
        else
        {
            m_BotInfo.SetActiveSafe(true);

            // Clears the icon's earlier handlers before Init attaches the new click closure.
            m_HeroIcon.ClearEvent();
            // The power shown is the hero's own power plus GetOtherAddPower.
            m_MainPower.text = Convert.ToString(h.Power + h.GetOtherAddPower());
            switch (type)
            {
                case (int)CommonData.FTTYPE.NORMAL:
                    SetHeroIcon(h, Onclick, UIHeroIcon.Type.eNormal);
                    break;
                case (int)CommonData.FTTYPE.FIGHTING:
                    SetHeroIcon(h, Onclick, UIHeroIcon.Type.eSelect);
                    m_HeroIcon.SetSelectText(Localization.Get("UI310027"));
                    break;
                case (int)CommonData.FTTYPE.OTHER:
                    SetHeroIcon(h, Onclick, UIHeroIcon.Type.eSelect);
                    m_HeroIcon.SetSelectText(string.Empty);
                    break;
                default:
                    SetHeroIcon(h, Onclick, UIHeroIcon.Type.eNormal);
                    break;
            }
        }
    }

    /// <summary>
    /// The closure reads m_setHero and m_HeroID when clicked, so it uses the values from the latest
    /// SettingUI call and not those at setup.
    /// </summary>
    void SetHeroIcon(Hero h, Action a, UIHeroIcon.Type type)
    {
        m_HeroIcon.Init(h, () =>
        {
            if (m_setHero != null)
            {
                m_setHero(m_HeroID, this);
            }
            if (a != null)
            {
                a();
            }
        }, type);
    }

    public void SetNormal()
    {
        m_HeroIcon.SetType(UIHeroIcon.Type.eNormal);
    }

    public void SetSelect()
    {
        m_HeroIcon.SetType(UIHeroIcon.Type.eSelect);
    }
}
