// Stand-in for the Unity engine: the social platform's local user. No platform is reached; the user is an offline stand-in.
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
    }

    // Stand-in only: the local user that Social.localUser gives; its values can be set by the host.
    public sealed class StandInLocalUser : ILocalUser
    {
        private Texture2D imageValue;
        private bool imageSet;

        // Unless set, a 1x1 texture named "UnityBlack", like the offline default picture.
        public Texture2D image
        {
            get
            {
                if (!imageSet)
                {
                    imageValue = new Texture2D(1, 1);
                    imageValue.name = "UnityBlack";
                    imageSet = true;
                }
                return imageValue;
            }
            set
            {
                imageValue = value;
                imageSet = true;
            }
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        // Settable by the host (stand-in only); null stands for "no local user".
        public static ILocalUser localUser { get; set; } = new StandInLocalUser();
    }
}
