// Stands in for Google Play Games (GooglePlayGames, GooglePlayGames.BasicApi): there are no
// Google accounts here. PlayGamesPlatform.Activate makes it UnityEngine.Social.Active, and its
// local user's Authenticate answers false at once, so the game plays as its guest.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    /// <summary>Unused here; it makes the namespace the game imports exist.</summary>
    public class PlayGamesClientConfiguration
    {
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        /// <summary>Makes Play Games the platform behind UnityEngine.Social.</summary>
        public static PlayGamesPlatform Activate()
        {
            var platform = new PlayGamesPlatform();
            Social.Active = platform;
            return platform;
        }

        public ILocalUser localUser { get; } = new PlayGamesLocalUser();
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        /// <summary>No account can be chosen on this device: the sign-in answers false.</summary>
        public void Authenticate(Action<bool> callback)
        {
            Debug.Log("PlayGamesPlatform: no Google account to sign in with");
            callback(false);
        }

        public bool authenticated => false;

        public string id => string.Empty;

        public string userName => string.Empty;
    }
}
