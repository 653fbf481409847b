using UnityEngine;

/// <summary>
/// Hero card of the hero list: an owned hero, one that can be summoned, or one not owned yet.
/// </summary>
public class UIHeroCard : MonoBehaviour
{
    public enum EType
    {
        eNormal,
        eNotHave,
        eSummon,
    }

    public CUIHint m_Hint;

    public void Init(Hero hero, EType type)
    {
        throw new System.NotImplementedException();
    }

    public void Refresh()
    {
        throw new System.NotImplementedException();
    }

    public CUIHint GetHint()
    {
        return m_Hint;
    }
}
