/*
 * Composes the image of the layer camera, both on screen and for export. Each frame, OnRenderImage
 * takes the target texture of layersCamera, blends in a second image in looped modes, and applies
 * brightness and contrast only while the tool is previewing. It then masks the result with the
 * texture of cropMaskCamera. RenderToTexture2D renders one frame at a given time with brightness
 * and contrast always applied, crops cropRect into croppedTexture, rotates it, reads it back and
 * scales it into result. The intermediate textures are supplied through write-only properties and
 * must be set before rendering, and OnDestroy destroys them together with the materials made in
 * Awake.
 */
using UnityEngine;
using Torsatra.WorkingRegion;

/// <summary>
/// This is main manager for process texture in animation and export
/// </summary>
[RequireComponent(typeof(Camera))]
public class RenderManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy.
    /// </summary>
    private static RenderManager instance;
    [SerializeField] private Shader brightnessAndContrast;
    [SerializeField] private Shader cropTextureShader;
    [SerializeField] private Shader blendTextureShader;
    [SerializeField] private Shader rotateTextureShader;
    [SerializeField] private Camera layersCamera;
    [SerializeField] private Camera cropMaskCamera;

    /// <summary>
    /// Each material is created from its shader in Awake, and OnDestroy destroys all of them.
    /// </summary>
    private Material brightnessAndContrastMaterial;
    private Material cropMaterial;
    private Material blendMaterial;
    private Material rotateMaterial;

    /// <summary>
    /// Created on the first export at the size of the layer camera's target, in ARGB32 with no
    /// depth buffer.
    /// </summary>
    private RenderTexture textureToExportRender;
    private RenderTexture firstFrameTexture;
    private RenderTexture blendTexture;
    private Texture2D croppedTexture;
    private RenderTexture rotatedRenderTexture;
    private Texture2D rotatedTexture;
    private RenderTexture scaleRenderTexture;
    public static RenderManager Instance { get => instance; set => instance = value; }
    /// <summary>
    /// These properties are write-only: the textures are assigned from outside and used here as
    /// blit sources and targets.
    /// </summary>
    public RenderTexture FirstFrameTexture { set => firstFrameTexture = value; }
    public RenderTexture BlendTexture { set => blendTexture = value; }
    public RenderTexture RotatedRenderTexture { set => rotatedRenderTexture = value; }
    public Texture2D RotatedTexture { set => rotatedTexture = value; }
    public Texture2D CroppedTexture { set => croppedTexture = value; }
    public RenderTexture ScaleRenderTexture { set => scaleRenderTexture=value; }

    private void Awake()
    {
        instance = this;
        brightnessAndContrastMaterial = new Material(brightnessAndContrast);
        cropMaterial = new Material(cropTextureShader);
        blendMaterial = new Material(blendTextureShader);
        rotateMaterial = new Material(rotateTextureShader);
    }

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (AnimationController.Instance.IsAnimationPlaying)
        {
            // Looped and LoopWithRoll blend two images: the current layers are copied into
            // firstFrameTexture, the second image is rendered, and both are mixed by the eased
            // time as alpha.
            if (AnimationProperties.Instance.AnimationPropertiesData.mode == (int)AnimationModeEnum.Looped || AnimationProperties.Instance.AnimationPropertiesData.mode == (int)AnimationModeEnum.LoopWithRoll)
            {
                // The order matters. The current render must be copied before SetSecondImage
                // changes the layers and Render overwrites the camera target.
                Graphics.Blit(layersCamera.targetTexture, firstFrameTexture);
                var elapsedTime = AnimationController.Instance.LastElapsedTime;
                AnimationController.Instance.SetSecondImage(elapsedTime);
                layersCamera.Render();
                blendMaterial.SetTexture("_FirstFarme", firstFrameTexture);
                blendMaterial.SetFloat("_AlphaValue", AnimationController.Instance.Easing(elapsedTime));
                Graphics.Blit(layersCamera.targetTexture, blendTexture, blendMaterial);
            }
            else
            {
                Graphics.Blit(layersCamera.targetTexture, blendTexture);
            }
        }
        else
        {
            Graphics.Blit(layersCamera.targetTexture, blendTexture);
        }

        // The preview flag affects only the on-screen image. RenderToTexture2D applies brightness
        // and contrast regardless of it.
        if (BrightnessContrastToolPanel.Instance.IsPreview)
        {
            brightnessAndContrastMaterial.SetFloat("_Brightness", BrightnessContrastToolPanel.Instance.BrightnessValue);
            brightnessAndContrastMaterial.SetFloat("_Contrast", BrightnessContrastToolPanel.Instance.ContrastValue);
            Graphics.Blit(blendTexture, source, brightnessAndContrastMaterial);
        }
        else
        {
            // Without preview the composed layers are shown unadjusted, blend included.
            Graphics.Blit(blendTexture, source);
        }

        // By this point source holds the composed image, not the camera's own output. The crop
        // material masks it with the mask camera's texture as it is written to destination.
        cropMaterial.SetTexture("_Mask", cropMaskCamera.targetTexture);

        Graphics.Blit(source, destination, cropMaterial);
    }

    /// <summary>
    /// Render methos for export texture to texture 2d
    /// </summary>
    /// <param name="timeOfCurrentFarme"></param>
    /// <param name="rotationAngle"></param>
    /// <param name="cropRect"></param>
    /// <param name="result"></param>
    public void RenderToTexture2D(float timeOfCurrentFarme, int rotationAngle, Rect cropRect, ref Texture2D result)
    {
        // The texture is created only once, so later size changes of the camera target are picked
        // up only if CreateOrUpdateRenderTexture is called again.
        if (textureToExportRender == null)
            CreateOrUpdateRenderTexture();

        // The path is calculated and the frame for the given time is set up before the layers are
        // rendered.
        AnimationController.Instance.CalculateCustomPath();
        AnimationController.Instance.GetFrameByTime(timeOfCurrentFarme);

        layersCamera.Render();

        if (AnimationProperties.Instance.AnimationPropertiesData.mode == (int)AnimationModeEnum.Looped || AnimationProperties.Instance.AnimationPropertiesData.mode == (int)AnimationModeEnum.LoopWithRoll)
        {
            Graphics.Blit(layersCamera.targetTexture, firstFrameTexture);
            AnimationController.Instance.SetSecondImage(timeOfCurrentFarme);

            layersCamera.Render();
            blendMaterial.SetTexture("_FirstFarme", firstFrameTexture);
            blendMaterial.SetFloat("_AlphaValue", AnimationController.Instance.Easing(timeOfCurrentFarme));
            Graphics.Blit(layersCamera.targetTexture, blendTexture, blendMaterial);
        }
        else
        {
            Graphics.Blit(layersCamera.targetTexture, blendTexture);
        }

        brightnessAndContrastMaterial.SetFloat("_Brightness", BrightnessContrastToolPanel.Instance.BrightnessValue);
        brightnessAndContrastMaterial.SetFloat("_Contrast", BrightnessContrastToolPanel.Instance.ContrastValue);
        Graphics.Blit(blendTexture, textureToExportRender, brightnessAndContrastMaterial);

        // ReadPixels reads from RenderTexture.active, so the previous active texture is saved here
        // and restored at the end.
        RenderTexture currentActiveRT = RenderTexture.active;
        RenderTexture.active = textureToExportRender;

        // Copies the cropRect area of the export texture to (0, 0) of croppedTexture, so
        // croppedTexture must be at least as large as cropRect. Apply uploads the pixels so the
        // next blit can sample them.
        croppedTexture.ReadPixels(cropRect, 0, 0);
        croppedTexture.Apply();

        // Rotates about the z axis by rotationAngle degrees; for example, 90 gives a quarter-turn
        // matrix, which the rotate shader receives.
        Quaternion quat = Quaternion.Euler(0f, 0f, rotationAngle);
        var rotationMatrix = Matrix4x4.TRS(Vector3.zero, quat, Vector3.one);
        rotateMaterial.SetMatrix("_TextureRotation", rotationMatrix);

        Graphics.Blit(croppedTexture, rotatedRenderTexture, rotateMaterial);
        RenderTexture.active = rotatedRenderTexture;
        // Reads the whole rotated render texture, so rotatedTexture must match its size.
        rotatedTexture.ReadPixels(new Rect(0, 0, rotatedRenderTexture.width, rotatedRenderTexture.height), 0, 0);
        rotatedTexture.Apply();

        // result keeps its own width and height, and the rotated image is scaled to that size with
        // trilinear filtering through scaleRenderTexture.
        Scaled(rotatedTexture, result.width, result.height, ref result);

        RenderTexture.active = currentActiveRT;
    }

    internal void CreateOrUpdateRenderTexture()
    {
        // The size is read from the layer camera's target at the moment of the call.
        textureToExportRender = RenderTexture.GetTemporary(layersCamera.targetTexture.width, layersCamera.targetTexture.height, 0,
                                    RenderTextureFormat.ARGB32);
    }

    private void Scaled(Texture2D src, int width, int height, ref Texture2D result)
    {
        TextureScaler.Scale(src, width, height, FilterMode.Trilinear, scaleRenderTexture, result);
    }

    /// <summary>
    /// Destroys the materials and every texture, including those assigned through the properties,
    /// so once set they belong to this manager.
    /// </summary>
    private void OnDestroy()
    {
        Destroy(brightnessAndContrastMaterial);
        brightnessAndContrastMaterial = null;
        Destroy(cropMaterial);
        cropMaterial = null;
        Destroy(blendMaterial);
        blendMaterial = null;
        Destroy(rotateMaterial);
        rotateMaterial = null;

        Destroy(textureToExportRender);
        textureToExportRender = null;
        Destroy(firstFrameTexture);
        firstFrameTexture = null;
        Destroy(blendTexture);
        blendTexture = null;
        Destroy(croppedTexture);
        croppedTexture = null;
        Destroy(rotatedRenderTexture);
        rotatedRenderTexture = null;
        Destroy(rotatedTexture);
        rotatedTexture = null;
        Destroy(scaleRenderTexture);
        scaleRenderTexture = null;
        instance = null;
    }
}
