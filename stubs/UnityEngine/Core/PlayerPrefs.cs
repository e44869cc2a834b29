// Stand-in for Unity's engine (UnityEngine): PlayerPrefs, kept in a file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_values;
        static string s_path;

        // Loaded from the file in the current data folder whenever that folder changes.
        static Dictionary<string, object> Values
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.bin");
                if (path == s_path) return s_values;
                s_path = path;
                s_values = new Dictionary<string, object>();
                if (File.Exists(path))
                    using (BinaryReader r = new BinaryReader(File.OpenRead(path)))
                        for (int n = r.ReadInt32(); n > 0; n--)
                        {
                            string key = r.ReadString();
                            byte kind = r.ReadByte();
                            s_values[key] = kind == 0 ? r.ReadInt32() : kind == 1 ? r.ReadSingle() : (object)r.ReadString();
                        }
                return s_values;
            }
        }

        static T Get<T>(string key, T defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
        }

        /// <summary>
        /// Each change is written to the file at once here, while Unity keeps changes in memory
        /// until Save is called or the application quits.
        /// </summary>
        static void Set(string key, object value) { Values[key] = value; Save(); }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }

        public static void Save()
        {
            Dictionary<string, object> values = Values;
            using (BinaryWriter w = new BinaryWriter(File.Create(s_path)))
            {
                w.Write(values.Count);
                foreach (KeyValuePair<string, object> p in values)
                {
                    w.Write(p.Key);
                    if (p.Value is int) { w.Write((byte)0); w.Write((int)p.Value); }
                    else if (p.Value is float) { w.Write((byte)1); w.Write((float)p.Value); }
                    else { w.Write((byte)2); w.Write((string)p.Value); }
                }
            }
        }
    }
}
