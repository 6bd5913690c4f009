/*
 * Three export codec choices; an unset value defaults to H264, zero.
 */
using UnityEngine;

public enum ExportCodecs
{
    H264, H265, FLV
}
