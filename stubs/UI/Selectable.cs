// Stand-in for the UI library's Selectable, ColorBlock and Button.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = Grey(255f), highlightedColor = Grey(245f), pressedColor = Grey(200f), selectedColor = Grey(245f),
            disabledColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 128f / 255f)
        };

        static Color Grey(float level) => new Color(level / 255f, level / 255f, level / 255f);
    }

    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        bool interactableFlag = true;
        Graphic graphic;
        public ColorBlock colors = ColorBlock.defaultColorBlock;

        /// <summary>Turning it off drops the selection from this object, as the library does.</summary>
        public bool interactable
        {
            get => interactableFlag;
            set
            {
                if (interactableFlag == value) return;
                interactableFlag = value;
                if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                    EventSystem.current.SetSelectedGameObject(null);
            }
        }

        /// <summary>The graphic set for it, else the Image on the same object.</summary>
        public Graphic targetGraphic { get => graphic != null ? graphic : GetComponent<Image>(); set => graphic = value; }
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }

        /// <summary>Whether a player can use it: active, enabled, interactable and in no non-interactable CanvasGroup.</summary>
        public bool IsInteractable()
        {
            // This stub counts the groups on every ancestor. In Unity, a CanvasGroup with
            // ignoreParentGroups set stops the walk, and this stub's CanvasGroup has no such flag.
            for (var t = transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                    if (g.enabled && !g.interactable) return false;
            return interactableFlag;
        }

        internal bool Usable => isActiveAndEnabled && IsInteractable();

        public Selectable FindSelectableOnUp() => FindVertical(1f);
        public Selectable FindSelectableOnDown() => FindVertical(-1f);

        /// <summary>The nearest usable Selectable above (+1) or below (-1): smallest vertical gap, then horizontal.</summary>
        Selectable FindVertical(float direction)
        {
            var here = transform.position;
            Selectable best = null;
            float bestY = 0f, bestX = 0f;
            // Unity follows each Selectable's navigation settings and scores candidates by
            // direction and distance. This stub has no navigation and ranks candidates by vertical
            // gap, then horizontal gap.
            foreach (var s in FindObjectsOfType<Selectable>())
            {
                if (s == this || !s.Usable) continue;
                var there = s.transform.position;
                float dy = (there.y - here.y) * direction, dx = Mathf.Abs(there.x - here.x);
                if (dy <= 0f) continue;
                if (best == null || dy < bestY || (dy == bestY && dx < bestX)) { best = s; bestY = dy; bestX = dx; }
            }
            return best;
        }

        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        internal override string Describe() => IsInteractable() ? "button" : "button (not interactable)";
    }
}
