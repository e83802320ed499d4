/*
 * Signs the player in through the social platform on Awake and posts or downloads leaderboard
 * scores over HTTP in coroutines. A failed sign-in falls back to the Guest-Player ID and name.
 * PostResults turns a type code into a rating category and a value read from PlayerController, and
 * signs the fields with an MD5 hash; GetResults hands the downloaded board to TopPage.UpdateTop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;

using UnityEngine.Purchasing;
using UnityEngine.Advertisements;
using GooglePlayGames.BasicApi;
using GooglePlayGames;


 public class WebManager : MonoBehaviour
{
    public static WebManager Instance = null;
    
    /// <summary>
    /// Unset until the sign-in callback ProcessAuth fills it.
    /// </summary>
    private string PlayerID;
    private string username;

    private string platform = "android";
    

    private void Awake()
    {
		GooglePlayGames.PlayGamesPlatform.Activate();
        // The callback may run later, so requests made before it finishes use whatever PlayerID
        // and username hold then.
        Social.localUser.Authenticate(ProcessAuth);
        Instance = this;
    }

    void ProcessAuth(bool success)
    {
        if (success)
        {
            PlayerID = Social.localUser.id;
            username = Social.localUser.userName;
        }
        else
        {
            PlayerID = "Guest-Player";
            username = "Guest-Player";            
        }
        Debug.Log("Auth is " + success + " LOGIN = " + PlayerID + "  NAME = " + username);
    }


    public void SendResults(int type)
    {
        StartCoroutine(PostResults(type));
        
    }

    IEnumerator PostResults(int type)
    {
        WWWForm Data = new WWWForm();       
        Data.AddField("platform", platform);
        Data.AddField("id", PlayerID);
        Data.AddField("name", username);
        string typeString = string.Empty;
        string result = string.Empty;

        // Codes 0 to 3 select survival, achscore, stars and crystals; any other code sends an
        // empty type and value.
        switch (type)
        {
            case 0:
                typeString = "survival";
                result = string.Empty + PlayerController.Instance.localPlayer.expInSurvival;
                break;
            case 1:
                typeString = "achscore";
                result = string.Empty + PlayerController.Instance.GetAchieveScore();
                break;
            case 2:
                typeString = "stars";
                result = string.Empty + PlayerController.Instance.ReturnCollectedStars();
                break;
            case 3:
                typeString = "crystals";
                result = string.Empty + PlayerController.Instance.localPlayer.totalCollectedCrystals;
                break;
        }

        Data.AddField("type", typeString);
        Data.AddField("value", result);

        // The hash covers platform, ID, name and value joined in that order without separators;
        // the type is not part of it.
        Data.AddField("hash", createMD5(platform + PlayerID + username + result));

        Debug.Log(Data);

        using (WWW Query = new WWW("http://rating.example/api/rate.php", Data))
        {
            yield return Query;

            if (Query.error != null)
            {
                Debug.Log("Server does not respond : " + Query.error);
            }
            else
            {
                if (Query.text == "response")
                {
                    Debug.Log("Server responded correctly");
                }
                else
                {
                    Debug.Log("Server responded : " + Query.text);
                }                
            }
            Query.Dispose();
        }
    }

    public string createMD5(string strTo)
    {
        // UTF-8 bytes are hashed and BitConverter writes them as dash-separated uppercase hex
        // pairs; removing the dashes leaves 32 uppercase hex characters.
        using (MD5 md5 = MD5.Create())
        {
            byte[] hashBytes = md5.ComputeHash(Encoding.UTF8.GetBytes(strTo));
            return BitConverter.ToString(hashBytes).Replace("-", string.Empty);
        }
    }

    public void DownloadResults(TopPage topPage,string ratingtype)
    {
        StartCoroutine(GetResults(topPage, ratingtype));
    }


    public IEnumerator GetResults(TopPage topPage, string ratingtype)
    {
        using (WWW Query = new WWW(string.Format("http://rating.example/api/rate.php?id={0}&platform={1}&ratingtype={2}", PlayerID,platform,ratingtype)))
        {
            
            yield return Query;

            // On an error TopPage gets no call, so the rows it cleared before the request stay
            // empty.
            if (Query.error != null)
            {
                Debug.Log("Server does not respond : " + Query.error);
            }
            else
            {
                // The first three bytes of the body are dropped before UTF-8 decoding, so the JSON
                // must follow them.
                topPage.UpdateTop(Encoding.UTF8.GetString(Query.bytes, 3, Query.bytes.Length - 3));
            }
            Query.Dispose();
        }
    }
}
