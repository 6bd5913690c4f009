/*
 * Two project states; an unset value defaults to FINISHED, value zero.
 */
using UnityEngine;

public enum ProjectType
{
    FINISHED, UNFINISHED
}
