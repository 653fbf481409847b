/// <summary>
/// Money kinds of CUIManager.ShowNoMoneyDialog, as item table IDs (see MainPlayer.MoneyTypetoTable).
/// </summary>
public enum RssType
{
    GEM = 2,
}
