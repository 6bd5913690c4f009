using System.Collections;
using UnityEngine;

/// <summary>
/// Holds the layers of the working region: the project image, the highlight mask painted over it,
/// the background (image outside the mask) and foreground (image inside the mask) built from them,
/// and the two stroke textures of the automatic mask. All textures have the image's size. A mask
/// pixel is masked when its alpha is above 0 (painted white) and free when it is empty.
/// </summary>
public class LayersController : MonoBehaviour
{
    /// <summary>
    /// Feather and blur values (sliders 0 to 10) are radii in pixels for a 512-pixel image and grow
    /// with the image's longer side, so the softening looks the same at any size.
    /// </summary>
    private const float SOFTEN_REFERENCE_SIZE = 512f;

    [Header("Layers")]
    [SerializeField] private Camera layersCamera;
    [SerializeField] private GameObject originGameObject;
    [SerializeField] private Transform bgTransform;
    [SerializeField] private Transform highlightMask;
    [SerializeField] private Transform backgroundLines;
    [SerializeField] private Transform foregroundLines;
    [SerializeField] private Shader layerShader;

    [Header("Mask Tools")]
    [SerializeField] private MaskPainter maskPainter;
    [SerializeField] private MaskLineDrawer maskLineDrawer;

    private static LayersController instance;

    private Texture2D originalTexture;
    private Texture2D highlightMaskTexture;
    private Texture2D bgTexture;
    private Texture2D fgTexture;
    private Texture2D backgroundLinesTexture;
    private Texture2D foregroundLinesTexture;

    private Material originMaterial;
    private Material bgMaterial;
    private Material fgMaterial;
    private Material highlightMaskMaterial;
    private Material backgroundLinesMaterial;
    private Material foregroundLinesMaterial;

    public static LayersController Instance { get => instance; }

    public Texture2D OriginalTexture { get => originalTexture; }
    public Texture2D HighlightMaskTexture { get => highlightMaskTexture; }
    public Texture2D BgTexture { get => bgTexture; }
    public Texture2D FgTexture { get => fgTexture; }
    public Texture2D BackgroundLinesTexture { get => backgroundLinesTexture; }
    public Texture2D ForegroundLinesTexture { get => foregroundLinesTexture; }

    public Material OriginMaterial { get => originMaterial; }
    public Material BGMaterial { get => bgMaterial; }
    public Material FGMaterial { get => fgMaterial; }

    public Camera LayersCamera { get => layersCamera; }
    public GameObject OriginGameObject { get => originGameObject; }
    public Transform BgTransform { get => bgTransform; }
    public Transform HighlightMask { get => highlightMask; }
    public Transform BackgroundLines { get => backgroundLines; }
    public Transform ForegroundLines { get => foregroundLines; }
    public MaskPainter MaskPainter { get => maskPainter; }

    /// <summary>
    /// Reading gives a copy of the mask pixels; writing stores them in the mask texture.
    /// </summary>
    public Color32[] HighlightMaskPixels
    {
        get
        {
            return highlightMaskTexture.GetPixels32();
        }
        set
        {
            highlightMaskTexture.SetPixels32(value);
            highlightMaskTexture.Apply();
        }
    }

    /// <summary>
    /// The colours tint the white strokes of the mask layers.
    /// </summary>
    public Color MaskColor { set => highlightMaskMaterial.color = value; }
    public Color BackgroundLineMaskColor { set => backgroundLinesMaterial.color = value; }
    public Color ForegroundLineMaskColor { set => foregroundLinesMaterial.color = value; }

    /// <summary>
    /// Loads the open project's image and its saved masks, so that other components can read them
    /// from their own Awake. Masks with no saved file start empty.
    /// </summary>
    private void Awake()
    {
        instance = this;

        originalTexture = ProjectManager.Instance.GetProjectTexture();
        int width = originalTexture.width;
        int height = originalTexture.height;

        highlightMaskTexture = CreateEmptyTexture(width, height);
        backgroundLinesTexture = CreateEmptyTexture(width, height);
        foregroundLinesTexture = CreateEmptyTexture(width, height);
        bgTexture = CreateEmptyTexture(width, height);
        fgTexture = CreateEmptyTexture(width, height);

        ProjectManager.Instance.LoadHighlightMask(ref highlightMaskTexture);
        ProjectManager.Instance.LoadMaskLines(ref backgroundLinesTexture, ref foregroundLinesTexture);

        originMaterial = CreateLayerMaterial(originalTexture);
        bgMaterial = CreateLayerMaterial(bgTexture);
        fgMaterial = CreateLayerMaterial(fgTexture);
        highlightMaskMaterial = CreateLayerMaterial(highlightMaskTexture);
        backgroundLinesMaterial = CreateLayerMaterial(backgroundLinesTexture);
        foregroundLinesMaterial = CreateLayerMaterial(foregroundLinesTexture);
    }

    /// <summary>
    /// The layers camera renders at the image's size, so a crop in UV units maps straight to its
    /// pixels; RenderManager's blend targets get the same size.
    /// </summary>
    private void Start()
    {
        int width = originalTexture.width;
        int height = originalTexture.height;

        layersCamera.targetTexture = new RenderTexture(width, height, 24);
        RenderManager.Instance.FirstFrameTexture = new RenderTexture(width, height, 0, RenderTextureFormat.ARGB32);
        RenderManager.Instance.BlendTexture = new RenderTexture(width, height, 0, RenderTextureFormat.ARGB32);

        InitMaskLineDrawer();
        // The painter holds a copy of the mask from the start, so Ctrl+A / Ctrl+Q work before the
        // brush panel is first opened (which takes a fresh copy).
        maskPainter.Init();

        StartCoroutine(Initialization());
    }

