using UnityEngine;

/// <summary>
/// Converts points between the screen, the image's UV space (0..1, origin at the bottom-left
/// corner) and the world. On screen the image is the working image rect (WorkingImageController)
/// of the overlay canvas, whose world points are screen pixels; in the layers' world the image is
/// LayersController's image object, a unit quad centred on its transform.
/// </summary>
public static class VectorHelper
{
    /// <summary>
    /// UV of a screen point over the working image. Points outside the image give values outside
    /// 0..1. Example: the centre of the image rect gives (0.5, 0.5).
    /// </summary>
    public static Vector3 GetUV(Vector3 screenPos)
    {
        Vector3[] corners = WorkingImageCorners();

        return new Vector3((screenPos.x - corners[0].x) / (corners[2].x - corners[0].x),
            (screenPos.y - corners[0].y) / (corners[2].y - corners[0].y), 0f);
    }

    /// <summary>
    /// World point of a UV on the working image, the inverse of GetUV. UI objects over the image
    /// (line renderers, the lasso) are placed with it.
    /// </summary>
    public static Vector3 GetConvertedWorldPosition(Vector3 uv)
    {
        Vector3[] corners = WorkingImageCorners();

        return new Vector3(corners[0].x + uv.x * (corners[2].x - corners[0].x),
            corners[0].y + uv.y * (corners[2].y - corners[0].y), corners[0].z);
    }

    /// <summary>
    /// World point of a UV on the image object that the layers camera sees. The animated mesh
    /// vertices are placed with it.
    /// </summary>
    public static Vector3 GetPosition(Vector3 uv)
    {
        Transform image = LayersController.Instance.OriginGameObject.transform;

        return image.TransformPoint(new Vector3(uv.x - 0.5f, uv.y - 0.5f, 0f));
    }

    /// <summary>
    /// A world point in the local space of the given transform.
    /// </summary>
    public static Vector3 ConvertVector(Vector3 worldPosition, Transform transform)
    {
        return transform.InverseTransformPoint(worldPosition);
    }

    private static Vector3[] WorkingImageCorners()
    {
        RectTransform workingImage = Object.FindObjectOfType<WorkingImageController>().GetComponent<RectTransform>();
        Vector3[] corners = new Vector3[4];
        workingImage.GetWorldCorners(corners);

        return corners;
    }
}
