// Stand-in for UnityEngine.SocialPlatforms.ILocalUser: the player of this device on the social service.

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }

        bool authenticated { get; }
    }
}
