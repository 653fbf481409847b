/// <summary>
/// Ids the game's records are kept under.
/// </summary>
public class Database
{
    /// <summary>
    /// Quest record types, passed as ints to MainPlayer.QuestAddRecord.
    /// </summary>
    public static class eQuestInfo
    {
        public const int eStamina = 12;
        public const int eStamina5 = 13;
    }
}
