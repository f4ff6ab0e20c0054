// Stand-in for the Unity engine: PlayerPrefs kept in a file (playerprefs.txt) under persistentDataPath.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> _values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

        internal static void Reload() { _values = null; }

        static Dictionary<string, string> Values
        {
            get
            {
                if (_values != null) return _values;
                _values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) _values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                    }
                return _values;
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
        static string Unescape(string s) { return s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\"); }

        static void Set(string key, string value)
        {
            Values[key] = value;
            // Unity keeps changes in memory until PlayerPrefs.Save or quit, and stores them in a
            // platform store; this stub rewrites the whole file on every set or delete.
            Write();
        }

        static void Write()
        {
            var lines = new List<string>();
            foreach (var pair in Values) lines.Add(Escape(pair.Key) + "\t" + Escape(pair.Value));
            File.WriteAllLines(FilePath, lines);
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Write(); }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value.ToString()); }
    }
}
