/// <summary>
/// How a player signs in to the portal; saved as an int under "ID_Select_LoginType", where an
/// account login is 1 and nothing saved reads as -1 (Undefined).
/// </summary>
public enum LoginKind
{
    Undefined = -1,
    Account = 1,
    Guest,
    Facebook,
    Google,
    Google_Server,
}
