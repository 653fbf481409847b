// Stand-in for Google Play Games' local user: the player of this device, never signed in here.
namespace GooglePlayGames
{
    public class PlayGamesLocalUser
    {
        public bool authenticated
        {
            get { return false; }
        }

        public string id
        {
            get { return string.Empty; }
        }

        public string userName
        {
            get { return string.Empty; }
        }
    }
}
