/*
 * Four animation modes; an unset field defaults to Round, value zero.
 */
using UnityEngine;

public enum AnimationMode
{
    Round, EdgeToEdge, Fusion, Infinity
    
}
