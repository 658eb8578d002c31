// Stand-in for a player's hand on the UI: the host's click and set commands reach the UI parts through it.
using System;
using System.Globalization;
using TMPro;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public static class UIHost
    {
        static GameObject pointerOver;

        /// <summary>
        /// A mouse click on an object (or the nearest parent with a control or a click handler): pointer
        /// exit and enter, selection, click handlers, then the button's onClick or the toggle's flip.
        /// Returns what happened, or why nothing did.
        /// </summary>
        public static string Click(GameObject target)
        {
            if (target == null) return "nothing to click";
            if (!target.activeInHierarchy) return target.name + " is not shown";
            var hit = target;
            while (hit.GetComponent<Selectable>() == null && hit.GetComponent<IPointerClickHandler>() == null && hit.transform.parent != null)
                hit = hit.transform.parent.gameObject;
            if (hit.GetComponent<Selectable>() == null && hit.GetComponent<IPointerClickHandler>() == null) hit = target;

            var system = EventSystem.current;
            var pointer = new PointerEventData(system);
            if (pointerOver != hit)
            {
                EventSystem.Send<IPointerExitHandler>(pointerOver, h => h.OnPointerExit(pointer));
                pointerOver = hit;
                EventSystem.Send<IPointerEnterHandler>(hit, h => h.OnPointerEnter(pointer));
            }
            var control = hit.GetComponent<Selectable>();
            bool usable = control != null && control.Usable;
            if (system != null)
                system.SetSelectedGameObject(usable || (control == null && hit.GetComponent<ISelectHandler>() != null) ? hit : null, pointer);
            EventSystem.Send<IPointerClickHandler>(hit, h => h.OnPointerClick(pointer));

            if (control == null) return "clicked " + hit.name;
            if (!usable) return hit.name + " is not interactable";
            try
            {
                if (control is Button button) button.onClick.Invoke();
                else if (control is Toggle toggle) toggle.isOn = !toggle.isOn;
            }
            catch (Exception e) { Debug.LogException(e); }
            return control is Toggle t ? $"clicked {hit.name}: toggle {(t.isOn ? "on" : "off")}" : "clicked " + hit.name;
        }

        /// <summary>
        /// A player's edit of a control: an input field's text, a slider's value, a toggle ("true",
        /// "false", "on", "off") or a dropdown's option index. Returns what happened, or why nothing did.
        /// </summary>
        public static string Set(GameObject target, string value)
        {
            if (target == null) return "nothing to set";
            var control = target.GetComponent<Selectable>();
            if (!(control is TMP_InputField || control is InputField || control is Slider || control is Toggle || control is TMP_Dropdown))
                return target.name + " has no input field, slider, toggle or dropdown";
            if (!control.Usable) return target.name + " is not interactable";
            value ??= "";
            var system = EventSystem.current;
            if (system != null) system.SetSelectedGameObject(target);
            try
            {
                switch (control)
                {
                    case TMP_InputField field: field.text = value; break;
                    case InputField field: field.text = value; break;
                    case Slider slider:
                        if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var f)) return $"{value} is not a number";
                        slider.value = f;
                        break;
                    case Toggle toggle:
                        var v = value.Trim().ToLowerInvariant();
                        if (v != "true" && v != "false" && v != "on" && v != "off") return $"{value} is not on or off";
                        toggle.isOn = v == "true" || v == "on";
                        break;
                    case TMP_Dropdown dropdown:
                        if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i)) return $"{value} is not an option index";
                        dropdown.value = i;
                        break;
                }
            }
            catch (Exception e) { Debug.LogException(e); }
            return $"set {target.name}: {control.Describe()}";
        }
    }
}
