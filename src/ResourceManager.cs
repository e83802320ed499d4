/*
 * Keeps level asset bundles on disk and loads them for scenes, acting as a singleton that persists
 * across scene loads. Init reads a bundle list (assets.json from the streaming assets folder) and
 * keeps the entries for the current sd/hd quality. It checks each cached compressed file by MD5,
 * and by version against the list saved on the previous run, then fetches the ones that fail
 * through DownloadAllAssets. That method LZMA-decompresses each file next to its compressed copy.
 * LoadScene later unloads every loaded bundle and loads the scene's asset and scene bundles from
 * the decompressed files, decompressing them on demand. Sprite atlases that Unity requests late
 * are served from the first loaded asset bundle.
 */
using SevenZip.Compression.LZMA;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;

public class ResourceManager : MonoBehaviour
{
    public delegate void AtlasRequested(string tag);

    /// <summary>
    /// Static switch read by LoadSceneInternal; when false, scenes load without unloading or
    /// loading any bundles.
    /// </summary>
    public static bool UseLoader;

    /// <summary>
    /// Set by GetAssetsJson and DownloadAsset and cleared at the start of each request, so it
    /// reflects only the latest request. Init and DownloadAllAssets read it right after awaiting
    /// one.
    /// </summary>
    private bool DownLoadError;

    /// <summary>
    /// Feeds FullDownloadProgress; it is the whole list length, including bundles that are skipped
    /// as already downloaded.
    /// </summary>
    public int DownloadCountWanted;

    /// <summary>
    /// Index in the list of the bundle being fetched now; skipped entries are jumped over, so they
    /// count as finished in the progress fraction.
    /// </summary>
    public int CurrentDownloadIndex;

    /// <summary>
    /// Progress from 0 to 1 of the current request, reset to 0 when a request fails.
    /// </summary>
    public float CurrentDownloadProgress;

    /// <summary>
    /// Polled by Init each frame; set true when DownloadAllAssets ends, whether it finished the
    /// list or stopped on an error.
    /// </summary>
    public bool DownloadingIsDone;

    public static ResourceManager Instance = null;

    public string BundlesFolder = "bundles";

    public string AssetsVersion = "1";

    public string MainDownloadURI = "http://content.example/assets.json";

    /// <summary>
    /// Set by Init from the AssetServerUrl of the freshly read bundle list.
    /// </summary>
    public string DownloadURI = string.Empty;

    private string DownLoadErrorString = string.Empty;

    /// <summary>
    /// Set by LoadSharedBundle and read by GetSharedSprite; LoadBundles does not unload it along
    /// with the scene bundles.
    /// </summary>
    private AssetBundle SharedBundle;

    /// <summary>
    /// Outcome of the assets.json request as Init sees it; stays true until Init has run.
    /// </summary>
    public bool InternetConnectionSuccess = true;

    /// <summary>
    /// Both lists are filled by LoadBundles and fully unloaded and cleared at the start of its next
    /// call.
    /// </summary>
    public List<AssetBundle> LoadedSceneBundles = new List<AssetBundle>();

    public List<AssetBundle> LoadedAssetBundles = new List<AssetBundle>();

    public static event AtlasRequested OnAtlasRequested;

    /// <summary>
    /// Chooses the bundle variant by screen width: a 1024-pixel-wide screen gives "sd", and 1280 or
    /// more gives "hd". The result is used in bundle file names and for filtering the list in
    /// ClearUnusedAssets.
    /// </summary>
    public static string GetQualityString()
    {
        if (Screen.width < 1280)
        {
            return "sd";
        }
        return "hd";
    }

