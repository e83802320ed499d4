// The asset bundles (ResourceManager, AssetBundleLoadOperation2) over bundles made here, in a
// working folder and a persistent folder of the test's own.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using AssetBundles;
using UnityEngine;
using Xunit;
using Debug = UnityEngine.Debug;

/// <summary>
/// xUnit makes a new instance for each test: the constructor points the working folder and the
/// persistent path into a new folder, and Dispose puts both back and deletes it.
/// </summary>
public class BundleTests : IDisposable
{
    /// <summary>
    /// Saved so Dispose can restore them for the next test.
    /// </summary>
    readonly string cwd = Directory.GetCurrentDirectory();
    readonly string persistent = Environment.GetEnvironmentVariable(Application.PersistentPathVariable);
    readonly string root = Play.NewFolder();
    readonly string streaming, cache;
    readonly ResourceManager rm;

    public BundleTests()
    {
        // Set before the folders below are made, so paths resolved against the working folder land
        // under root.
        Directory.SetCurrentDirectory(root);
        Environment.SetEnvironmentVariable(Application.PersistentPathVariable, Path.Combine(root, "p"));
        streaming = Directory.CreateDirectory(Application.streamingAssetsPath).FullName;
        cache = Directory.CreateDirectory(Path.Combine(root, "p", "bundles")).FullName;
        // Reset before the loader's GameObject is made, so the loader lives in a new engine state.
        Engine.Reset();
        Debug.Enabled = false;
        Screen.width = 1920;
        rm = new GameObject("Loader").AddComponent<ResourceManager>();
    }

    public void Dispose()
    {
        Directory.SetCurrentDirectory(cwd);
        Environment.SetEnvironmentVariable(Application.PersistentPathVariable, persistent);
        Directory.Delete(root, true);
    }

    /// <summary>A bundle (a zip of the files) compressed to compressed_name in dir; its MD5.</summary>
    static string Bundle(string dir, string name, params string[] files)
    {
        using (ZipArchive zip = ZipFile.Open(Path.Combine(dir, name), ZipArchiveMode.Create))
            foreach (string f in files) using (var w = new StreamWriter(zip.CreateEntry(f).Open())) w.Write(f);
        ResourceManager.Compress(dir, name);
        // Only the compressed_ file remains, as a downloaded bundle would.
        File.Delete(Path.Combine(dir, name));
        return ResourceManager.CalculateMD5(Path.Combine(dir, "compressed_" + name));
    }

    void Json(params BundleType[] bundles)
    {
        File.WriteAllText(Path.Combine(streaming, "assets.json"), JsonUtility.ToJson(new BundlesInfo { bundles = bundles.ToList() }));
    }

    static BundleType B(string name, string hash, string variant = "", int version = 1)
    {
        return new BundleType { Name = name, Hash = hash, Variant = variant, Version = version };
    }

    /// <summary>Runs Init's frames until it reports something other than 2 (at most 10 s).</summary>
    List<(bool, int)> Init()
    {
        var codes = new List<(bool, int)>();
        rm.StartCoroutine(rm.Init((ok, code) => codes.Add((ok, code))));
        var clock = Stopwatch.StartNew();
        while ((codes.Count == 0 || codes.Last().Item2 == 2) && clock.Elapsed.TotalSeconds < 10) Engine.RunFrame();
        Assert.Empty(Engine.Exceptions);
        return codes;
    }

    /// <summary>Two bundles for "hd", one for "sd" (no file): a first Init.</summary>
    List<(bool, int)> FirstInit()
    {
        // The sd bundle has no file and a hash of "?", so the run passes only if that variant is
        // never fetched.
        Json(B("a.hd", Bundle(streaming, "a.hd", "x.txt"), "hd"), B("a.sd", "?", "sd"), B("b", Bundle(streaming, "b", "y.txt")));
        return Init();
    }

    [Fact]
    public void InitDownloadsDecompressesAndKeepsTheCurrentQualitysList()
    {
        var codes = FirstInit();
        Assert.Contains((true, 2), codes);
        Assert.Equal((true, 1), codes.Last());
        // Every report before the last is (true, 2).
        Assert.Equal(codes.Count - 1, codes.Count(c => c == (true, 2)));
        Assert.True(File.Exists(Path.Combine(cache, "decompressed_a.hd")) && File.Exists(Path.Combine(cache, "decompressed_b")));
        var old = JsonUtility.FromJson<BundlesInfo>(File.ReadAllText(Path.Combine(cache, "compressed_oldassets.json")));
        Assert.Equal(new[] { "a.hd", "b" }, old.bundles.Select(b => b.Name));
    }

    [Fact]
    public void InitAgainWithMatchingHashesIsReadyAtOnce()
    {
        FirstInit();
        // A second run with the same hashes reports (true, 1) and nothing else.
        Assert.Equal(new[] { (true, 1) }, Init());
    }

