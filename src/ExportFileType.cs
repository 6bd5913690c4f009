/*
 * Six export file type choices; an unset value defaults to MP4, zero.
 */
using UnityEngine;

public enum ExportFileType
{
    MP4, MOV, JPEG_SEQ, PNG_SEQ, GIF, FLV
}
