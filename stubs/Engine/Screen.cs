// Stand-in for the engine's Screen and QualitySettings: a 1920x1080 window with a short list of
// resolutions; the quality level names come from the project settings file.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width, height;
        public override string ToString() => $"{width} x {height}";
    }

    public static class Screen
    {
        static Resolution current = new Resolution { width = 1920, height = 1080 };
        public static int width => current.width;
        public static int height => current.height;
        public static bool fullScreen { get; set; } = true;
        public static Resolution currentResolution => current;
        /// <summary>
        /// This is a fixed list of four sizes here, while Unity lists the modes the display
        /// supports.
        /// </summary>
        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1280, height = 720 }, new Resolution { width = 1600, height = 900 },
            new Resolution { width = 1920, height = 1080 }, new Resolution { width = 2560, height = 1440 },
        };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The new size shows at once here, while Unity switches resolution only when the
            // current frame ends.
            current = new Resolution { width = width, height = height };
            fullScreen = fullscreen;
            // Unity's SetResolution writes no such log line.
            Debug.Log($"Screen resolution set to {width}x{height}, fullscreen {fullscreen}");
        }
    }

    public static class QualitySettings
    {
        static int level = -1;
        public static string[] names => ProjectSettings.Current.qualityLevels;
        public static int GetQualityLevel() => level < 0 ? ProjectSettings.Current.defaultQualityLevel : level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            level = Mathf.Clamp(index, 0, names.Length - 1);
            Debug.Log($"Quality level set to {names[level]}");
        }
    }

    /// <summary>The plain settings file ProjectSettings/ProjectSettings.json: layer and quality names.</summary>
    internal class ProjectSettings
    {
        public string[] layers { get; set; } = new string[0];
        public string[] qualityLevels { get; set; } = new string[0];
        public int defaultQualityLevel { get; set; }

        static ProjectSettings current;
        internal static ProjectSettings Current => current ??= System.Text.Json.JsonSerializer.Deserialize<ProjectSettings>(
            System.IO.File.ReadAllText(System.IO.Path.Combine(System.AppContext.BaseDirectory, "ProjectSettings", "ProjectSettings.json")));
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        public static int NameToLayer(string layerName) => System.Array.IndexOf(ProjectSettings.Current.layers, layerName);

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