    [Fact]
    public void InitDownloadsABundleWhoseVersionChanged()
    {
        FirstInit();
        string hash = ResourceManager.CalculateMD5(Path.Combine(streaming, "compressed_a.hd"));
        // With b gone from the streaming folder, b can only pass through the copy cached by the
        // first run.
        File.Delete(Path.Combine(streaming, "compressed_b")); // b is not asked for again
        File.Delete(Path.Combine(cache, "decompressed_a.hd"));
        // Only a.hd's version changes, to 2, so a.hd is fetched again.
        Json(B("a.hd", hash, "hd", 2), B("b", ResourceManager.CalculateMD5(Path.Combine(cache, "compressed_b"))));
        var codes = Init();
        Assert.Contains((true, 2), codes);
        Assert.Equal((true, 1), codes.Last());
        Assert.True(File.Exists(Path.Combine(cache, "decompressed_a.hd")));
    }

    [Fact]
    public void InitReportsABadHashAfterDownload()
    {
        Bundle(streaming, "c", "z.txt");
        Json(B("c", "0123456789abcdef0123456789abcdef"));
        // The file exists but its MD5 differs from the listed hash, which gives code 4.
        Assert.Equal((false, 4), Init().Last());
    }

    [Fact]
    public void InitWithoutAssetsJsonChecksTheCachedBundles()
    {
        FirstInit();
        File.Delete(Path.Combine(streaming, "assets.json"));
        Assert.Equal(new[] { (true, 0) }, Init());
        // A cached file whose content no longer matches turns the check's result to false.
        File.WriteAllText(Path.Combine(cache, "compressed_b"), "spoilt");
        Assert.Equal(new[] { (false, 0) }, Init());
    }

    [Fact]
    public void InitReportsAMissingBundleFile()
    {
        Json(B("gone", "0123456789abcdef0123456789abcdef"));
        // A listed bundle with no file gives code 3.
        Assert.Equal((false, 3), Init().Last());
    }

    [Fact]
    public void LoadBundlesReplacesTheSceneBundlesAndTheSharedOneGivesSprites()
    {
        Bundle(cache, "level1_assets.hd", "icon.png");
        Bundle(cache, "level1", "map.txt");
        Bundle(cache, "level2_assets.hd", "icon2.png");
        Bundle(cache, "level2", "map2.txt");
        Bundle(cache, "shared_assets.hd", "star.png");
        rm.LoadBundles("Level1");
        AssetBundle first = rm.LoadedAssetBundles[0];
        Assert.NotNull(first.LoadAsset<Sprite>("icon"));
        rm.LoadBundles("Level2");
        // After Level2 the Level1 bundle is unloaded, so its reference compares equal to null.
        Assert.True(first == null);
        Assert.NotNull(rm.LoadedAssetBundles.Single().LoadAsset<Sprite>("icon2"));
        Assert.NotNull(rm.LoadedSceneBundles.Single().LoadAsset<TextAsset>("map2"));
        rm.LoadSharedBundle("shared_assets");
        Assert.NotNull(rm.GetSharedSprite("star"));
        // The shared bundle gives only its own sprites, not those of the scene bundles.
        Assert.Null(rm.GetSharedSprite("icon"));
    }

    [Fact]
    public void ClearBundlesDeletesTheCacheAndQuits()
    {
        File.WriteAllBytes(Path.Combine(cache, "data"), new byte[] { 1 });
        ResourceManager.ClearBundles();
        Assert.False(Directory.Exists(cache));
        Assert.True(Engine.HasQuit);
    }

    [Fact]
    public void LoadOperationWaitsForTheManagersBundleOrItsError()
    {
        Bundle(cache, "maps", "map.txt");
        // The bundle is decompressed but not yet given to AssetBundleManager, so the operation
        // below has nothing to find.
        rm.Decompress("maps");
        var op = new AssetBundleLoadOperation2("maps");
        bool done = false;
        IEnumerator Wait() { yield return op; done = true; }
        rm.StartCoroutine(Wait());
        Engine.RunFrames(3);
        // Three frames pass and the coroutine is still waiting.
        Assert.False(done);
        AssetBundleManager.LoadAssetBundle("maps", Path.Combine(cache, "decompressed_maps"));
        Engine.RunFrames(2);
        Assert.True(done && op.IsDone());
        AssetBundleManager.UnloadAssetBundle("maps");
        var bad = new AssetBundleLoadOperation2("none");
        // The path does not exist, so loading fails, and the operation still counts as done.
        AssetBundleManager.LoadAssetBundle("none", Path.Combine(cache, "none"));
        Assert.True(bad.Update() && bad.IsDone());
        AssetBundleManager.UnloadAssetBundle("none");
    }
}
