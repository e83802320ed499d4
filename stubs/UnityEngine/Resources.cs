// Part of the Unity engine stand-in: Resources.Load from Assets/Resources (text, bytes, images and
// sounds by file extension) and the prefabs the player registers, plus the asset types it gives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly string[] extensions = { ".txt", ".bytes", ".json", ".csv", ".png", ".wav" };

        static string Root { get { return Path.Combine(Application.dataPath, "Resources"); } }

        internal static void Reset() { cache.Clear(); }

        /// <summary>A registered prefab, or the asset file at that path (without extension); null when there is none.</summary>
        public static Object Load(string path)
        {
            GameObject prefab = Engine.LoadPrefab(path);
            if (prefab != null) return prefab;
            if (cache.TryGetValue(path, out Object cached)) return cached;
            foreach (string ext in extensions)
            {
                string file = Path.Combine(Root, path + ext);
                if (!File.Exists(file)) continue;
                Object asset = AssetFromFile(file, File.ReadAllBytes(file));
                cache[path] = asset;
                return asset;
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object { return As<T>(Load(path)); }

        public static Object Load(string path, Type type)
        {
            Object o = Load(path);
            return o != null && type.IsInstanceOfType(o) ? o : null;
        }

        static T As<T>(Object o) where T : Object
        {
            if (o is T t) return t;
            if (o is GameObject go && typeof(Component).IsAssignableFrom(typeof(T))) return (T)(object)go.GetComponent(typeof(T));
            return null;
        }

        /// <summary>Every registered prefab and asset file in the folder and its subfolders, in path order.</summary>
        public static Object[] LoadAll(string path)
        {
            string prefix = path.TrimEnd('/') + "/";
            var paths = new SortedSet<string>(Engine.PrefabPaths.Where(p => p.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)), StringComparer.OrdinalIgnoreCase);
            string folder = Path.Combine(Root, path);
            if (Directory.Exists(folder))
                foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                    if (extensions.Contains(Path.GetExtension(file).ToLowerInvariant()))
                        paths.Add(Path.ChangeExtension(Path.GetRelativePath(Root, file), null).Replace('\\', '/'));
            return paths.Select(Load).Where(o => o != null).ToArray();
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path).Select(As<T>).Where(o => o != null).ToArray(); }

        /// <summary>Unity frees the asset's memory; here assets are small and stay.</summary>
        public static void UnloadAsset(Object assetToUnload) { }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true }; }

        /// <summary>Turns a file's bytes into an asset by its extension, named after the file; null for an unknown extension.</summary>
        internal static Object AssetFromFile(string fileName, byte[] bytes)
        {
            string name = Path.GetFileNameWithoutExtension(fileName);
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".txt": case ".bytes": case ".json": case ".csv":
                    return new TextAsset(bytes) { name = name };
                case ".png":
                    var texture = new Texture2D(1, 1) { name = name };
                    return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), name);
                case ".wav":
                    return new AudioClip(name, bytes);
                default:
                    return null;
            }
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset() : this(string.Empty) { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { data = bytes; }

        public byte[] bytes { get { return (byte[])data.Clone(); } }

        /// <summary>The UTF-8 text, without a byte order mark.</summary>
        public string text { get { return new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF'); } }

        public override string ToString() { return text; }
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public int width { get; }
        public int height { get; }
    }

    /// <summary>An image: only its name, texture and rect matter here (nothing is drawn).</summary>
    public sealed class Sprite : Object
    {
        Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : string.Empty };
        }

        internal static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, string name)
        {
            Sprite s = Create(texture, rect, pivot);
            s.name = name;
            return s;
        }
    }

    /// <summary>A sound: its name and length (read from a WAV header); nothing is played.</summary>
    public sealed class AudioClip : Object
    {
        internal AudioClip(string name, byte[] wav)
        {
            this.name = name;
            if (wav.Length >= 44 && Encoding.ASCII.GetString(wav, 0, 4) == "RIFF")
            {
                int channels = BitConverter.ToInt16(wav, 22), rate = BitConverter.ToInt32(wav, 24), bits = BitConverter.ToInt16(wav, 34);
                int bytesPerSecond = rate * channels * bits / 8;
                if (bytesPerSecond > 0) length = (wav.Length - 44) / (float)bytesPerSecond;
            }
        }

        public float length { get; }
    }
}
