// Stand-in for uCPf's colour picker component: keeps color and hsv in step and fires OnChange when the colour changes; no UI is drawn.
using UnityEngine;
using UnityEngine.Events;

namespace uCPf
{
    /// <summary>Hue, saturation, value (0..1 each) and alpha.</summary>
    public struct HSV
    {
        public float h;
        public float s;
        public float v;
        public float a;

        public static implicit operator HSV(Color c)
        {
            float max = System.MathF.Max(c.r, System.MathF.Max(c.g, c.b));
            float delta = max - System.MathF.Min(c.r, System.MathF.Min(c.g, c.b));
            float hue = 0f;
            if (delta > 0f)
            {
                if (max == c.r) hue = (c.g - c.b) / delta;
                else if (max == c.g) hue = (c.b - c.r) / delta + 2f;
                else hue = (c.r - c.g) / delta + 4f;
                hue /= 6f;
                if (hue < 0f) hue += 1f;
            }
            return new HSV { h = hue, s = max > 0f ? delta / max : 0f, v = max, a = c.a };
        }

        public Color ToColor()
        {
            float sector = (h - System.MathF.Floor(h)) * 6f;
            int i = (int)sector % 6;
            float f = sector - (int)sector;
            float p = v * (1f - s), q = v * (1f - s * f), t = v * (1f - s * (1f - f));
            switch (i)
            {
                case 0: return new Color(v, t, p, a);
                case 1: return new Color(q, v, p, a);
                case 2: return new Color(p, v, t, a);
                case 3: return new Color(p, q, v, a);
                case 4: return new Color(t, p, v, a);
                default: return new Color(v, p, q, a);
            }
        }
    }

    public class ColorPicker : MonoBehaviour
    {
        [System.Serializable]
        public class ColorEvent : UnityEvent<Color> { }

        public ColorEvent OnChange = new ColorEvent();

        private Color current = Color.white;
        private HSV currentHsv = Color.white;

        public Color color
        {
            get => current;
            set => Set(value, value);
        }

        public HSV hsv
        {
            get => currentHsv;
            set => Set(value.ToColor(), value);
        }

        /// <summary>Redraws the picker in Unity; here there is nothing to draw.</summary>
        public void UpdateUI() { }

        private void Set(Color newColor, HSV newHsv)
        {
            bool changed = newColor != current;
            current = newColor;
            currentHsv = newHsv;
            if (changed) OnChange.Invoke(current);
        }
    }
}
