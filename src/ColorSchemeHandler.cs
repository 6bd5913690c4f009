using System;
using System.Collections.Generic;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

[Serializable]
public class ColorSchemes : ScriptableObject
{
    public ColorSchemeItem animationPointsColor;
    public ColorSchemeItem brushMaskColor;
    public ColorSchemeItem automatedMaskColor;
}

[Serializable]
public class ColorSchemeItem
{
    public string name;
    public string description;
    public List<OptionItem> options;
}

[Serializable]
public class OptionItem
{
    public List<Color> colors;
}
