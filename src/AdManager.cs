using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Singleton that owns the Unity Ads session and hands the result of one rewarded video back to a
/// single stored callback.
/// </summary>
public class AdManager : MonoBehaviour
{
    //==========================================================================================

    /// <summary>
    /// Синглетон AdManager, в других скриптах обращайтесь через AdManager.Instance
    /// </summary>
    public static AdManager Instance;

    /// <summary>
    /// проинициализирована ли реклама.
    /// </summary>
    public static bool initialised { get; private set; }

    /// <summary>
    /// ID игры в сервисе рекламы.
    /// </summary>
    [SerializeField] private string gameID = "UNITY_ADS_GAME_ID_DEFAULT";

    /// <summary>
    /// обработчик событий рекламы.
    /// </summary>
    private Action<bool> resultCallback;

    private void Awake()
    {
        if (Instance == null)
        { //Если сами синглетон не существует, создаём его из текущего скрипта.
            Instance = this;
            DontDestroyOnLoad(this); //дарим ему бессмертие.
            // The inspector value is overwritten here, so only this literal reaches
            // Advertisement.Initialize.
            gameID = "UNITY_ADS_GAME_ID";
        }
        else
        { // а если синглетон существует, то уничтожаем текущий объект.
            // A second copy is destroyed before initialising, so Advertisement.Initialize runs
            // only once per game.
            Destroy(gameObject);
            return;
        }

        Advertisement.Initialize(gameID); //После присвоения синглтона - инициализируем рекламу.
        // Read right after Initialize, so it can be false while the service is still starting up.
        initialised = Advertisement.isInitialized;
    }

    //==========================================================================================


    /// <summary>
    /// Шоу видео рекламы, отдаем зону (например - "rewardedVideo")
    /// </summary>
    /// <param name="zone"></param>
    public void ShowAd(string zone = "")
    {
        // An empty zone becomes null so IsReady and Show fall back to the default placement.
        if (string.Equals(zone, string.Empty))
            zone = null;

        //создаём структуру с отдап-коллбеком
        ShowOptions showOptions = new ShowOptions();
        showOptions.resultCallback = AdCallbackhandler;

        //проверяем готовность рекламы методом IsReady(), и запускаем видео, в ином случае возвращаем ошибку.
        if (Advertisement.IsReady(zone))
            Advertisement.Show(zone, showOptions);
        else
        {
            // When no ad is ready, the caller still gets its callback at once, with false.
            AdCallbackhandler(ShowResult.Failed);
        }
    }

    //==========================================================================================


    /// <summary>
    /// Отдап-коллбек после окончания видео возвращающий вердикт.
    /// </summary>
    /// <param name="result"></param>
    private void AdCallbackhandler(ShowResult result)
    {

        // Any result other than Finished reports false, to the stored callback if there is one. It is
        // taken first, so a callback that throws still leaves room for the next request.
        Action<bool> callback = resultCallback;
        //разрушаем отданный коллбек.
        resultCallback = null;
        switch (result)
        {
            //В случае успешного просмотра видео мы возвращаем TRUE в наш обработчик.
            //А в иных случаях возвращаем FALSE. Иного варианта кроме как COMPLETED, SKIPPED и FAILED - не бывает.
            case ShowResult.Finished:
                callback?.Invoke(true);
                break;
            case ShowResult.Skipped:
                callback?.Invoke(false);
                break;
            case ShowResult.Failed:
                callback?.Invoke(false);
                Debug.Log("Video display mistake");
                break;
        }

        Debug.Log("Ad Video finished, result - " + result);
    }

    /// <summary>
    /// Pauses game time while an ad is on screen and restores the earlier scale afterwards. The
    /// first yield lets the ad start before isShowing is checked.
    /// </summary>
    private IEnumerator WaitForAd()
    {
        float currentTimeScale = Time.timeScale;
        Time.timeScale = 0f;

        yield return null;

        while (Advertisement.isShowing)
            yield return null;

        Time.timeScale = currentTimeScale;
    }

    /// <summary>
    /// Запрос на показ видеорекламы, отдаем вторым параметром коллбек метода запроса.
    /// </summary>
    /// <param name="_callback"></param>
    public void RequestedBattleEndVideo(Action<bool> _callback)
    {
        Debug.Log("Ad Video requested");

        //МЫ СОХРАНЯЕМ коллбек метода запроса!
        //Отдап будет срабатывать после просмотра видео, а в отдапе мы будем возвращать VALUE в виде BOOL.
        if (resultCallback == null)
            resultCallback = _callback;
        
        // A callback that is already pending is kept. The new one is dropped until the current ad
        // reports back.
        ShowAd("rewardedVideo"); // "rewardedVideo"
    }
}
