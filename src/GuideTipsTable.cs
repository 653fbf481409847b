/// <summary>
/// Guide tips. Type is the kind of thing a guide step points at; its name is the type key of a
/// NewGuideButton.
/// </summary>
public class GuideTipsTable
{
    public enum Type
    {
        Button,
    }
}
