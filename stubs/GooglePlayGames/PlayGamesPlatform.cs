// Stand-in for Google Play Games' PlayGamesPlatform: a sign-in stand-in where nobody is ever signed in.
using System;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private static PlayGamesPlatform s_instance;
        private readonly PlayGamesLocalUser m_localUser = new PlayGamesLocalUser();

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new PlayGamesPlatform();
                }
                return s_instance;
            }
        }

        public PlayGamesLocalUser localUser
        {
            get { return m_localUser; }
        }

        // The configuration holds nothing that a platform without a service would use.
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            s_instance = new PlayGamesPlatform();
        }

        public static PlayGamesPlatform Activate()
        {
            return Instance;
        }

        // No Play Games service is reached: sign-in always fails.
        public void Authenticate(Action<bool> callback)
        {
            callback(false);
        }

        public void SignOut()
        {
            UnityEngine.Debug.Log("PlayGamesPlatform: nobody is signed in.");
        }

        public void GetServerAuthCode(Action<CommonStatusCodes, string> callback)
        {
            callback(CommonStatusCodes.SignInRequired, null);
        }
    }
}
