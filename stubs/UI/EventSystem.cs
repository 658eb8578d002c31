// Stand-in for the UI library's event system: selection, event data and the handler interfaces.
using System;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// The event system passed in is ignored here, while Unity's BaseEventData keeps it, so its
        /// selectedObject reads and sets that system's selection.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public abstract class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        static EventSystem cached;
        GameObject selected;
        bool selecting;

        /// <summary>The EventSystem on an active object of the loaded scenes, found when first needed.</summary>
        public static EventSystem current
        {
            get
            {
                if (cached == null || !cached.isActiveAndEnabled) cached = FindFirstObjectByType<EventSystem>();
                return cached;
            }
        }

        public GameObject currentSelectedGameObject => selected != null ? selected : null;
        public GameObject firstSelectedGameObject;

        void Start()
        {
            if (firstSelectedGameObject != null) SetSelectedGameObject(firstSelectedGameObject);
        }

        /// <summary>The host has no pointer over the UI during play.</summary>
        public bool IsPointerOverGameObject() => false;

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (selecting)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            if (selected == currentSelectedGameObject) return;
            selecting = true;
            try
            {
                Send<IDeselectHandler>(currentSelectedGameObject, h => h.OnDeselect(pointer));
                this.selected = selected;
                Send<ISelectHandler>(selected, h => h.OnSelect(pointer));
            }
            finally { selecting = false; }
        }

        /// <summary>Calls a handler on every active part of an object; an exception inside is logged.</summary>
        internal static void Send<T>(GameObject go, Action<T> call)
        {
            if (go == null) return;
            foreach (var part in go.GetComponents<T>())
            {
                if (part is Behaviour b && !b.isActiveAndEnabled) continue;
                try { call(part); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal override string Describe() => currentSelectedGameObject != null ? "selected " + currentSelectedGameObject.name : "nothing selected";
    }
}
