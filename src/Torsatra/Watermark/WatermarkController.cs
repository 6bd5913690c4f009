/*
 * Shows the watermark texture in a UI RawImage laid out by the content mode that WatermarkManager
 * publishes, and forwards the opacity and an input texture stream to an IWatermarkOutput. Awake
 * subscribes to the manager's three streams. Start measures the project texture into
 * watermarkMaskSize, binds the output, and then asks the manager to replay its current data, so
 * the first values reach subscribers that already exist. Each new texture re-emits the current
 * content mode, so layout is recomputed for that texture. Every layout method sets anchors and
 * pivot through SetTextureTransformPosition, and the fit, fill and tiling modes also size the
 * image from the ratio of the mask size to the texture size.
 */
using System;
using Torsatra.Watermark.RealtimeTexture;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Torsatra.Watermark
{
    public class WatermarkController : MonoBehaviour
    {
        /// <summary>
        /// Anchor and pivot values are normalized fractions of the parent rectangle: 0 is the left
        /// or bottom edge, 0.5 the middle and 1 the right or top edge.
        /// </summary>
        private const float MIN_ANCHOR_VALUE = 0.0f;
        private const float MID_ANCHOR_VALUE = 0.5f;
        private const float MAX_ANCHOR_VALUE = 1.0f;
        private const float MIN_PIVOT_VALUE = 0.0f;
        private const float MID_PIVOT_VALUE = 0.5f;
        private const float MAX_PIVOT_VALUE = 1f;

        [SerializeField]
        private RawImage watermarkRawImage;

        [SerializeField]
        private RectTransform watermarkImageRectTransform;

        /// <summary>
        /// Starts at 0.5, the same as the WatermarkData default. As a ReactiveProperty it hands its
        /// current value to the output when bound, and every later change after that.
        /// </summary>
        private readonly ReactiveProperty<float> rxOpaque = new ReactiveProperty<float>(0.5f);
        /// <summary>
        /// Project texture size in pixels, set in Start; until then it stays (1,1).
        /// </summary>
        private Vector2 watermarkMaskSize = Vector2.one;


        /// <summary>
        /// TakeUntilDestroy ends each subscription with this component, so the singleton manager's
        /// subjects stop calling it after destruction. Values emitted before these subscriptions
        /// exist are not replayed; Start's InitWatermarkData covers that.
        /// </summary>
        private void Awake()
        {
            WatermarkManager.Singleton.WatermarkTextureAsObservable()
                .TakeUntilDestroy(this)
                .Subscribe(SetWatermark);
            WatermarkManager.Singleton.WatermarkTOpaqueAsObservable()
                .TakeUntilDestroy(this)
                .Subscribe(SetOpaque);
            WatermarkManager.Singleton.WatermarkContentModeAsObservable()
                .TakeUntilDestroy(this)
                .Subscribe(SetImageContentMode);
        }

        /// <summary>
        /// Order matters: the mask size must be measured before InitWatermarkData emits the content
        /// mode, because the layout methods use watermarkMaskSize. InputTexture and WatermarkOutput
        /// must already be assigned, as WatermarkWireFrame does in its Awake, or these calls throw.
        /// </summary>
        private void Start()
        {
            InitWatermarkMaskRectSizes();
            // The output receives InputTexture's own stream, not the watermark texture from the
            // manager; the watermark texture only drives the RawImage here.
            WatermarkOutput.BindTexture(InputTexture.TextureAsObservable);
            WatermarkOutput.BindOpaque(rxOpaque);
            WatermarkManager.Singleton.InitWatermarkData();
        }

        /// <summary>
        /// Anchor and pivot values that SetTextureTransformPosition applies together; anchotMaxY is
        /// the upper Y anchor.
        /// </summary>
        private struct ImageTransformationSetting
        {
            public float anchorMinX;
            public float anchorMaxX;
            public float anchorMinY;
            public float anchotMaxY;
            public float pivotX;
            public float pivotY;
        }


        /// <summary>
        /// Both properties are set from outside and are dereferenced in Start.
        /// </summary>
        public ITextureInput InputTexture { get; set; }
        public IWatermarkOutput WatermarkOutput { get; set; }

        /// <summary>
        /// A null texture disables the RawImage rather than showing it empty. Touching the content
        /// mode re-runs layout for the new texture's size; SetImageContentMode returns early when
        /// there is no texture.
        /// </summary>
        private void SetWatermark(Texture2D texture2D)
        {
            watermarkRawImage.enabled = texture2D != null;
            watermarkRawImage.texture = texture2D;
            WatermarkManager.Singleton.TouchContentMode();
        }

        private void SetOpaque(float value)
        {
            rxOpaque.Value = value;
        }


        /// <summary>
        /// Each call first restores a neutral state: clamped wrap, the full 0..1 uvRect and zero
        /// offsets. This keeps leftovers from the previous mode, such as Repeat's enlarged uvRect
        /// or Fit's offsets, out of the new one. An enum value without a case throws.
        /// </summary>
        private void SetImageContentMode(WatermarkContentMode mode)
        {
            if (watermarkRawImage.texture == null)
            {
                return;
            }

            // wrapMode is set on the texture object itself, so Repeat or Mirror from an earlier
            // call is undone here before any other mode runs.
            watermarkRawImage.texture.wrapMode = TextureWrapMode.Clamp;
            watermarkRawImage.uvRect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
            watermarkImageRectTransform.offsetMin = Vector2.zero;
            watermarkImageRectTransform.offsetMax = Vector2.zero;

            switch (mode)
            {
                case WatermarkContentMode.SCALE_TO_FILL:
                    ScaleToFIll();
                    break;
                case WatermarkContentMode.ASPECT_FIT:
                    SetAspectFitContentMode();
                    break;
                case WatermarkContentMode.ASPECT_FILL:
                    SetAspectFillContentMode();
                    break;
                case WatermarkContentMode.REPEAT:
                    SetRepeatContentMode();
                    break;
                case WatermarkContentMode.MIRROR:
                    SetMirrorContentMode();
                    break;
                case WatermarkContentMode.CENTER:
                    SetCenterTransformPosition();
                    break;
                case WatermarkContentMode.TOP:
                    SetTopTransformPosition();
                    break;
                case WatermarkContentMode.BOTTOM:
                    SetBottomTransformPosition();
                    break;
                case WatermarkContentMode.LEFT:
                    SetLeftTransformPosition();
                    break;
                case WatermarkContentMode.RIGHT:
                    SetRightTransformPosition();
                    break;
                case WatermarkContentMode.TOP_LEFT:
                    SetTopLeftTransformPosition();
                    break;
                case WatermarkContentMode.TOP_RIGHT:
                    SetTopRightTransformPosition();
                    break;
                case WatermarkContentMode.BOTTOM_LEFT:
                    SetBottomLeftTransformPosition();
                    break;
                case WatermarkContentMode.BOTTOM_RIGHT:
                    SetBottomRightTransformPosition();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
            }
        }


        /// <summary>
        /// Anchors on all four edges plus the zero offsets from SetImageContentMode stretch the
        /// image over the whole parent, ignoring the texture's aspect ratio.
        /// </summary>
        private void ScaleToFIll()
        {
            var imageTransformationSetting = new ImageTransformationSetting
            {
                anchorMinX = MIN_ANCHOR_VALUE,
                anchorMaxX = MAX_ANCHOR_VALUE,
                anchorMinY = MIN_ANCHOR_VALUE,
                anchotMaxY = MAX_ANCHOR_VALUE,
                pivotX = MIN_PIVOT_VALUE,
                pivotY = MIN_PIVOT_VALUE
            };
            SetTextureTransformPosition(imageTransformationSetting);
        }

        /// <summary>
        /// widthRatio and heightRatio are the scale the texture would need to match the mask on
        /// each axis, and fitting uses the smaller one. Example: a 1000x1000 mask with a 400x200
        /// texture gives widthRatio 2.5 and heightRatio 5, so the first branch runs. It uses full
        /// width and a height of 200*2.5 = 500, with offsets of ±250 around the vertical middle.
        /// </summary>
        private void SetAspectFitContentMode()
        {
            var texture = watermarkRawImage.mainTexture;
            var widthRatio = watermarkMaskSize.x / texture.width;
            var heightRatio = watermarkMaskSize.y / texture.height;
            watermarkRawImage.SetNativeSize();
            // Width is the limiting axis, ties included: the image spans the parent's full width
            // and its height is the texture height scaled by widthRatio.
            if (widthRatio <= heightRatio)
            {
                var imageTransformationSetting = new ImageTransformationSetting
                {
                    anchorMinX = MIN_ANCHOR_VALUE,
                    anchorMaxX = MAX_ANCHOR_VALUE,
                    anchorMinY = MID_ANCHOR_VALUE,
                    anchotMaxY = MID_ANCHOR_VALUE,
                    pivotX = MID_PIVOT_VALUE,
                    pivotY = MID_PIVOT_VALUE
                };
                SetTextureTransformPosition(imageTransformationSetting);
                // Offsets are measured from the anchors. With both Y anchors at the middle, ±half
                // the height gives a centred band, and zero X offsets keep it flush with the left
                // and right edges.
                watermarkImageRectTransform.offsetMax = new Vector2(0.0f, texture.height * widthRatio / 2);
                watermarkImageRectTransform.offsetMin = new Vector2(0.0f, texture.height * widthRatio / -2);
            }
            else
            {
                // Height is the limiting axis: the X anchors meet at the centre and the Y anchors
                // span the parent, so the image is full height and its width is scaled by
                // heightRatio. Example: a 1920x1080 mask with a 960x960 texture gives heightRatio
                // 1.125, a width of 1080 and offsets of ±540.
                var imageTransformationSetting = new ImageTransformationSetting
                {
                    anchorMinX = MID_ANCHOR_VALUE,
                    anchorMaxX = MID_ANCHOR_VALUE,
                    anchorMinY = MIN_ANCHOR_VALUE,
                    anchotMaxY = MAX_ANCHOR_VALUE,
                    pivotX = MID_PIVOT_VALUE,
                    pivotY = MID_PIVOT_VALUE
                };
                SetTextureTransformPosition(imageTransformationSetting);
                watermarkImageRectTransform.offsetMax = new Vector2(texture.width * heightRatio / 2, 0.0f);
                watermarkImageRectTransform.offsetMin = new Vector2(texture.width * heightRatio / -2, 0.0f);
            }
        }
        
        /// <summary>
        /// Aspect fill reverses the comparison: the larger ratio wins, so the texture covers the
        /// mask and overflows on the other axis. Example: a 1920x1080 mask with a 960x960 texture
        /// gives widthRatio 2 ≥ 1.125. The image takes full width and a height of 960*2 = 1920,
        /// with offsets of ±960, which reaches past the 1080-pixel mask height.
        /// </summary>
        private void SetAspectFillContentMode()
        {
            var texture = watermarkRawImage.mainTexture;
            var widthRatio = watermarkMaskSize.x / texture.width;
            var heightRatio = watermarkMaskSize.y / texture.height;
            watermarkRawImage.SetNativeSize();
            if (widthRatio >= heightRatio)
            {
                var imageTransformationSetting = new ImageTransformationSetting
                {
                    anchorMinX = MIN_ANCHOR_VALUE,
                    anchorMaxX = MAX_ANCHOR_VALUE,
                    anchorMinY = MID_ANCHOR_VALUE,
                    anchotMaxY = MID_ANCHOR_VALUE,
                    pivotX = MID_PIVOT_VALUE,
                    pivotY = MID_PIVOT_VALUE
                };
                SetTextureTransformPosition(imageTransformationSetting);
                watermarkImageRectTransform.offsetMax = new Vector2(0.0f, texture.height * widthRatio / 2);
                watermarkImageRectTransform.offsetMin = new Vector2(0.0f, texture.height * widthRatio / -2);
            }
            else
            {
                var imageTransformationSetting = new ImageTransformationSetting
                {
                    anchorMinX = MID_ANCHOR_VALUE,
                    anchorMaxX = MID_ANCHOR_VALUE,
                    anchorMinY = MIN_ANCHOR_VALUE,
                    anchotMaxY = MAX_ANCHOR_VALUE,
                    pivotX = MID_PIVOT_VALUE,
                    pivotY = MID_PIVOT_VALUE
                };
                SetTextureTransformPosition(imageTransformationSetting);
                watermarkImageRectTransform.offsetMax = new Vector2(texture.width * heightRatio / 2, 0.0f);
                watermarkImageRectTransform.offsetMin = new Vector2(texture.width * heightRatio / -2, 0.0f);
            }
        }

        /// <summary>
        /// The image fills the parent while uvRect spans mask size divided by texture size, so with
        /// Repeat wrap the texture tiles at its own pixel size. Example: a 1920x1080 mask with a
        /// 256x256 texture gives a uv size of 7.5 x 4.21875, which is 7.5 tiles across.
        /// </summary>
        private void SetRepeatContentMode()
        {
            var imageTransformationSetting = new ImageTransformationSetting
            {
                anchorMinX = MIN_ANCHOR_VALUE,
                anchorMaxX = MAX_ANCHOR_VALUE,
                anchorMinY = MIN_ANCHOR_VALUE,
                anchotMaxY = MAX_ANCHOR_VALUE,
                pivotX = MIN_PIVOT_VALUE,
                pivotY = MIN_PIVOT_VALUE
            };
            SetTextureTransformPosition(imageTransformationSetting);
            var texture = watermarkRawImage.mainTexture;
            texture.wrapMode = TextureWrapMode.Repeat;
            watermarkRawImage.uvRect = new Rect(0.0f, 0.0f, watermarkMaskSize.x / texture.width, watermarkMaskSize.y / texture.height);
            watermarkImageRectTransform.offsetMin = Vector2.zero;
            watermarkImageRectTransform.offsetMax = Vector2.zero;
        }

        /// <summary>
        /// Same layout and uvRect as Repeat, but Mirror wrap flips every other tile.
        /// </summary>
        private void SetMirrorContentMode()
        {
            var imageTransformationSetting = new ImageTransformationSetting
            {
                anchorMinX = MIN_ANCHOR_VALUE,
                anchorMaxX = MAX_ANCHOR_VALUE,
                anchorMinY = MIN_ANCHOR_VALUE,
                anchotMaxY = MAX_ANCHOR_VALUE,
                pivotX = MIN_PIVOT_VALUE,
                pivotY = MIN_PIVOT_VALUE
            };
            SetTextureTransformPosition(imageTransformationSetting);
            var texture = watermarkRawImage.mainTexture;
            texture.wrapMode = TextureWrapMode.Mirror;
            watermarkRawImage.uvRect = new Rect(0.0f, 0.0f, watermarkMaskSize.x / texture.width, watermarkMaskSize.y / texture.height);
            watermarkImageRectTransform.offsetMin = Vector2.zero;
            watermarkImageRectTransform.offsetMax = Vector2.zero;
        }
    
        /// <summary>
        /// The nine fixed-position modes share one pattern. SetNativeSize sizes the image to the
        /// texture's pixels, then both anchors collapse onto a single point of the parent. The
        /// pivot is placed at the matching point of the image, so here the image sits on the
        /// parent's centre.
        /// </summary>
        private void SetCenterTransformPosition()
        {
            var imageTransformationSetting = new ImageTransformationSetting
            {
                anchorMinX = MID_ANCHOR_VALUE,
                anchorMaxX = MID_ANCHOR_VALUE,
                anchorMinY = MID_ANCHOR_VALUE,
                anchotMaxY = MID_ANCHOR_VALUE,
                pivotX = MID_PIVOT_VALUE,
                pivotY = MID_PIVOT_VALUE
            };
            watermarkRawImage.SetNativeSize();
            SetTextureTransformPosition(imageTransformationSetting);
        }

        /// <summary>
        /// Anchor at the top middle with pivot Y 1, so the image hangs down from the top edge
        /// instead of sticking out above it.
        /// </summary>
        private void SetTopTransformPosition()
        {
            var imageTransformationSetting = new ImageTransformationSetting
            {
                anchorMinX = MID_ANCHOR_VALUE,
                anchorMaxX = MID_ANCHOR_VALUE,
                anchorMinY = MAX_ANCHOR_VALUE,
                anchotMaxY = MAX_ANCHOR_VALUE,
                pivotX = MID_PIVOT_VALUE,
                pivotY = MAX_PIVOT_VALUE
            };
            watermarkRawImage.SetNativeSize();
            SetTextureTransformPosition(imageTransformationSetting);
        }

        /// <summary>
        /// Anchor at the bottom middle with pivot Y 0, so the image rises from the bottom edge.
        /// </summary>
        private void SetBottomTransformPosition()
        {
            var imageTransformationSetting = new ImageTransformationSetting
            {
                anchorMinX = MID_ANCHOR_VALUE,
                anchorMaxX = MID_ANCHOR_VALUE,
                anchorMinY = MIN_ANCHOR_VALUE,
                anchotMaxY = MIN_ANCHOR_VALUE,
                pivotX = MID_PIVOT_VALUE,
                pivotY = MIN_PIVOT_VALUE
            };
            watermarkRawImage.SetNativeSize();
            SetTextureTransformPosition(imageTransformationSetting);
        }

        /// <summary>
        /// Anchor at the left middle with pivot X 0, so the image extends rightward from the left
        /// edge.
        /// </summary>
        private void SetLeftTransformPosition()
        {
            var imageTransformationSetting = new ImageTransformationSetting
            {
                anchorMinX = MIN_ANCHOR_VALUE,
                anchorMaxX = MIN_ANCHOR_VALUE,
                anchorMinY = MID_ANCHOR_VALUE,
                anchotMaxY = MID_ANCHOR_VALUE,
                pivotX = MIN_PIVOT_VALUE,
                pivotY = MID_PIVOT_VALUE
            };
            watermarkRawImage.SetNativeSize();
            SetTextureTransformPosition(imageTransformationSetting);
        }

        /// <summary>
        /// Anchor at the right middle with pivot X 1, so the image extends leftward from the right
        /// edge.
        /// </summary>
        private void SetRightTransformPosition()
        {
            var imageTransformationSetting = new ImageTransformationSetting
            {
                anchorMinX = MAX_ANCHOR_VALUE,
                anchorMaxX = MAX_ANCHOR_VALUE,
                anchorMinY = MID_ANCHOR_VALUE,
                anchotMaxY = MID_ANCHOR_VALUE,
                pivotX = MAX_PIVOT_VALUE,
                pivotY = MID_PIVOT_VALUE
            };
            watermarkRawImage.SetNativeSize();
            SetTextureTransformPosition(imageTransformationSetting);
        }

        /// <summary>
        /// Top-left corner: anchor (0,1) and pivot (0,1) line up the image's top-left corner with
        /// the parent's.
        /// </summary>
        private void SetTopLeftTransformPosition()
        {
            var imageTransformationSetting = new ImageTransformationSetting
            {
                anchorMinX = MIN_ANCHOR_VALUE,
                anchorMaxX = MIN_ANCHOR_VALUE,
                anchorMinY = MAX_ANCHOR_VALUE,
                anchotMaxY = MAX_ANCHOR_VALUE,
                pivotX = MIN_PIVOT_VALUE,
                pivotY = MAX_PIVOT_VALUE
            };
            watermarkRawImage.SetNativeSize();
            SetTextureTransformPosition(imageTransformationSetting);
        }

        /// <summary>
        /// Top-right corner: anchor and pivot (1,1).
        /// </summary>
        private void SetTopRightTransformPosition()
        {
            var imageTransformationSetting = new ImageTransformationSetting
            {
                anchorMinX = MAX_ANCHOR_VALUE,
                anchorMaxX = MAX_ANCHOR_VALUE,
                anchorMinY = MAX_ANCHOR_VALUE,
                anchotMaxY = MAX_ANCHOR_VALUE,
                pivotX = MAX_PIVOT_VALUE,
                pivotY = MAX_PIVOT_VALUE
            };
            watermarkRawImage.SetNativeSize();
            SetTextureTransformPosition(imageTransformationSetting);
        }

        /// <summary>
        /// Bottom-left corner: anchor and pivot (0,0).
        /// </summary>
        private void SetBottomLeftTransformPosition()
        {
            var imageTransformationSetting = new ImageTransformationSetting
            {
                anchorMinX = MIN_ANCHOR_VALUE,
                anchorMaxX = MIN_ANCHOR_VALUE,
                anchorMinY = MIN_ANCHOR_VALUE,
                anchotMaxY = MIN_ANCHOR_VALUE,
                pivotX = MIN_PIVOT_VALUE,
                pivotY = MIN_PIVOT_VALUE
            };
            watermarkRawImage.SetNativeSize();
            watermarkRawImage.SetNativeSize();
            SetTextureTransformPosition(imageTransformationSetting);
        }

        /// <summary>
        /// Bottom-right corner: anchor and pivot (1,0).
        /// </summary>
        private void SetBottomRightTransformPosition()
        {
            var imageTransformationSetting = new ImageTransformationSetting
            {
                anchorMinX = MAX_ANCHOR_VALUE,
                anchorMaxX = MAX_ANCHOR_VALUE,
                anchorMinY = MIN_ANCHOR_VALUE,
                anchotMaxY = MIN_ANCHOR_VALUE,
                pivotX = MAX_PIVOT_VALUE,
                pivotY = MIN_PIVOT_VALUE
            };
            watermarkRawImage.SetNativeSize();
            SetTextureTransformPosition(imageTransformationSetting);
        }

        /// <summary>
        /// Sets only anchors and pivot and leaves size and offsets to the caller. That is why Fit
        /// and Fill set offsets after calling this, and why the positional modes call
        /// SetNativeSize.
        /// </summary>
        private void SetTextureTransformPosition(ImageTransformationSetting transformationSettings)
        {
            watermarkImageRectTransform.anchorMin =
                new Vector2(transformationSettings.anchorMinX, transformationSettings.anchorMinY);
            watermarkImageRectTransform.anchorMax =
                new Vector2(transformationSettings.anchorMaxX, transformationSettings.anchotMaxY);
            watermarkImageRectTransform.pivot = new Vector2(transformationSettings.pivotX,
                transformationSettings.pivotY);
        }

        /// <summary>
        /// The mask is the project texture's pixel size, read only here in Start.
        /// </summary>
        private void InitWatermarkMaskRectSizes()
        {
            var projectTexture = ProjectManager.Instance.GetProjectTexture();
            watermarkMaskSize = new Vector2(projectTexture.width, projectTexture.height);
        }
    }
}
