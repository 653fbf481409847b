// Stand-in for the Facebook SDK's FB: nobody is ever signed in, so there is no user ID and no access token.
public static class FB
{
    public static string UserId
    {
        get { return string.Empty; }
    }

    public static string AccessToken
    {
        get { return string.Empty; }
    }
}
