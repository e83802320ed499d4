// Part of the Unity engine stand-in: UnityEngine.AssetBundle. A bundle file here is a zip
// archive whose entries are asset files (.txt/.bytes/.json/.csv, .png, .wav), turned into assets
// by Resources.AssetFromFile and found by file name without extension.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        // Bundles loaded and not yet unloaded, by full path: Unity will not load the same bundle
        // twice at once.
        private static readonly Dictionary<string, AssetBundle> Open = new Dictionary<string, AssetBundle>(StringComparer.Ordinal);

        private readonly string fullPath;
        // Entry contents by entry name (the whole archive is read at load, so the file may then
        // be replaced or deleted).
        private readonly List<KeyValuePair<string, byte[]>> entries;
        // Assets already made, by entry name, so loading one twice gives the same object.
        private readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>(StringComparer.Ordinal);
        private bool unloaded;

        private AssetBundle(string fullPath, List<KeyValuePair<string, byte[]>> entries)
        {
            this.fullPath = fullPath;
            this.entries = entries;
            name = Path.GetFileNameWithoutExtension(fullPath);
        }

        /// <summary>Opens a bundle file; null (with an error logged) if it is missing, not a
        /// bundle, or already loaded.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            string fullPath = Path.GetFullPath(path);
            if (Open.TryGetValue(fullPath, out AssetBundle already))
            {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            var entries = new List<KeyValuePair<string, byte[]>>();
            try
            {
                using (var archive = ZipFile.OpenRead(fullPath))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        // Folder entries have an empty name.
                        if (string.IsNullOrEmpty(entry.Name)) continue;
                        using (Stream input = entry.Open())
                        using (var copy = new MemoryStream())
                        {
                            input.CopyTo(copy);
                            entries.Add(new KeyValuePair<string, byte[]>(entry.FullName, copy.ToArray()));
                        }
                    }
                }
            }
            catch (Exception e) when (e is InvalidDataException || e is IOException || e is UnauthorizedAccessException)
            {
                Debug.LogError("Failed to read data for the AssetBundle '" + path + "': " + e.Message);
                return null;
            }
            var bundle = new AssetBundle(fullPath, entries);
            Open[fullPath] = bundle;
            return bundle;
        }

        /// <summary>The asset named so (file name without extension, or the entry's path, any
        /// case), if it is a T; otherwise null.</summary>
        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name) as T;
        }

        public Object LoadAsset(string name)
        {
            if (unloaded)
            {
                Debug.LogError("AssetBundle has been unloaded; cannot load asset '" + name + "'");
                return null;
            }
            if (name == null) throw new ArgumentNullException(nameof(name), "The input asset name cannot be null.");
            if (name.Length == 0) throw new ArgumentException("The input asset name cannot be empty.", nameof(name));
            foreach (var entry in entries)
            {
                if (!Matches(entry.Key, name)) continue;
                if (loaded.TryGetValue(entry.Key, out Object known) && known != null)
                {
                    return known;
                }
                Object asset = Resources.AssetFromFile(Path.GetFileName(entry.Key), entry.Value);
                if (asset == null) continue;
                loaded[entry.Key] = asset;
                return asset;
            }
            return null;
        }

        private static bool Matches(string entryName, string name)
        {
            string wanted = name.Replace('\\', '/');
            return string.Equals(Path.GetFileNameWithoutExtension(entryName), wanted, StringComparison.OrdinalIgnoreCase)
                || string.Equals(entryName, wanted, StringComparison.OrdinalIgnoreCase)
                || string.Equals(Path.ChangeExtension(entryName, null), wanted, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Frees the bundle (it can then be loaded again); with true, the assets loaded
        /// from it are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloaded) return;
            unloaded = true;
            if (Open.TryGetValue(fullPath, out AssetBundle current) && ReferenceEquals(current, this))
            {
                Open.Remove(fullPath);
            }
            // Unloading destroys at once (not at the end of the frame): the assets loaded from it
            // when asked, and the bundle object itself; both then compare equal to null.
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in loaded.Values)
                {
                    if (!ReferenceEquals(asset, null)) asset.destroyed = true;
                }
            }
            loaded.Clear();
            entries.Clear();
            destroyed = true;
        }
    }
}
