// Stand-in for Google Play Games' PlayGamesClientConfiguration: the settings handed to PlayGamesPlatform.InitializeInstance.
namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}
