/*
 * Fourteen watermark layout modes: scaling, aspect fit or fill, repeat, mirror, and anchoring at
 * the centre, an edge or a corner.
 */
namespace Torsatra.Watermark
{
    public enum WatermarkContentMode
    {
        SCALE_TO_FILL,
        ASPECT_FIT,
        ASPECT_FILL,
        REPEAT,
        MIRROR,
        CENTER,
        TOP,
        BOTTOM,
        LEFT,
        RIGHT,
        TOP_LEFT,
        TOP_RIGHT,
        BOTTOM_LEFT,
        BOTTOM_RIGHT
    }
}