    /// <summary>
    /// Loads the bundle "&lt;name&gt;.&lt;quality&gt;". For example, "ui" on a 1920-wide screen
    /// opens decompressed_ui.hd, decompressing it from compressed_ui.hd first if the decompressed
    /// file is not there yet.
    /// </summary>
    public AssetBundle LoadSharedBundle(string name)
    {
        string bundleName = name + "." + GetQualityString();
        string decompressedBundleFullPath = GetDecompressedBundleFullPath(bundleName);
        if (!File.Exists(decompressedBundleFullPath))
        {
            Decompress(bundleName);
        }
        SharedBundle = AssetBundle.LoadFromFile(decompressedBundleFullPath);
        Debug.LogWarning("LOADED BUNDLE " + bundleName);
        return SharedBundle;
    }

    public void LoadScene(string name)
    {
        StartCoroutine(LoadSceneInternal(name));
    }

    /// <summary>
    /// Waits 0.2 seconds of scaled game time. Then, only when UseLoader is set and the target is
    /// not already the active scene, it swaps bundles synchronously, so the scene bundle is loaded
    /// before LoadSceneAsync looks the scene up.
    /// </summary>
    public IEnumerator LoadSceneInternal(string name)
    {
        yield return new WaitForSeconds(0.2f);
        if (UseLoader && SceneManager.GetActiveScene().name != name)
        {
            LoadBundles(name);
        }
        Debug.Log("Scene Load Start");
        yield return SceneManager.LoadSceneAsync(name);
        Debug.Log("Scene Load End");
    }

    /// <summary>
    /// Returns null until LoadSharedBundle has set SharedBundle; otherwise returns the bundle's
    /// LoadAsset result for the name.
    /// </summary>
    public Sprite GetSharedSprite(string name)
    {
        if (SharedBundle != null)
        {
            return SharedBundle.LoadAsset<Sprite>(name);
        }
        return null;
    }

