// Stands in for Unity's PlayerPrefs: values kept in memory and in a per-user file, one "key<TAB>type<TAB>value" a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly object gate = new object();
        static string file = Path.Combine(Home(), ".config", "unity3d", "Rentavex", "Rentavex Launcher", "prefs");
        static Dictionary<string, object> values;

        public static string path
        {
            get { lock (gate) return file; }
            set { lock (gate) { file = value; values = null; } }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            lock (gate)
                return Values().TryGetValue(key, out object value) && value is int number ? number : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            lock (gate)
                return Values().TryGetValue(key, out object value) && value is string text ? text : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        public static bool HasKey(string key)
        {
            lock (gate)
                return Values().ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            lock (gate)
                if (Values().Remove(key))
                    Write();
        }

        public static void Save()
        {
            lock (gate)
            {
                Values();
                Write();
            }
        }

        static void Set(string key, object value)
        {
            lock (gate)
            {
                Values()[key] = value;
                // Every Set and DeleteKey writes the file at once in this stub, whereas Unity
                // keeps changes in memory and writes them to disk on Save or when the application
                // quits.
                Write();
            }
        }

        static string Home()
        {
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            return string.IsNullOrEmpty(home) ? Environment.GetEnvironmentVariable("HOME") ?? "." : home;
        }

        static Dictionary<string, object> Values()
        {
            if (values != null)
                return values;
            values = new Dictionary<string, object>();
            string[] lines;
            try { lines = File.Exists(file) ? File.ReadAllLines(file, Encoding.UTF8) : new string[0]; }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { lines = new string[0]; }
            foreach (string line in lines)
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3)
                    continue;
                if (parts[1] == "int" && int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out int number))
                    values[Unescape(parts[0])] = number;
                else if (parts[1] == "string")
                    values[Unescape(parts[0])] = Unescape(parts[2]);
            }
            return values;
        }

        static void Write()
        {
            StringBuilder lines = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in values)
            {
                string value = pair.Value is int number ? number.ToString(CultureInfo.InvariantCulture) : Escape((string)pair.Value);
                lines.Append(Escape(pair.Key)).Append(pair.Value is int ? "\tint\t" : "\tstring\t").Append(value).Append('\n');
            }
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
                File.WriteAllText(file + ".tmp", lines.ToString(), new UTF8Encoding(false));
                File.Move(file + ".tmp", file, true);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Debug.LogWarning("PlayerPrefs could not be saved to " + file + ": " + e.Message);
            }
        }

        static string Escape(string text)
        {
            return text.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        static string Unescape(string text)
        {
            StringBuilder plain = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length)
                {
                    char next = text[++i];
                    c = next == 't' ? '\t' : next == 'n' ? '\n' : next == 'r' ? '\r' : next;
                }
                plain.Append(c);
            }
            return plain.ToString();
        }
    }
}
