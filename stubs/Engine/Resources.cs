// Stand-in for the engine's ScriptableObject and Resources: Load reads Resources/<path>.json from
// the game's output and fills the new object's serialized fields (public or [SerializeField]).
using System;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            return so;
        }
    }

    public static class Resources
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T Load<T>(string path) where T : Object
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            // Only ScriptableObject types load here, and any other type gives null, while Unity's
            // Resources.Load also loads assets such as prefabs, textures and audio clips.
            if (!File.Exists(file) || !typeof(ScriptableObject).IsAssignableFrom(typeof(T))) return null;
            var asset = (T)(Object)ScriptableObject.CreateInstance(typeof(T));
            asset.name = Path.GetFileName(path);
            using var doc = JsonDocument.Parse(File.ReadAllText(file));
            foreach (var property in doc.RootElement.EnumerateObject())
            {
                var field = typeof(T).GetField(property.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null && (field.IsPublic || field.IsDefined(typeof(SerializeField))))
                    field.SetValue(asset, property.Value.Deserialize(field.FieldType, options));
            }
            return asset;
        }
    }
}
