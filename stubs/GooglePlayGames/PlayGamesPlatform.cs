// Stands in for Google Play Games (GooglePlayGames, GooglePlayGames.BasicApi): there are no
// Google accounts here. PlayGamesPlatform.Activate makes it UnityEngine.Social.Active, and its
// local user's Authenticate answers false at once, so the game plays as its guest.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    /// <summary>The outcome of a sign-in attempt.</summary>
    public enum SignInStatus
    {
        Success,
        InternalError,
        Canceled
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform instance;

        private readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

        private PlayGamesPlatform()
        {
        }

        /// <summary>Makes Play Games the platform behind UnityEngine.Social.</summary>
        public static PlayGamesPlatform Activate()
        {
            if (instance == null)
                instance = new PlayGamesPlatform();
            Social.Active = instance;
            return instance;
        }

        public ILocalUser localUser
        {
            get { return user; }
        }
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        private SignInStatus status = SignInStatus.Canceled;

        internal PlayGamesLocalUser()
        {
        }

        /// <summary>No account can be chosen on this device: the sign-in is cancelled and answers false.</summary>
        public void Authenticate(Action<bool> callback)
        {
            status = SignInStatus.Canceled;
            Debug.Log("PlayGamesPlatform: no Google account to sign in with");
            if (callback != null)
                callback(status == SignInStatus.Success);
        }

        public bool authenticated
        {
            get { return status == SignInStatus.Success; }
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
