/// <summary>
/// How a player signs in to the portal; saved as an int under "ID_Select_LoginType", where an
/// account login is 1.
/// </summary>
public enum LoginKind
{
    Undefined = 0,
    Account = 1,
    Guest,
    Facebook,
    Google,
    Google_Server,
}
