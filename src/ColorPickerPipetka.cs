/*
 * Samples colours from the main camera's image. Activation renders the camera into its target
 * texture and copies that into a Texture2D snapshot. While sampling is on, each frame sends the
 * pixel under the mouse (position mapped by VectorHelper) to the colour picker. A left click stops
 * sampling and destroys the snapshot.
 */
using UnityEngine;
using UnityEngine.Events;

public class ColorPickerPipetka : MonoBehaviour {


    public ColorPickerController CPC;

    private Texture2D screenShot;
    private bool _pickingColor;

    public void ActivateColorPicking()
    {
        var camera = GameObject.Find("Main Camera").GetComponent<Camera>();
        var rt = camera.targetTexture;
        var width = rt.width;
        var height = rt.height;
        screenShot = new Texture2D(width, height, TextureFormat.RGB24, false);
        camera.Render();
        // ReadPixels reads from RenderTexture.active, so the camera's target must be made active
        // before the copy.
        RenderTexture.active = rt;
        screenShot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        _pickingColor = true;
    }

    public void DeactivateColorPicking()
    {
        _pickingColor = false;
        Destroy(screenShot);
        screenShot = null;
    }

    Color PickColor()
    {
        var pos = VectorHelper.GetPosition(Input.mousePosition);
        return screenShot.GetPixel((int)pos.x, (int)pos.y);
    }

    void Update()
    {
        if(_pickingColor)
        {
            // The colour is applied before the click check, so the clicked frame's pixel is the
            // last one set.
            CPC.SetColor(PickColor());
            if (Input.GetMouseButtonDown(0))
            {
                Debug.Log("Pressed left click. Deactivating color picking.");
                DeactivateColorPicking();
            }
        }
    }
}
