// Stand-in for UnityEngine.UI.Slider: value kept within minValue..maxValue (rounded with wholeNumbers); onValueChanged fires when it changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// Keeps a value clamped to its bounds, rounded when wholeNumbers is set, and fires
    /// onValueChanged on each change, as Unity's Slider does; unlike Unity, it moves no handle or
    /// fill and takes no pointer drags.
    /// </summary>
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        private SliderEvent changed = new SliderEvent();
        private float current;
        private float min;
        private float max = 1f;
        private bool whole;

        public SliderEvent onValueChanged
        {
            get => changed ??= new SliderEvent();
            set => changed = value;
        }

        public float value
        {
            get => whole ? (float)Math.Round(current) : current;
            set => Set(value);
        }

        // Changing a bound or wholeNumbers re-applies the value, which fires the event if it moved.
        public float minValue
        {
            get => min;
            set { if (min != value) { min = value; Set(current); } }
        }

        public float maxValue
        {
            get => max;
            set { if (max != value) { max = value; Set(current); } }
        }

        public bool wholeNumbers
        {
            get => whole;
            set { if (whole != value) { whole = value; Set(current); } }
        }

        private void Set(float input)
        {
            float next = min <= max ? Math.Clamp(input, min, max) : Math.Clamp(input, max, min);
            if (whole) next = (float)Math.Round(next);
            if (next == current) return;
            current = next;
            onValueChanged.Invoke(next);
        }
    }
}
