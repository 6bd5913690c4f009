/*
 * A ScriptableObject asset holds a list pairing each ExportFileType with a display name and a file
 * extension.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ExportFileTypes : ScriptableObject
{
    public List<ExportFileTypeData> FileTypes;

    public ExportFileTypes()
    {
        
    }
}

[System.Serializable]
public class ExportFileTypeData
{
    public string DisplayName;
    public ExportFileType FileType;
    public string FileExtension;
}
