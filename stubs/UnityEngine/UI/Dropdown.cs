// Stand-in for UnityEngine.UI.Dropdown: a list of options and the chosen index; value fires onValueChanged when it changes, SetValueWithoutNotify does not.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        private DropdownEvent changed = new DropdownEvent();
        private List<OptionData> optionList = new List<OptionData>();
        private int current;

        public DropdownEvent onValueChanged
        {
            get => changed ??= new DropdownEvent();
            set => changed = value;
        }

        public List<OptionData> options
        {
            get => optionList ??= new List<OptionData>();
            set { optionList = value; RefreshShownValue(); }
        }

        /// <summary>The label that shows the chosen option (the scene builder sets it).</summary>
        public Text captionText { get; set; }

        /// <summary>
        /// Ignored while there are no options; kept within the options; a new index fires
        /// onValueChanged.
        /// </summary>
        public int value
        {
            get => current;
            set
            {
                int previous = current;
                SetValueWithoutNotify(value);
                if (current != previous) onValueChanged.Invoke(current);
            }
        }

        /// <summary>As value, without firing onValueChanged.</summary>
        public void SetValueWithoutNotify(int input)
        {
            if (options.Count == 0) return;
            int next = Math.Clamp(input, 0, options.Count - 1);
            if (next == current) return;
            current = next;
            RefreshShownValue();
        }

        /// <summary>Writes the chosen option's text into captionText.</summary>
        public void RefreshShownValue()
        {
            if (captionText == null) return;
            captionText.text = current >= 0 && current < options.Count ? options[current].text : string.Empty;
        }
    }
}
