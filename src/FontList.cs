/*
 * Singleton that lists the fonts installed on the operating system and a fixed set of point sizes,
 * and caches Unity dynamic fonts by name. The Instance getter builds the object and fills both
 * lists on first access. Fonts are created on first request through GetFontByName or
 * GetFontByIndex, then reused from the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class FontList
{
    private Dictionary<string, Font> listOfFonts = new Dictionary<string, Font>();
    private List<string> listOfFontsNames = new List<string>();
    private List<int> fontSize = new List<int>();
    private Font StandartFont;
    private bool hasStandartFont;

    private static FontList instance;
    /// <summary>
    /// Index 11 into the size list selects 60.
    /// </summary>
    public const int INDEX_OF_FONT_SIZE = 11;

    public static FontList Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new FontList();
                instance.Initilize();
            }
            return instance;
        }
    }

    public void Initilize()
    {
        CreateFontSizeList();
        CreateFontsNameList();
    }

    public List<string> ListOfFontsNames { get { return listOfFontsNames; } }

    public List<int> FontSize { get { return fontSize; } }

    private void CreateFontSizeList()
    {
        fontSize = new List<int>(new int[14] { 8, 9, 10, 11, 12, 14, 18, 24, 30, 36, 48, 60, 72, 96 });
    }

    private void CreateFontsNameList()
    {
        listOfFontsNames.AddRange(Font.GetOSInstalledFontNames());
    }

    private Font CreateFontByName(string name)
    {
        // 24 is only the size the font is created at; the Text component that uses it sets its own
        // fontSize.
        Font myFont = Font.CreateDynamicFontFromOSFont(name, 24);
        listOfFonts.Add(name, myFont);
        return myFont;
    }

    public Font GetFontByName(string fontName)
    {
        Font font;
        // A name not seen before is created and cached, so the dictionary never holds the same
        // name twice.
        if (listOfFonts.ContainsKey(fontName))
        {
            listOfFonts.TryGetValue(fontName, out font);
        }
        else
        {
            font = CreateFontByName(fontName);
        }
        return font;
    }

    /// <summary>
    /// Index counts into the OS font name list; an index outside it throws.
    /// </summary>
    public Font GetFontByIndex(int index)
    {
        string fontName = listOfFontsNames[index];
        return GetFontByName(fontName);
    }

    /// <summary>
    /// A name that is not installed returns 0, the same as the first installed font, so unknown
    /// names quietly fall back to that font.
    /// </summary>
    public int GetFontIndex(string fontName)
    {
        int index = 0;
        if (listOfFontsNames.Contains(fontName))
        {
            index = listOfFontsNames.IndexOf(fontName);
        }
        return index;
    }
}
