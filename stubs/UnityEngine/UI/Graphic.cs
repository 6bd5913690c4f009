// Stand-in for UnityEngine.UI.Graphic, MaskableGraphic, Text, Image, RawImage: they keep their state; nothing is drawn.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        private string value = string.Empty;

        /// <summary>Never null: null is stored as the empty string, as in Unity.</summary>
        public virtual string text
        {
            get => value;
            set => this.value = value ?? string.Empty;
        }

        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; } = FontStyle.Normal;
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;

        // Plain estimates (no font metrics): half the font size per character, 1.2 font sizes per line.
        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (var line in value.Split('\n')) longest = Math.Max(longest, line.Length);
                return longest * fontSize * 0.5f;
            }
        }

        public float preferredHeight => value.Split('\n').Length * fontSize * 1.2f;
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public Texture mainTexture => texture;

        /// <summary>Sizes the rect to the shown part of the texture, in pixels, with both anchors at anchorMin.</summary>
        public void SetNativeSize()
        {
            var tex = mainTexture;
            var rt = rectTransform;
            if (tex == null || rt == null) return;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2((float)Math.Round(tex.width * uvRect.width), (float)Math.Round(tex.height * uvRect.height));
        }
    }
}
