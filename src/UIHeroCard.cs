/// <summary>
/// Hero card of the hero list (UIHeroView): the list entry UIHero under the name this version's
/// list gives it; the list's cell takes the taps.
/// </summary>
public class UIHeroCard : UIHero
{
    public void Init(Hero hero, EType type)
    {
        Init(hero, type, null);
    }

    public CUIHint GetHint()
    {
        return m_Hint;
    }
}
