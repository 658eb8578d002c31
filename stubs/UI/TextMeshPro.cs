// Stand-in for the text library's TMP_Text, TextMeshProUGUI, TMP_InputField and TMP_Dropdown.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        string content = "";
        public virtual string text { get => content; set => content = value ?? ""; }

        internal override string Describe() => enabled ? "\"" + content + "\" (" + color + ")" : "text hidden";
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        /// <summary>
        /// Only two of the library's many content types exist in this stub.
        /// </summary>
        public enum ContentType { Standard, Password }
        public class OnChangeEvent : UnityEvent<string> { }

        string content = "";
        public ContentType contentType;
        public OnChangeEvent onValueChanged = new OnChangeEvent();

        public string text
        {
            get => content;
            set
            {
                value ??= "";
                if (value == content) return;
                content = value;
                onValueChanged.Invoke(content);
            }
        }

        internal override string Describe() =>
            "input \"" + (contentType == ContentType.Password ? new string('*', content.Length) : content) + "\"";
    }

    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        public class DropdownEvent : UnityEvent<int> { }

        List<OptionData> optionList = new List<OptionData>();
        int current;
        public TMP_Text captionText;
        public DropdownEvent onValueChanged = new DropdownEvent();

        public List<OptionData> options => optionList;

        /// <summary>Clamped to the options; ignored while there are none; a change calls onValueChanged.</summary>
        public int value
        {
            get => current;
            set
            {
                if (optionList.Count == 0) return;
                value = Mathf.Clamp(value, 0, optionList.Count - 1);
                if (value == current) return;
                current = value;
                RefreshShownValue();
                onValueChanged.Invoke(current);
            }
        }

        public void ClearOptions()
        {
            optionList.Clear();
            current = 0;
            RefreshShownValue();
        }

        public void AddOptions(List<string> options)
        {
            foreach (var o in options) optionList.Add(new OptionData(o));
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            // In the library, RefreshShownValue also updates the caption image; this stub sets
            // only the caption text.
            if (captionText != null) captionText.text = Chosen ?? "";
        }

        string Chosen => current >= 0 && current < optionList.Count ? optionList[current].text : null;

        internal override string Describe() =>
            optionList.Count == 0 ? "dropdown empty" : $"dropdown \"{Chosen}\" (index {current} of {optionList.Count})";
    }
}
