// Stand-in for the UI library's Toggle, Slider and InputField.
using System.Globalization;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        bool on;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(on);
            }
        }

        internal override string Describe() => on ? "toggle on" : "toggle off";
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        float min, max = 1f, current;
        bool whole;
        public SliderEvent onValueChanged = new SliderEvent();

        /// <summary>Changing the range or wholeNumbers re-clamps the value, calling onValueChanged if it moves.</summary>
        public float minValue { get => min; set { min = value; Set(current); } }
        public float maxValue { get => max; set { max = value; Set(current); } }
        public bool wholeNumbers { get => whole; set { whole = value; Set(current); } }
        public float value { get => current; set => Set(value); }

        void Set(float value)
        {
            var v = Mathf.Clamp(value, min, max);
            if (whole) v = Mathf.Round(v);
            if (v == current) return;
            current = v;
            onValueChanged.Invoke(v);
        }

        internal override string Describe() => "slider " + current.ToString("0.##", CultureInfo.InvariantCulture);
    }

    public class InputField : Selectable, IPointerClickHandler
    {
        string content = "";
        /// <summary>
        /// Setting text here only stores it, with null kept as empty, while Unity's InputField also
        /// raises onValueChanged when the text changes.
        /// </summary>
        public string text { get => content; set => content = value ?? ""; }

        /// <summary>A click focuses the field for typing; the host types through UIHost.Set.</summary>
        public virtual void OnPointerClick(PointerEventData eventData) { }

        internal override string Describe() => "input \"" + content + "\"";
    }
}
