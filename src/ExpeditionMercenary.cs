/// <summary>
/// The mercenary hired for the current expedition: the owner's account, the uses so far and the hero.
/// </summary>
public class ExpeditionMercenary
{
    public int Account;
    public int Count;
    public Hero hero;
}
