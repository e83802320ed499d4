// Part of the Unity engine stand-in: UnityEngine.AssetBundle. A bundle file here is a zip archive
// whose entries are asset files (.txt/.bytes/.json/.csv, .png, .wav), made into assets by
// Resources.AssetFromFile when the bundle is opened and found by name (file name without
// extension, any case).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly List<Object> assets = new List<Object>();

        /// <summary>Opens a bundle file; null (with an error logged) if there is none.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            var bundle = new AssetBundle { name = Path.GetFileNameWithoutExtension(path) };
            using (ZipArchive archive = ZipFile.OpenRead(path))
                foreach (ZipArchiveEntry entry in archive.Entries)
                    using (var bytes = new MemoryStream())
                    {
                        entry.Open().CopyTo(bytes);
                        Object asset = Resources.AssetFromFile(entry.Name, bytes.ToArray());
                        if (asset != null) bundle.assets.Add(asset);
                    }
            return bundle;
        }

        /// <summary>The asset of that name, if it is a T; otherwise null.</summary>
        public T LoadAsset<T>(string name) where T : Object
        {
            return assets.OfType<T>().FirstOrDefault(a => string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Frees the bundle at once (it then compares equal to null); with true, its assets are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (Object asset in assets) asset.destroyed = true;
            assets.Clear();
            destroyed = true;
        }
    }
}
