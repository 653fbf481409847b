// Stand-in for UnityEngine.Social: the platform's social service, which nobody is signed in to here.
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        private static readonly ILocalUser s_localUser = new LocalUser();

        public static ILocalUser localUser
        {
            get { return s_localUser; }
        }

        private sealed class LocalUser : ILocalUser
        {
            public string id
            {
                get { return string.Empty; }
            }

            public bool authenticated
            {
                get { return false; }
            }
        }
    }
}
