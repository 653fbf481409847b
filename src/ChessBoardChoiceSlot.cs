using UnityEngine;

/// <summary>
/// One hero of the chess board's hero choice; choosing it calls the choice action with its power,
/// hero ID and itself. It shows the hero, the bonus it would give (in hundredths, 250 as "+2.5"),
/// the board it already sits on, a frame when it is the board's own hero and a mark when chosen.
/// </summary>
public class ChessBoardChoiceSlot : MonoBehaviour
{
    public UIHeroIcon m_Icon;
    public UILabel m_Power;
    public UILabel m_Pos;
    public GameObject m_Frame;
    public GameObject m_Chosen;
    public UIButton m_Button;

    public void SettingUI(int heroID, int pos, int power, bool showIconFrame, System.Action<int, int, ChessBoardChoiceSlot> onChoice, bool setIcon)
    {
        Hero hero = Singleton<MainPlayer>.Instance.GetHeroByID(heroID);
        if (hero != null)
        {
            m_Icon.Init(hero, null, UIHeroIcon.Type.eNormal);
        }
        m_Power.text = "+" + (power / 100.0f);
        m_Pos.text = pos != 0 ? Localization.Get(CommonData.Instance.mChessBoardTable.GetValue<string>(pos, "Text", string.Empty)) : string.Empty;
        m_Frame.SetActiveSafe(showIconFrame);
        m_Button.onClick.Clear();
        m_Button.onClick.Add(new EventDelegate(() =>
        {
            setIconType(true);
            if (onChoice != null)
            {
                onChoice(power, heroID, this);
            }
        }));
        setIconType(setIcon);
    }

    /// <summary>
    /// Marks the slot as the chosen one or not.
    /// </summary>
    public void setIconType(bool chosen)
    {
        m_Chosen.SetActiveSafe(chosen);
    }
}
