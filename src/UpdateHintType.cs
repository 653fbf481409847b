/// <summary>
/// Kinds of hint marks refreshed together through CUIManager.UpdateHint and UpdateOneTypeHint.
/// </summary>
public enum UpdateHintType
{
    eQuest,
    eActivityQuest,
    eCave,
    eFestival,
    eGuildInstance,
    eHeroAttr,
    eHeroPart,
    eItem,
    eSkillPoint,
}
