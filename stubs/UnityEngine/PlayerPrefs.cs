// Part of the Unity engine stand-in: PlayerPrefs, kept in the file playerprefs.txt under
// Application.persistentDataPath (one "type<TAB>key<TAB>value" line each), written on every change.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Keeps preferences in a dictionary loaded lazily from a tab-separated text file, and rewrites
    /// the whole file on every SetInt or SetFloat, whereas Unity keeps them in a platform store
    /// such as the registry and writes them only on Save or quit.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, KeyValuePair<char, string>> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

        internal static void Reset() { values = null; loadedFrom = null; }

        static Dictionary<string, KeyValuePair<char, string>> Values
        {
            get
            {
                string path = FilePath;
                if (values != null && loadedFrom == path) return values;
                values = new Dictionary<string, KeyValuePair<char, string>>();
                loadedFrom = path;
                if (File.Exists(path))
                    foreach (string line in File.ReadAllLines(path))
                    {
                        string[] parts = line.Split('\t');
                        if (parts.Length == 3 && parts[0].Length == 1)
                            values[parts[1]] = new KeyValuePair<char, string>(parts[0][0], parts[2]);
                    }
                return values;
            }
        }

        static void Set(string key, char type, string value)
        {
            Values[key] = new KeyValuePair<char, string>(type, value);
            Save();
        }

        static bool TryGet(string key, char type, out string value)
        {
            value = null;
            if (!Values.TryGetValue(key, out KeyValuePair<char, string> v) || v.Key != type) return false;
            value = v.Value;
            return true;
        }

        public static void SetInt(string key, int value) { Set(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture)); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return TryGet(key, 'i', out string v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return TryGet(key, 'f', out string v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void Save()
        {
            var lines = new List<string>();
            foreach (KeyValuePair<string, KeyValuePair<char, string>> kv in Values)
                lines.Add(kv.Value.Key + "\t" + kv.Key + "\t" + kv.Value.Value);
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, lines);
        }
    }
}
