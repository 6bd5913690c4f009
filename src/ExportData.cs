/*
 * Carries the settings of one export, as a value type, from the caller into ExportManager. Width
 * and Height size each rendered frame, while ExportWidth and ExportHeight give the box that ffmpeg
 * scales and pads the video into. Name serves as the output path for both the zip and the video.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
using UnityEngine.Events;

public struct ExportData
{
    private string name;
    /// <summary>
    /// Frame width in pixels; with a RotationValue of 90 or -90, the export uses it as the frame
    /// texture's height instead.
    /// </summary>
    private int width;
    private int height;
    private int exportWidth;
    private int exportHeight;
    /// <summary>
    /// Seconds; multiplied by FpsValue and rounded up, it gives the last frame index, e.g. 2.5 s at
    /// 24 fps gives 60.
    /// </summary>
    private float loopDuration;
    /// <summary>
    /// Degrees; only 90 and -90 make the export swap Width and Height, and any other value keeps
    /// them as they are.
    /// </summary>
    private int rotationValue;
    private float fpsValue;
    /// <summary>
    /// JPEG_SEQ and PNG_SEQ are zipped as image files, and every other type goes through ffmpeg.
    /// </summary>
    private ExportFileType fileType;
    private ExportCodecs codec;
    private bool horizontalFlip;
    private bool verticalFlip;

    public string Name
    {
        set
        {
            name = value;
        }
        get
        {
            return name;
        }
    }

    public int Width
    {
        set
        {
            width = value;
        }
        get
        {
            return width;
        }
    }

    public int Height
    {
        set
        {
            height = value;
        }
        get
        {
            return height;
        }
    }

    public int ExportWidth
    {
        set
        {
            exportWidth = value;
        }
        get
        {
            return exportWidth;
        }
    }

    public int ExportHeight
    {
        set
        {
            exportHeight = value;
        }
        get
        {
            return exportHeight;
        }
    }

    public float LoopDuration
    {
        set
        {
            loopDuration = value;
        }
        get
        {
            return loopDuration;
        }
    }

    public int RotationValue
    {
        set
        {
            rotationValue = value;
        }
        get
        {
            return rotationValue;
        }
    }

    public float FpsValue
    {
        set
        {
            fpsValue = value;
        }
        get
        {
            return fpsValue;
        }
    }

    public ExportFileType FileType
    {
        set
        {
            fileType = value;
        }
        get
        {
            return fileType;
        }
    }

    public ExportCodecs Codec
    {
        set
        {
            codec = value;
        }
        get
        {
            return codec;
        }
    }

    public bool HorizontalFlip
    {
        set
        {
            horizontalFlip = value;
        }
        get
        {
            return horizontalFlip;
        }
    }

    public bool VerticalFlip
    {
        set
        {
            verticalFlip = value;
        }
        get
        {
            return verticalFlip;
        }
    }
}
