/// <summary>
/// The player's Facebook sign-in, as the Facebook SDK reports it.
/// </summary>
public static class FacebookManager
{
    public static bool IsLoggedIn
    {
        get { return !string.IsNullOrEmpty(FB.AccessToken); }
    }
}
