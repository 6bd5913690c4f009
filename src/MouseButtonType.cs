/*
 * Mouse button choices: LMB is 0, RMB is 1 and NONE is pinned to 255.
 */
using UnityEngine;

public enum MouseButtonType
{
    LMB,
    RMB,
    NONE = 255
}
