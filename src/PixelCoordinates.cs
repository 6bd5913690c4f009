/*
 * Plain integer x, y pair without the Serializable attribute, so Unity won't serialize it.
 */
using UnityEngine;

public struct PixelCoordinates
{
    public int x;
    public int y;
}
