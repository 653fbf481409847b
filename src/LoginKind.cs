/// <summary>
/// The way the player signed in.
/// </summary>
public enum LoginKind
{
    Undefined,
    Guest,
    Account,
    Facebook,
    Google,
    Google_Server,
}
