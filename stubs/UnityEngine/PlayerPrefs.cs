// Stand-in for Unity's PlayerPrefs: key/value store kept in folder/PlayerPrefs.txt (plain text), or in memory.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string folder;
        static readonly CultureInfo inv = CultureInfo.InvariantCulture;

        /// <summary>Stand-in only: names the folder (null: memory only) and loads its PlayerPrefs.txt.</summary>
        public static void SetFolder(string path)
        {
            folder = path;
            values.Clear();
            string file = path == null ? null : Path.Combine(path, "PlayerPrefs.txt");
            if (file == null || !File.Exists(file)) return;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] p = line.Split('\t');
                if (p.Length != 3) continue;
                string key = Unescape(p[0]), v = Unescape(p[2]);
                // Only int and string values are stored and reloaded; Unity's PlayerPrefs also
                // keeps floats.
                values[key] = p[1] == "int" ? int.Parse(v, inv) : v;
            }
        }

        public static void Save()
        {
            // With no folder set, Save writes nothing and values live only in memory; Unity always
            // writes to its platform store.
            if (folder == null) return;
            Directory.CreateDirectory(folder);
            var sb = new StringBuilder();
            foreach (var kv in values)
            {
                string type = kv.Value is int ? "int" : "string";
                sb.Append(Escape(kv.Key)).Append('\t').Append(type).Append('\t').Append(Escape(System.Convert.ToString(kv.Value, inv))).Append('\n');
            }
            File.WriteAllText(Path.Combine(folder, "PlayerPrefs.txt"), sb.ToString());
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteKey(string key) => values.Remove(key);
        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetString(string key, string value) => values[key] = value ?? "";
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
    }
}
