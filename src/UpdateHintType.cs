/// <summary>
/// Kinds of data change that CUIManager.UpdateHint refreshes; CUIHint objects register for one
/// or more of them.
/// </summary>
public enum UpdateHintType
{
    eQuest,
    eItem,
    eHeroPart,
    eHeroAttr,
    eSkillPoint,
    eCave,
    eGuildInstance,
    eActivityQuest,
    eFestival,
}
