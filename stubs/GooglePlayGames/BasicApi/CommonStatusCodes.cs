// Stand-in for Google Play Games' CommonStatusCodes: the status handed with a server auth code.
namespace GooglePlayGames.BasicApi
{
    public enum CommonStatusCodes
    {
        SignInRequired
    }
}
