// Part of the Unity engine stand-in: UnityEngine.Social (the active social platform) and the
// UnityEngine.SocialPlatforms interfaces it hands out. With no platform activated the local one
// answers: no accounts here, so authenticating fails at once.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        private static ISocialPlatform active;

        /// <summary>The platform in use; the local one unless another was activated.</summary>
        public static ISocialPlatform Active
        {
            get => active ?? (active = new LocalSocialPlatform());
            set => active = value;
        }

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

    /// <summary>The platform used when none is activated.</summary>
    internal sealed class LocalSocialPlatform : ISocialPlatform
    {
        private readonly LocalUser user = new LocalUser();

        public ILocalUser localUser => user;

        private sealed class LocalUser : ILocalUser
        {
            /// <summary>There are no accounts here: answers false at once.</summary>
            public void Authenticate(Action<bool> callback)
            {
                callback?.Invoke(false);
            }

            public string id => "0";

            public string userName => string.Empty;

            public bool authenticated => false;
        }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    /// <summary>Stand-in for Apple's Game Center platform; there is no Game Center here. It exists
    /// so that the namespace does.</summary>
    public class GameCenterPlatform
    {
    }
}
