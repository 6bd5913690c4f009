// Stand-in for UnityEngine.UI.InputField: text fires onValueChanged when it changes and is shown in textComponent; onEndEdit is raised by whoever ends the edit.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        private OnChangeEvent changed = new OnChangeEvent();
        private SubmitEvent ended = new SubmitEvent();
        private Text label;
        private string value = string.Empty;

        public OnChangeEvent onValueChanged
        {
            get => changed ??= new OnChangeEvent();
            set => changed = value;
        }

        public SubmitEvent onEndEdit
        {
            get => ended ??= new SubmitEvent();
            set => ended = value;
        }

        /// <summary>The Text that shows the field's text.</summary>
        public Text textComponent
        {
            get => label;
            set
            {
                label = value;
                if (label != null) label.text = this.value;
            }
        }

        /// <summary>Never null; a new value is shown in textComponent and fires onValueChanged.</summary>
        public string text
        {
            get => value;
            set
            {
                string next = value ?? string.Empty;
                if (next == this.value) return;
                this.value = next;
                if (label != null) label.text = next;
                onValueChanged.Invoke(next);
            }
        }

        /// <summary>Gives the field the focus: here, makes it the selected object.</summary>
        public void ActivateInputField() => Select();
    }
}
