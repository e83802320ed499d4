/*
 * Runs the loading screen of the scene named "Loader". When that scene loads, it sets a localized
 * splash sprite and title, hides the percentage text and starts a timed load. The timed load fills
 * the progress bar over two to three seconds, then loads "Bridge". A second coroutine can drive a
 * bundle check through ResourceManager and map its status codes to the title, counter and bar. A
 * helper shows a localized info panel chosen by code.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameLoader : MonoBehaviour
{
    public GameObject LoaderScreen;
    public Text Title;
    public Text Procent;
    public Image progressBar;
    public Text version;

    public GameObject infoPanel;

    /// <summary>
    /// Holds the last failure code reported by the bundle check and stays -1 until one arrives.
    /// </summary>
    private int resultCode = -1;

    void Start()
    {
 
    }

    void Awake()
    {
        Application.targetFrameRate = 60; //<- Чтобы экран не залипал и телефоны не грелись
        // Subscribing here lets the handler run when the loader scene finishes loading.
        SceneManager.sceneLoaded += OnSceneLoaded; // <- Подписка на событие загрузки Сцены Загрузки "Loader"
        version.text = "ver. " + Application.version;
    }

    private void Update()
    {
    }

    public void onEnable()
    {
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode) //<- Метод запуска всех загрузок при старте Сцены 
    {
        // Other scenes are ignored. After the first "Loader" load the handler unsubscribes, so it
        // runs only once for this object.
        if (scene.name != "Loader")
            return;
        SceneManager.sceneLoaded -= OnSceneLoaded;
        // The sprite path ends with the current localization code, so each language has its own
        // splash image.
        LoaderScreen.GetComponent<Image>().sprite =
            Resources.Load<Sprite>("StarterScreen/preloader_" + LocalizationManager.Localization);
        Title.text = LocalizationManager.instance.GetLocalizedValue("initializing");
        Procent.gameObject.SetActive(false);
        StartCoroutine(FAKE_LOAD()); //<- Имитация загрузки с переходом в сцену "Bridge"
    }

    private System.Collections.IEnumerator FAKE_LOAD()
    {
        float stamp = Time.time;
        float randomLoadTime = Random.Range(2f, 3f);
        while (Time.time - stamp < randomLoadTime)
        {
            yield return null;
            // Example: if 2.5 seconds was picked and 1 second has passed, the fill is 1 / 2.5 =
            // 0.4.
            progressBar.fillAmount = (Time.time - stamp) / randomLoadTime;
        }

        SceneManager.LoadScene("Bridge");
    }

    System.Collections.IEnumerator CheckResources() //<- метод инициализации загрузок бандлов из сервера
    {
        ResourceManager rs = GetComponent<ResourceManager>();
        Debug.Log("QUALITY " + ResourceManager.GetQualityString());
        // Without the loader, it waits one second and goes straight to "Bridge".
        if (!ResourceManager.UseLoader)
        {
            yield return new WaitForSeconds(1);
            SceneManager.LoadScene("Bridge");
            LoaderScreen = null;
        }
        else
        {
            yield return new WaitForSeconds(1);
            // The callback reports success with a code. Code 0 or 1 means the bundles are ready,
            // so the shared and "Bridge" bundles are loaded before the scene. Code 2 means a
            // download is in progress and updates the counter and bar. A failure with a nonzero
            // code is kept in resultCode.
            yield return StartCoroutine(rs.Init(delegate(bool result, int code)
            {
                if (result) //<- Если до загрузки все бандлы скачены n прошла успешная декомпрессия,данные о резалтах 
                {
                    switch (code) //скачки передаются в переменные
                    {
                        case 0:
                        case 1:
                            SceneManager.sceneLoaded -= OnSceneLoaded;
                            Title.text = LocalizationManager.instance.GetLocalizedValue("loading");
                            rs.LoadSharedBundle("shared_assets");
                            rs.LoadBundles("Bridge");
                            SceneManager.LoadScene("Bridge");
                            LoaderScreen = null;
                            break;
                        case 2:
                            Procent.gameObject.SetActive(true);
                            // The index is zero-based: index 0 of 3 wanted shows "(1/3)".
                            Procent.text = "(" + (rs.CurrentDownloadIndex + 1) + "/" + rs.DownloadCountWanted + ")";
                            progressBar.fillAmount = rs.CurrentDownloadProgress;
                            if (rs.CurrentDownloadProgress == 1)
                                Title.text = LocalizationManager.instance.GetLocalizedValue("decompressing");
                            else
                                Title.text = LocalizationManager.instance.GetLocalizedValue("downloading");
                            break;
                    }
                }
                else if (code != 0) //<- Если пришла ошибка
                {
                    resultCode = code;
                }
            }));
            }

        Debug.Log("CheckResourcesDone");
    }

    void ShowBadNews(int code)
    {
        infoPanel.SetActive(true);
        ConfirmationPanelScript cps = infoPanel.GetComponent<ConfirmationPanelScript>();
        // The text key is built from the code, so code 3 looks up "bad_news_3".
        cps.infoInit(LocalizationManager.instance.GetLocalizedValue("bad_news_" + code), -2);
    }
}
