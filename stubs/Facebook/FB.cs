// Stand-in for the Facebook SDK's FB: nobody is ever signed in, so there is no user ID and no access token, and a
// graph call answers with the SDK's error for a user that is not signed in.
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

    public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback, UnityEngine.WWWForm formData)
    {
        callback(new FBResult(string.Empty, "No access token: the user is not signed in"));
    }
}

public delegate void FacebookDelegate(FBResult result);

// A graph call's answer: its text, or its error.
public class FBResult
{
    public readonly string Text;
    public readonly string Error;

    public FBResult(string text, string error)
    {
        Text = text;
        Error = error;
    }
}

namespace Facebook
{
    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }
}
