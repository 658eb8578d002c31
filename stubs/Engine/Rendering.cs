// Stand-in for the engine's rendering parts. Nothing is drawn: cameras, renderers, materials,
// sprites, line renderers, the animator and particle data hold their settings, and the screen
// lines of Host.Show tell what a player would see.
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Every name gives a new shader, where Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public Material(Material source) { color = source.color; shader = source.shader; name = source.name; }
    }

    public class Texture2D : Object { }
    public class Sprite : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material shared;
        bool instanced;

        public Material sharedMaterial { get => shared; set { shared = value; instanced = false; } }
        /// <summary>Reading material gives this renderer its own copy of the shared one, as the engine does.</summary>
        public Material material
        {
            get
            {
                if (shared != null && !instanced) { shared = new Material(shared) { name = shared.name + " (Instance)" }; instanced = true; }
                return shared;
            }
            set { shared = value; instanced = true; }
        }

        internal override string Describe() => enabled ? (shared != null ? $"shown ({shared.name})" : "shown") : "hidden";
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public float startWidth, endWidth;
        public Color startColor, endColor;
        Vector3[] points = new Vector3[0];
        public int positionCount { get => points.Length; set => System.Array.Resize(ref points, value); }
        public void SetPosition(int index, Vector3 position) => points[index] = position;
        internal override string Describe() => "line " + string.Join(" to ", points.Select(p => p.ToString()));
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        
        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = (pos.x / Screen.width * 2f - 1f) * tan * Screen.width / Screen.height;
            float y = (pos.y / Screen.height * 2f - 1f) * tan;
            return new Ray(transform.position, transform.TransformDirection(new Vector3(x, y, 1f)));
        }

        internal override string Describe() => $"camera at {transform.position} looking {transform.forward}, fov {fieldOfView:0.#}";
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        string state;
        float normalizedTime;

        /// <summary>
        /// Play only records the state and start point: layer is ignored and normalizedTime never
        /// advances, unlike Unity, where the state plays on.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            state = stateName;
            this.normalizedTime = normalizedTime;
        }

        internal override string Describe() => state == null ? null : $"animation {state} from {normalizedTime:0.00}, speed {speed:0.00}";
    }

    public enum ParticleSystemSimulationSpace { Local, World, Custom }

    public class ParticleSystem : Component
    {
        internal ParticleSystemSimulationSpace simulationSpace;
        internal float startRotation;

        public MainModule main => new MainModule(this);

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public ParticleSystemSimulationSpace simulationSpace { get => system.simulationSpace; set => system.simulationSpace = value; }
            /// <summary>
            /// Only a constant value is kept, while Unity's MinMaxCurve can also hold curves and
            /// random ranges.
            /// </summary>
            public MinMaxCurve startRotation { get => system.startRotation; set => system.startRotation = value.constant; }
        }

        public struct MinMaxCurve
        {
            public float constant;
            public static implicit operator MinMaxCurve(float value) => new MinMaxCurve { constant = value };
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