    /// <summary>
    /// Only the first instance becomes Instance and is kept alive across scene changes.
    /// </summary>
    public void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            UnityEngine.Object.DontDestroyOnLoad(this);
        }
    }

    /// <summary>
    /// Subscribes RequestAtlas to Unity's late-binding atlas request, and OnDisable removes the
    /// subscription again.
    /// </summary>
    private void OnEnable()
    {
        SpriteAtlasManager.atlasRequested += RequestAtlas;
        Debug.LogWarning("REQUEST ATLAS ENABLED ");
    }

    private void OnDisable()
    {
        Debug.LogWarning("REQUEST ATLAS DISABLED ");
        SpriteAtlasManager.atlasRequested -= RequestAtlas;
    }

    /// <summary>
    /// Answers an atlas request by loading the atlas named by the tag from the first asset bundle.
    /// This needs LoadBundles to have added at least one asset bundle; with an empty list the index
    /// throws.
    /// </summary>
    private void RequestAtlas(string tag, Action<SpriteAtlas> callback)
    {
        Debug.LogWarning("REQUEST ATLAS TAG " + tag);
        SpriteAtlas atlas = LoadedAssetBundles[0].LoadAsset<SpriteAtlas>(tag);
        callback(atlas);
    }

    public void LoadAllBundles(string name)
    {
    }

    /// <summary>
    /// Unloads every bundle loaded before, with Unload(true) also destroying objects loaded from
    /// them, then loads two bundles for the scene. For "Level1" on an hd screen it opens
    /// decompressed_level1_assets.hd into LoadedAssetBundles and decompressed_level1 into
    /// LoadedSceneBundles. A bundle that fails to load is logged and left out of its list.
    /// </summary>
    public void LoadBundles(string name)
    {
        for (int i = 0; i < LoadedAssetBundles.Count; i++)
        {
            LoadedAssetBundles[i].Unload(true);
        }
        LoadedAssetBundles.Clear();
        for (int i = 0; i < LoadedSceneBundles.Count; i++)
        {
            LoadedSceneBundles[i].Unload(true);
        }
        LoadedSceneBundles.Clear();
        // Frees assets no longer referenced after the unload, before the next scene's bundles are
        // loaded.
        Resources.UnloadUnusedAssets();
        if (LoadedSceneBundles.Count > 1)
        {
            return;
        }
        Debug.Log(Time.realtimeSinceStartup);
        string bundleName = name.ToLower() + "_assets." + GetQualityString();
        string decompressedBundleFullPath = GetDecompressedBundleFullPath(bundleName);
        // Decompresses from compressed_<bundleName> on first use; that compressed file must
        // already be in the bundles folder.
        if (!File.Exists(decompressedBundleFullPath))
        {
            Decompress(bundleName);
        }
        AssetBundle assetBundle = AssetBundle.LoadFromFile(decompressedBundleFullPath);
        if (assetBundle == null)
        {
            Debug.LogError(bundleName + " is Null");
        }
        else
        {
            LoadedAssetBundles.Add(assetBundle);
        }
        Debug.LogWarning("LOADED BUNDLE " + decompressedBundleFullPath);
        Debug.Log(Time.realtimeSinceStartup);
        // The scene bundle is named by the lowercase scene name alone, with no quality suffix.
        bundleName = name.ToLower();
        decompressedBundleFullPath = GetDecompressedBundleFullPath(bundleName);
        if (!File.Exists(decompressedBundleFullPath))
        {
            Decompress(bundleName);
        }
        assetBundle = AssetBundle.LoadFromFile(decompressedBundleFullPath);
        if (assetBundle == null)
        {
            Debug.LogError(name.ToLower() + " is Null");
        }
        else
        {
            LoadedSceneBundles.Add(assetBundle);
        }
        Debug.LogWarning("LOADED BUNDLE " + decompressedBundleFullPath);
        Debug.Log(Time.realtimeSinceStartup);
    }

    /// <summary>
    /// Hashes the file contents and formats the 16-byte digest as 32 lowercase hex digits without
    /// dashes: a digest starting AB 01 becomes "ab01…". This is the form compared with each list
    /// entry's Hash.
    /// </summary>
    public static string CalculateMD5(string filename)
    {
        using (var md5 = MD5.Create())
        {
            using (var stream = File.OpenRead(filename))
            {
                var hash = md5.ComputeHash(stream);
                return BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
            }
        }
    }

    /// <summary>
    /// Marks each entry Downloaded when its compressed file exists and its MD5 matches the list's
    /// Hash. Otherwise it deletes any mismatching file so it gets fetched again. Returns true only
    /// when every entry passes, and true for an empty list.
    /// </summary>
    private bool CheckBundlesHashes(ref List<BundleType> blist)
    {
        bool result = true;
        for (int i = 0; i < blist.Count; i++)
        {
            BundleType bundle = blist[i];
            if (File.Exists(GetBundleFullPath(bundle.Name)) && CalculateMD5(GetBundleFullPath(bundle.Name)) == bundle.Hash)
            {
                bundle.Downloaded = true;
            }
            else
            {
                bundle.Downloaded = false;
                result = false;
                if (File.Exists(GetBundleFullPath(bundle.Name)))
                {
                    File.Delete(GetBundleFullPath(bundle.Name));
                }
                Debug.Log("Bundle " + bundle.Name + " not exist or bad hash");
            }
            // Needed because bundle is a copy; without this store the Downloaded flag would be
            // lost.
            blist[i] = bundle;
        }
        return result;
    }

    /// <summary>
    /// Drops entries made for the other quality: on an hd screen an entry with Variant "sd" is
    /// removed, while "hd" and empty variants stay. It iterates over an array copy because removing
    /// from the list inside its own foreach would throw.
    /// </summary>
    private void ClearUnusedAssets(ref List<BundleType> blist)
    {
        foreach (var item in blist.ToArray())
        {
            if (item.Variant != string.Empty && item.Variant != GetQualityString())
            {
                blist.Remove(item);
            }
        }
    }

    /// <summary>
    /// Only entries already marked Downloaded are checked; each is looked up by Name in the
    /// previous run's list. A different Version deletes the compressed file and clears Downloaded,
    /// so the download loop fetches it. Names missing from the old list are left unchanged. Returns
    /// false if any entry was reset.
    /// </summary>
    private bool CheckBundlesVersion(ref List<BundleType> blist, List<BundleType> newlist)
    {
        bool result = true;
        for (int i = 0; i < blist.Count; i++)
        {
            BundleType item = blist[i];
            int index = newlist.FindIndex((BundleType x) => x.Name == item.Name);
            if (index != -1 && item.Downloaded && item.Version != newlist[index].Version)
            {
                item.Downloaded = false;
                result = false;
                File.Delete(GetBundleFullPath(item.Name));
                blist[i] = item;
                Debug.Log("Bundle " + item.Name + " has new version");
            }
        }
        return result;
    }

    /// <summary>
    /// Brings the cached bundles up to date and reports through Result(ok, state). Offline it
    /// reports (hash check passed, 0). Online it reports (true, 1) when nothing needs fetching and
    /// (true, 2) each frame while downloading. It reports (false, 3) on a download error, (false,
    /// 4) when a file still fails its hash, and (true, 1) after a good download.
    /// </summary>
    public IEnumerator Init(Action<bool, int> Result)
    {
        yield return GetAssetsJson();
        InternetConnectionSuccess = !DownLoadError;
        if (!InternetConnectionSuccess && File.Exists(GetBundleFullPath("newassets.json")))
        {
            File.Delete(GetBundleFullPath("newassets.json"));
        }
        BundlesInfo OldBundlesInfo = null;
        BundlesInfo NewBundlesInfo = null;
        bool BundlesHashesAreOk = false;
        bool OldBundlesVersionIsOk = true;
        // oldassets.json is read before it is overwritten below, so the version check compares
        // against the list saved on the previous online run.
        if (File.Exists(GetBundleFullPath("oldassets.json")))
        {
            StreamReader streamReader = new StreamReader(GetBundleFullPath("oldassets.json"));
            OldBundlesInfo = JsonUtility.FromJson<BundlesInfo>(streamReader.ReadToEnd());
            streamReader.Close();
        }
        // Offline, only the files named in the old list are hash-checked and nothing is
        // downloaded.
        if (!InternetConnectionSuccess)
        {
            if (OldBundlesInfo != null)
            {
                BundlesHashesAreOk = CheckBundlesHashes(ref OldBundlesInfo.bundles);
            }
            Result(BundlesHashesAreOk, 0);
        }
        else
        {
            if (File.Exists(GetBundleFullPath("newassets.json")))
            {
                StreamReader streamReader2 = new StreamReader(GetBundleFullPath("newassets.json"));
                NewBundlesInfo = JsonUtility.FromJson<BundlesInfo>(streamReader2.ReadToEnd());
                streamReader2.Close();
                // The filtered list is saved as oldassets.json for the next run's version
                // comparison.
                ClearUnusedAssets(ref NewBundlesInfo.bundles);
                StreamWriter streamWriter = new StreamWriter(GetBundleFullPath("oldassets.json"));
                streamWriter.Write(JsonUtility.ToJson(NewBundlesInfo));
                streamWriter.Close();
            }
            if (NewBundlesInfo != null)
            {
                DownloadURI = NewBundlesInfo.AssetServerUrl;
                // Hashes run before versions because CheckBundlesVersion only looks at entries
                // that this hash check marked Downloaded.
                BundlesHashesAreOk = CheckBundlesHashes(ref NewBundlesInfo.bundles);
                if (OldBundlesInfo != null)
                {
                    OldBundlesVersionIsOk = CheckBundlesVersion(ref NewBundlesInfo.bundles, OldBundlesInfo.bundles);
                }
            }
            File.Delete(GetBundleFullPath("newassets.json"));
            if (BundlesHashesAreOk && OldBundlesVersionIsOk)
            {
                Result(true, 1);
                yield break;
            }
            // The download runs as its own coroutine; this loop polls its done flag once per frame
            // and reports state 2, which a progress display can pair with FullDownloadProgress.
            StartCoroutine(DownloadAllAssets(NewBundlesInfo.bundles));
            while (!DownloadingIsDone)
            {
                Result(true, 2);
                yield return null;
            }
            if (DownLoadError)
            {
                Result(false, 3);
                yield break;
            }
            // Waits until every compressed file in the list can be opened for reading before
            // hashing them again.
            while (!BundlesReady(ref NewBundlesInfo.bundles))
            {
                yield return null;
            }
            // Rechecks the downloaded compressed files, which Decompress keeps.
            BundlesHashesAreOk = CheckBundlesHashes(ref NewBundlesInfo.bundles);
            if (!BundlesHashesAreOk)
            {
                Result(false, 4);
                yield break;
            }
            Result(true, 1);
        }
    }

    /// <summary>
    /// Returns false as soon as any compressed file fails to open, whether it is missing or cannot
    /// be opened; an empty list counts as ready.
    /// </summary>
    private bool BundlesReady(ref List<BundleType> blist)
    {
        foreach (BundleType item in blist)
        {
            try
            {
                using (File.OpenRead(GetBundleFullPath(item.Name)))
                {
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Requests assets.json from the streaming assets folder and streams it straight to
    /// compressed_newassets.json in the bundles folder. It deletes any earlier copy first and
    /// creates the folder if it is missing. It only sets DownLoadError; Init parses the file.
    /// </summary>
    public IEnumerator GetAssetsJson()
    {
        string url = Application.streamingAssetsPath + "/" + "assets.json";
        Debug.Log("DOWNLOAD FROM " + url);
        UnityWebRequest www = new UnityWebRequest(url, "GET");
        string path = GetBundleFullPath("newassets.json");
        if (File.Exists(path))
        {
            File.Delete(path);
        }
        if (!Directory.Exists(Path.GetDirectoryName(path)))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
        }
        www.downloadHandler = new DownloadHandlerFile(path);
        DownLoadError = false;
        DownLoadErrorString = string.Empty;
        UnityWebRequestAsyncOperation ao = www.SendWebRequest();
        while (!ao.isDone)
        {
            yield return null;
        }
        // Both network failures and HTTP error codes count as a failed request.
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log("Error while Downloading Data: " + www.error + " " + www.responseCode);
            DownLoadError = true;
        }
        else
        {
            Debug.Log("Success downloading, saving ...");
        }
        www.Dispose();
        www = null;
    }

    /// <summary>
    /// Overall download fraction: with 4 bundles and the one at index 2 half done, this gives (2 +
    /// 0.5) / 4 = 0.625.
    /// </summary>
    public float FullDownloadProgress => (CurrentDownloadIndex + CurrentDownloadProgress) / DownloadCountWanted;

    /// <summary>
    /// Path of a compressed file: "x" maps to &lt;persistentDataPath&gt;/bundles/compressed_x with
    /// the default folder, and an empty name gives the folder itself. The JSON lists also go
    /// through this method, so they are stored with the prefix too.
    /// </summary>
    private string GetBundleFullPath(string name = "")
    {
        string path = Path.Combine(Application.persistentDataPath, BundlesFolder);
        if (name != string.Empty)
        {
            path = Path.Combine(path, "compressed_" + name);
        }
        return path;
    }

    /// <summary>
    /// Same layout with the decompressed_ prefix; AssetBundle.LoadFromFile reads bundles from these
    /// paths.
    /// </summary>
    private string GetDecompressedBundleFullPath(string name = "")
    {
        string path = Path.Combine(Application.persistentDataPath, BundlesFolder);
        if (name != string.Empty)
        {
            path = Path.Combine(path, "decompressed_" + name);
        }
        return path;
    }

    /// <summary>
    /// Fetches each entry not marked Downloaded, one at a time, and stops at the first failed
    /// request. It does not change the Downloaded flags in the list; Init's later hash check sets
    /// them.
    /// </summary>
    public IEnumerator DownloadAllAssets(List<BundleType> Bundles)
    {
        DownloadCountWanted = Bundles.Count;
        DownloadingIsDone = false;
        for (int i = 0; i < Bundles.Count; i++)
        {
            if (Bundles[i].Downloaded)
            {
                continue;
            }
            CurrentDownloadIndex = i;
            Debug.Log("DOWNLOADING ASSET " + Bundles[i].Name);
            // Waiting on the nested coroutine keeps downloads one after another, so the
            // DownLoadError checked next belongs to this bundle.
            yield return StartCoroutine(DownloadAsset(Bundles[i]));
            if (DownLoadError)
            {
                break;
            }
        }
        DownloadingIsDone = true;
    }

    /// <summary>
    /// Downloads compressed_&lt;Name&gt; from the streaming assets folder into the bundles folder
    /// and updates CurrentDownloadProgress each frame. Once the request succeeds, it decompresses
    /// the file synchronously.
    /// </summary>
    public IEnumerator DownloadAsset(BundleType bundle)
    {
        string url = Application.streamingAssetsPath + "/" + "compressed_" + bundle.Name;
        Debug.Log("DOWNLOAD FROM " + url);
        UnityWebRequest www = new UnityWebRequest(url, "GET");
        string path = GetBundleFullPath(bundle.Name);
        if (!Directory.Exists(Path.GetDirectoryName(path)))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
        }
        www.downloadHandler = new DownloadHandlerFile(path);
        DownLoadError = false;
        DownLoadErrorString = string.Empty;
        UnityWebRequestAsyncOperation ao = www.SendWebRequest();
        while (!ao.isDone)
        {
            CurrentDownloadProgress = ao.progress;
            yield return null;
        }
        if (www.isNetworkError || www.isHttpError)
        {
            CurrentDownloadProgress = 0f;
            Debug.Log("Error while Downloading Data: " + www.error + " " + www.responseCode);
            DownLoadError = true;
        }
        else
        {
            CurrentDownloadProgress = ao.progress;
            Debug.Log("Success downloading, saving ...");
            yield return null;
            Decompress(bundle.Name);
        }
        www.Dispose();
        www = null;
    }

    /// <summary>
    /// Replaces any old decompressed file. The compressed file is kept: Init waits for it after a
    /// download and checks its hash, and every later run checks it against assets.json.
    /// </summary>
    public void Decompress(string name)
    {
        if (File.Exists(GetDecompressedBundleFullPath(name)))
        {
            File.Delete(GetDecompressedBundleFullPath(name));
        }
        LZMAtools.DecompressLZMAFileToFile(GetBundleFullPath(name), GetDecompressedBundleFullPath(name));
    }

    /// <summary>
    /// Writes compressed_&lt;name&gt; into the same folder as the source file, matching the prefix
    /// that GetBundleFullPath and Decompress expect.
    /// </summary>
    public static void Compress(string path, string name)
    {
        LZMAtools.CompressFileToLZMAFile(Path.Combine(path, name), Path.Combine(path, "compressed_" + name));
    }

    /// <summary>
    /// Writes the bytes to path, creating its folder first; a failed write is logged as a warning
    /// instead of thrown. Slashes are shown as backslashes only in the log text.
    /// </summary>
    private void save(byte[] data, string path)
    {
        if (!Directory.Exists(Path.GetDirectoryName(path)))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
        }
        try
        {
            File.WriteAllBytes(path, data);
            Debug.Log("Saved Data to: " + path.Replace("/", "\\"));
        }
        catch (Exception ex)
        {
            Debug.LogWarning("Failed To Save Data to: " + path.Replace("/", "\\"));
            Debug.LogWarning("Error: " + ex.Message);
        }
    }

    /// <summary>
    /// Deletes all cached bundles, if any, and quits, so the next start downloads everything again.
    /// </summary>
    public static void ClearBundles()
    {
        if (Directory.Exists(Path.Combine(Application.persistentDataPath, "bundles")))
        {
            Directory.Delete(Path.Combine(Application.persistentDataPath, "bundles"), true);
        }
        Application.Quit();
    }
}
