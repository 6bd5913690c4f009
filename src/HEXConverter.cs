/*
 * Converts between hex colour strings and Unity colours. hexToColor strips '#', left-pads the
 * string to six digits and reads RGB plus an optional alpha pair; bad digits fall back to white.
 * colorToHex writes six uppercase digits without alpha.
 */
using UnityEngine;
using System;

public class HEXConverter {

    public static Color hexToColor(string hex)
    {
        hex = hex.Replace("#", string.Empty);
        // Padding goes on the left: "#F" becomes "00000F", giving r 0, g 0, b 15.
        hex = CorrectHex(hex);
        byte a = 255;
        try
        {
            byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
            byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
            byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
            // Alpha is read only for exactly eight digits; seven or nine digits leave it at 255.
            if (hex.Length == 8)
            {
                a = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
            }
            return new Color32(r, g, b, a);
        }
        catch (FormatException e)
        {
            Debug.Log("FromatException!!! " + e.Message);
            return Color.white;
        }

    }

    public static string colorToHex(Color c)
    {
        // Channels are truncated, not rounded: r 0.5 gives 127, written 7F.
        return string.Format("{0:X2}{1:X2}{2:X2}", (int)(c.r * 255), (int)(c.g * 255), (int)(c.b * 255));
    }

    //checks if string is allleast 6 chars long
    private static string CorrectHex(string hex)
    {
        if (hex.Length < 6)
        {
            hex = new string('0', 6 - hex.Length) + hex;
        }
        return hex;
    }

}
