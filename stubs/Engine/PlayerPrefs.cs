// Stand-in for the engine's PlayerPrefs: floats and strings kept in PlayerPrefs.json in the
// working directory; Save writes the file.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Keeps only floats and strings, without Unity's int methods, and reads the JSON file once on
    /// first use; unlike Unity, which also writes preferences when the application quits, nothing
    /// reaches the file here unless Save is called.
    /// </summary>
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.json";

        class Store
        {
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;
        static Store Data => store ??= File.Exists(FileName) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FileName)) : new Store();

        public static void SetFloat(string key, float value) { DeleteKey(key); Data.floats[key] = value; }
        public static void SetString(string key, string value) { DeleteKey(key); Data.strings[key] = value; }
        public static float GetFloat(string key, float defaultValue = 0f) => Data.floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            Data.floats.Remove(key); Data.strings.Remove(key);
        }

        public static void DeleteAll() => store = new Store();
        public static void Save() => File.WriteAllText(FileName, JsonSerializer.Serialize(Data, new JsonSerializerOptions { WriteIndented = true }));
    }
}
