// Stand-in for the UI library's Graphic, Image, Canvas and CanvasGroup (nothing is drawn; the show screen tells).
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : EventSystems.UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;

        internal override string Describe() =>
            !enabled ? "image hidden" : "image " + (sprite != null ? sprite.name + " " : "") + color;
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        /// <summary>
        /// Does nothing in this stub; in Unity it forces every canvas to update its layout before
        /// returning.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        float alphaValue = 1f;
        public bool interactable = true, blocksRaycasts = true;

        public float alpha { get => alphaValue; set => alphaValue = Mathf.Clamp01(value); }

        internal override string Describe() => "alpha " + alpha.ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
    }
}
