// Stand-in for UnityEngine.Material, Shader and Font: they keep the values set on them; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // This always returns a Shader with the given name, whereas Unity returns null for a
            // shader it cannot find.
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Shader shader { get; set; }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Color color
        {
            get { return values.TryGetValue("_Color", out var v) ? (Color)v : new Color(1f, 1f, 1f, 1f); }
            set { values["_Color"] = value; }
        }

        public void SetFloat(string name, float value) { values[name] = value; }
        public float GetFloat(string name) { return values.TryGetValue(name, out var v) && v is float f ? f : 0f; }
        public void SetTexture(string name, Texture value) { values[name] = value; }
        public Texture GetTexture(string name) { return values.TryGetValue(name, out var v) ? v as Texture : null; }
        public void SetMatrix(string name, Matrix4x4 value) { values[name] = value; }
    }

    public class Font : Object
    {
        public Font() { }

        public Font(string name)
        {
            this.name = name;
        }

        // The machine's fonts: the font files under /usr/share/fonts, named by file name without extension.
        public static string[] GetOSInstalledFontNames()
        {
            const string dir = "/usr/share/fonts";
            if (!Directory.Exists(dir)) return new string[0];
            string[] extensions = { ".ttf", ".otf", ".ttc" };
            return Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories)
                .Where(f => extensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .Select(f => Path.GetFileNameWithoutExtension(f))
                .Distinct().OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }

        public static Font CreateDynamicFontFromOSFont(string fontname, int size)
        {
            // The size argument is ignored here, whereas Unity uses it as the font's size.
            return new Font(fontname);
        }
    }
}
