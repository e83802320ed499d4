// Part of the Unity engine stand-in: UnityEngine.Social (the active social platform, here the one
// PlayGamesPlatform.Activate sets) and the UnityEngine.SocialPlatforms interfaces it hands out.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; }

        public static ILocalUser localUser => Active.localUser;
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }

    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
        string id { get; }
        string userName { get; }
        bool authenticated { get; }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    /// <summary>Unused here (there is no Game Center); it makes the namespace the game imports exist.</summary>
    public class GameCenterPlatform
    {
    }
}
