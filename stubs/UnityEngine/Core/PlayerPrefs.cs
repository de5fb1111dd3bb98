// Part of the Unity engine stand-in: PlayerPrefs, kept in memory and written to a file under persistentDataPath on Save().
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        /// <summary>
        /// Unlike Unity, which keeps PlayerPrefs in a store of the platform (the registry, a plist,
        /// Android preferences), this stub keeps them in this text file under persistentDataPath.
        /// </summary>
        private const string FileName = "PlayerPrefs.txt";
        private static readonly object sync = new object();
        private static Dictionary<string, object> values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, FileName); }
        }

        // Read back from the file at first use. Each line: kind (i, f or s), tab, escaped key, tab, escaped value.
        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    string path = FilePath;
                    if (File.Exists(path))
                    {
                        foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
                        {
                            string[] parts = line.Split('\t');
                            if (parts.Length != 3)
                            {
                                continue;
                            }
                            string key = Uri.UnescapeDataString(parts[1]);
                            string text = Uri.UnescapeDataString(parts[2]);
                            switch (parts[0])
                            {
                                case "i":
                                    values[key] = int.Parse(text, CultureInfo.InvariantCulture);
                                    break;
                                case "f":
                                    values[key] = float.Parse(text, CultureInfo.InvariantCulture);
                                    break;
                                default:
                                    values[key] = text;
                                    break;
                            }
                        }
                    }
                }
                return values;
            }
        }

        // Forgets unsaved values; the next use reads the file again (PlayerLoop.Reset).
        internal static void Unload()
        {
            lock (sync)
            {
                values = null;
            }
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            lock (sync)
            {
                object v;
                return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
            }
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            lock (sync)
            {
                object v;
                return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
            }
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            lock (sync)
            {
                object v;
                return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
            }
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? string.Empty);
        }

        private static void Set(string key, object value)
        {
            lock (sync)
            {
                Values[key] = value;
            }
        }

        public static bool HasKey(string key)
        {
            lock (sync)
            {
                return Values.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (sync)
            {
                Values.Remove(key);
            }
        }

        public static void DeleteAll()
        {
            lock (sync)
            {
                Values.Clear();
            }
        }

        /// <summary>
        /// Values reach the file only through this method; a call to Unload before it drops every
        /// value set since the last save.
        /// </summary>
        public static void Save()
        {
            lock (sync)
            {
                StringBuilder text = new StringBuilder();
                foreach (KeyValuePair<string, object> entry in Values)
                {
                    string kind = entry.Value is int ? "i" : entry.Value is float ? "f" : "s";
                    string value = entry.Value is float
                        ? ((float)entry.Value).ToString("R", CultureInfo.InvariantCulture)
                        : Convert.ToString(entry.Value, CultureInfo.InvariantCulture);
                    text.Append(kind).Append('\t').Append(Uri.EscapeDataString(entry.Key)).Append('\t')
                        .Append(Uri.EscapeDataString(value)).Append('\n');
                }
                string path = FilePath;
                string temp = path + ".tmp";
                File.WriteAllText(temp, text.ToString(), new UTF8Encoding(false));
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                File.Move(temp, path);
            }
        }
    }
}