    /// <summary>
    /// Waits one frame end so FeatherPreviewPanel has read the project's feather and blur values
    /// before the layers are built from them.
    /// </summary>
    private IEnumerator Initialization()
    {
        yield return new WaitForEndOfFrame();

        GenerateBackgroundTexture();
        GenerateForegroundTexture();
    }

    public void InitMaskLineDrawer()
    {
        maskLineDrawer.Init(backgroundLinesTexture, foregroundLinesTexture);
    }

    /// <summary>
    /// The background is the image with the masked area blacked out. The mask edge is softened by
    /// the feather value, so the image fades to black across it.
    /// </summary>
    public void GenerateBackgroundTexture()
    {
        Color32[] pixels = originalTexture.GetPixels32();
        float[] coverage = GetMaskCoverage(FeatherPreviewPanel.GetFeatherData().featherValue);

        for (int i = 0; i < pixels.Length; i++)
        {
            float keep = 1f - coverage[i];
            pixels[i] = new Color32((byte)(pixels[i].r * keep), (byte)(pixels[i].g * keep), (byte)(pixels[i].b * keep), pixels[i].a);
        }

        bgTexture.SetPixels32(pixels);
        bgTexture.Apply();
    }

    /// <summary>
    /// The foreground is the image inside the mask and transparent outside it. The mask edge is
    /// softened by the blur value, so the image fades out across it.
    /// </summary>
    public void GenerateForegroundTexture()
    {
        Color32[] pixels = originalTexture.GetPixels32();
        float[] coverage = GetMaskCoverage(FeatherPreviewPanel.GetFeatherData().blurValue);

        for (int i = 0; i < pixels.Length; i++)
        {
            pixels[i].a = (byte)(pixels[i].a * coverage[i]);
        }

        fgTexture.SetPixels32(pixels);
        fgTexture.Apply();
    }

    /// <summary>
    /// Flips what the layers camera sees left to right; a second call flips it back.
    /// </summary>
    public void FlipCameraByHorizontal()
    {
        Vector3 scale = layersCamera.transform.localScale;
        layersCamera.transform.localScale = new Vector3(-scale.x, scale.y, scale.z);
    }

    /// <summary>
    /// Flips what the layers camera sees upside down; a second call flips it back.
    /// </summary>
    public void FlipCameraByVertical()
    {
        Vector3 scale = layersCamera.transform.localScale;
        layersCamera.transform.localScale = new Vector3(scale.x, -scale.y, scale.z);
    }

    private Texture2D CreateEmptyTexture(int width, int height)
    {
        Texture2D texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
        // A new array holds Constants.EMPTY_COLOR32 (all zero) in every pixel.
        texture.SetPixels32(new Color32[width * height]);
        texture.Apply();

        return texture;
    }

    private Material CreateLayerMaterial(Texture2D texture)
    {
        Material material = new Material(layerShader);
        material.SetTexture("_MainTex", texture);

        return material;
    }

    /// <summary>
    /// How much each pixel is masked, 0 to 1: the mask alpha averaged over a square of the
    /// softening radius (0 leaves the hard mask edge).
    /// </summary>
    private float[] GetMaskCoverage(float softenValue)
    {
        Color32[] mask = highlightMaskTexture.GetPixels32();
        int width = highlightMaskTexture.width;
        int height = highlightMaskTexture.height;
        int longSide = width > height ? width : height;
        int radius = Mathf.RoundToInt(softenValue * longSide / SOFTEN_REFERENCE_SIZE);

        float[] coverage = new float[mask.Length];
        for (int i = 0; i < mask.Length; i++)
        {
            coverage[i] = mask[i].a / 255f;
        }

        // Rows first, then columns: two one-way averages make the square one.
        coverage = BoxBlur(coverage, height, width, width, 1, radius);
        coverage = BoxBlur(coverage, width, height, 1, width, radius);

        return coverage;
    }

    /// <summary>
    /// Averages every value with its neighbours up to radius steps away along its line, keeping a
    /// running sum. At the ends of a line only the neighbours inside it count. Example: line
    /// (0, 0, 1, 1) with radius 1 gives (0, 1/3, 2/3, 1).
    /// </summary>
    private static float[] BoxBlur(float[] values, int lineCount, int lineLength, int lineStep, int valueStep, int radius)
    {
        float[] result = new float[values.Length];

        for (int line = 0; line < lineCount; line++)
        {
            int start = line * lineStep;
            float sum = 0f;

            for (int i = 0; i < radius && i < lineLength; i++)
            {
                sum += values[start + i * valueStep];
            }

            for (int i = 0; i < lineLength; i++)
            {
                if (i + radius < lineLength)
                {
                    sum += values[start + (i + radius) * valueStep];
                }
                if (i - radius - 1 >= 0)
                {
                    sum -= values[start + (i - radius - 1) * valueStep];
                }

                int first = i - radius < 0 ? 0 : i - radius;
                int last = i + radius >= lineLength ? lineLength - 1 : i + radius;
                result[start + i * valueStep] = sum / (last - first + 1);
            }
        }

        return result;
    }

    private void OnDestroy()
    {
        Destroy(originMaterial);
        Destroy(bgMaterial);
        Destroy(fgMaterial);
        Destroy(highlightMaskMaterial);
        Destroy(backgroundLinesMaterial);
        Destroy(foregroundLinesMaterial);

        Destroy(highlightMaskTexture);
        Destroy(bgTexture);
        Destroy(fgTexture);

        instance = null;
    }
}
