/*
 * Drives the export dialog: it fills dropdowns from parallel arrays and enums, sizes the output
 * from the crop when the window opens, keeps typed custom sizes in aspect, and on export validates
 * limits, asks for a save path and hands an ExportData to ExportManager. All handlers read and
 * write the shared data struct, where Width/Height is the picture size and
 * ExportWidth/ExportHeight the output frame. Store subscriptions on products 447 and 446 swap the
 * resolution list, the loop slider's maximum and the extra size limits. ShowHideWindow(true) must
 * run before sizes mean anything, since it sets exportRatio and seeds the sizes from the crop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JetBrains.Annotations;
using PicAnimate.WorkingRegion;
using Torsatra.AmemberProduct;
using Torsatra.UI;
using SFB;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Torsatra.WorkingRegion
{
	public class ExportPanel : MonoBehaviour
	{
		/// <summary>
		/// Default dropdown indices: rotation 0 is 0°, while file type 0 and codec 0 are the first
		/// listed enum values.
		/// </summary>
		private const int DEFAULT_ROTATION_DROPDOWN_VALUE = 0;

		private const int DEFAULT_FILE_TYPE_DROPDOWN_VALUE = 0;

		/// <summary>
		/// Index into fps, selecting 30 fps.
		/// </summary>
		private const int DEFAULT_FRAME_RATE_DROPDOWN_VALUE = 8;

		private const int DEFAULT_CODEC_DROPDOWN_VALUE = 0;

		private const int DEFAULT_RESOLUTION_DROPDOWN_VALUE = 0;

		/// <summary>
		/// Index of Custom, the first key in both resolution dictionaries; only this index lets the
		/// user type a width and height.
		/// </summary>
		private const int CUSTOM_RESOLUTION_DROPDOWN_VALUE = 0;

		/// <summary>
		/// HD bounds in pixels used when the window opens to fit the crop; CheckExportImageBounds
		/// writes the same numbers as literals.
		/// </summary>
		private const int HD_VIDEO_UPPER_BOUND = 1280;

		private const int HD_VIDEO_LOWER_BOUND = 720;

		/// <summary>
		/// 1280/720, that is 16:9; its inverse 0.5625 is the portrait bound in ShowHideWindow.
		/// </summary>
		private const float DEFAULT_EXPORT_RATIO = 1.7777778f;

		[SerializeField]
		private GameObject panel;

		[Header("Export Settings")]
		[Header("Width")]
		[SerializeField]
		private InputField widthInput;

		[SerializeField]
		private Image widthPxBack;

		[Header("Height")]
		[SerializeField]
		private InputField heightInput;

		[SerializeField]
		private Image heightPxBack;

		[Header("Keep Aspect Ratio")]
		[SerializeField]
		private Toggle keepAspectRatio;

		[Header("Rotation")]
		[SerializeField]
		private Dropdown rotationDropdown;

		[Header("Horizontal Flip")]
		[SerializeField]
		private Toggle horizontalFlipToggle;

		[Header("Vetical Flip")]
		[SerializeField]
		private Toggle verticalFlipToggle;

		[Header("Resolution")]
		[SerializeField]
		private Dropdown resolutionDropdown;

		[Header("File Type")]
		[SerializeField]
		private Dropdown fileTypeDropdown;

		[Header("Frame Rate")]
		[SerializeField]
		private Dropdown frameRateDropdown;

		[Header("Codec")]
		[SerializeField]
		private Dropdown codecDropdown;

		[Header("Animation Loop Duration")]
		[SerializeField]
		private Text animationLoopDurationText;

		[SerializeField]
		private Slider animationLoopDurationSlider;

		[SerializeField]
		private Text animationLoopDurationMinText;

		[SerializeField]
		private Text animationLoopDurationMaxText;

		[SerializeField]
		private GameObject hintText;

		[Header("Export")]
		[SerializeField]
		private Button exportButton;

		[SerializeField]
		private ExportFileTypes fileTypesContainer;

		/// <summary>
		/// Tints for the size inputs and their px labels, swapped by ShowHideWidthInputWarning and
		/// ShowHideHeightInputWarning.
		/// </summary>
		[Header("Colors")]
		[SerializeField]
		private Color warningColor = new Color(0.58984375f, 0.08984375f, 0.14453125f, 0.5f);

		[SerializeField]
		private Color normalColor = new Color(0.46875f, 0.46875f, 0.46875f, 0.5f);

		/// <summary>
		/// Degrees per rotation option; the dropdown is built in this order, so ExportImage reads
		/// the angle with the option index.
		/// </summary>
		private readonly int[] rotations = new int[]
		{
			0,
			90,
			-90,
			180
		};

		/// <summary>
		/// Frame rates in dropdown order; ExportImage indexes this array with the selected option,
		/// and index 8 gives 30.
		/// </summary>
		private readonly float[] fps = new float[]
		{
			10f,
			12f,
			14f,
			15f,
			23.976f,
			24f,
			25f,
			29.97f,
			30f,
			50f,
			59.94f,
			60f
		};

		/// <summary>
		/// Key is the option label and the vector the output frame in pixels; Custom's vector is
		/// never read, because the Custom branch of OnResolutionOptionChanged uses data instead.
		/// </summary>
		private readonly Dictionary<string, Vector2> videoResolutionsList = new Dictionary<string, Vector2>
		{
			{
				"Custom",
				new Vector2(720f, 720f)
			},
			{
				"Facebook Header",
				new Vector2(820f, 312f)
			},
			{
				"720p",
				new Vector2(1280f, 720f)
			},
			{
				"720p Portrait",
				new Vector2(720f, 1280f)
			},
			{
				"1080",
				new Vector2(1920f, 1080f)
			},
			{
				"1080p Portrait",
				new Vector2(1080f, 1920f)
			},
			{
				"1440p",
				new Vector2(2560f, 1440f)
			},
			{
				"1440p Portrait",
				new Vector2(1440f, 2560f)
			},
			{
				"4K",
				new Vector2(3840f, 2160f)
			},
			{
				"4K Portrait",
				new Vector2(2160f, 3840f)
			},
			{
				"720p Square",
				new Vector2(720f, 720f)
			},
			{
				"1080p Square",
				new Vector2(1080f, 1080f)
			},
			{
				"1280p Square",
				new Vector2(1280f, 1280f)
			},
			{
				"1440p Square",
				new Vector2(1440f, 1440f)
			},
			{
				"1920p Square",
				new Vector2(1920f, 1920f)
			}
		};

		/// <summary>
		/// Reduced list used while product 447 is expired, keeping only Custom, Facebook Header and
		/// the three 720 presets.
		/// </summary>
		private readonly Dictionary<string, Vector2> videoResolutionListNoAgency = new Dictionary<string, Vector2>
		{
			{
				"Custom",
				new Vector2(720f, 720f)
			},
			{
				"Facebook Header",
				new Vector2(820f, 312f)
			},
			{
				"720p",
				new Vector2(1280f, 720f)
			},
			{
				"720p Portrait",
				new Vector2(720f, 1280f)
			},
			{
				"720p Square",
				new Vector2(720f, 720f)
			}
		};

		/// <summary>
		/// List currently shown in resolutionDropdown, null until the first store value arrives;
		/// option texts double as its keys.
		/// </summary>
		private Dictionary<string, Vector2> resolutions;

		/// <summary>
		/// Hard limits on data.Width and data.Height, checked by OnExportImage whatever the
		/// subscription state.
		/// </summary>
		private const int MIN_EXPORT_SIZE = 100;

		private const int MAX_EXPORT_SIZE = 4096;

		/// <summary>
		/// Loop duration range in seconds: 2 to 300; the maximum drops to 60 while 446 is expired,
		/// and the Facebook setting raises the minimum to 20.
		/// </summary>
		private readonly float minSliderValue = 2f;

		private readonly float maxNonAgencySliderValue = 60f;

		private readonly float maxSliderValue = 300f;

		private readonly float minFacebookSliderValue = 20f;

		/// <summary>
		/// Width over height of the cropped source, set by ShowHideWindow; at 1 the keep-aspect
		/// math copies one side to the other.
		/// </summary>
		private float exportRatio = 1f;

		/// <summary>
		/// Mirrors whether product 447 is expired; when true, OnExportImage also runs
		/// CheckExportImageBounds.
		/// </summary>
		private bool agencyLimitActive;

		private ExportPanelData data;

		public void Awake()
		{
			// The slider range is set before Init, so InitDefaultData reads a loop duration
			// already inside 2 to 300.
			animationLoopDurationSlider.minValue = minSliderValue;
			animationLoopDurationSlider.maxValue = maxSliderValue;
			animationLoopDurationMinText.text = minSliderValue.ToString();
			animationLoopDurationMaxText.text = maxSliderValue.ToString();
			data = default(ExportPanelData);
			Init();
			CheckAgencySubscription();
		}

		private void OnEnable()
		{
			widthInput.enabled = true;
			heightInput.enabled = true;
		}

		private void OnDisable()
		{
			widthInput.enabled = false;
			heightInput.enabled = false;
		}

		/// <summary>
		/// InitDefaultData runs last so it sees the finished controls; it runs again each time the
		/// resolution list is rebuilt.
		/// </summary>
		private void Init()
		{
			InitRotationDropdown();
			InitFileTypeDropdown();
			InitFrameRateDropdown();
			InitResolutionsDropdown();
			InitCodecDropdown();
			InitDefaultData();
		}

		/// <summary>
		/// Tracks product 447's expiry for the panel's whole life through TakeUntilDestroy, unlike
		/// the resolution subscriptions, which end on disable.
		/// </summary>
		private void CheckAgencySubscription()
		{
			(from product in AmemberStore.Singleton.ProductAsObservable().Where((AMemberItem product) => product.KeyString.Equals("447")).TakeUntilDestroy(this)
			select product.IsExpired).Subscribe(delegate(bool value)
			{
				agencyLimitActive = value;
			});
			AmemberStore.Singleton.Touch("447");
		}

		private void InitRotationDropdown()
		{
			rotationDropdown.options.Clear();
			// Option i maps to rotations[i], which ExportImage relies on.
			for (int i = 0; i < rotations.Length; i++)
			{
				rotationDropdown.options.Add(new Dropdown.OptionData(rotations[i] + "°"));
			}
			rotationDropdown.RefreshShownValue();
			rotationDropdown.value = DEFAULT_ROTATION_DROPDOWN_VALUE;
		}

		private void InitFileTypeDropdown()
		{
			fileTypeDropdown.options.Clear();
			// Enum.GetValues yields values in ascending order, so an option index equals the
			// enum's integer value only when the values run 0, 1, 2 and so on; ExportImage matches
			// on that.
			foreach (ExportFileType fileType in Enum.GetValues(typeof(ExportFileType)))
			{
				fileTypeDropdown.options.Add(new Dropdown.OptionData(GetExportFileTypeName(fileType)));
			}
			fileTypeDropdown.RefreshShownValue();
			fileTypeDropdown.value = DEFAULT_FILE_TYPE_DROPDOWN_VALUE;
		}

		private void InitFrameRateDropdown()
		{
			frameRateDropdown.options.Clear();
			for (int i = 0; i < fps.Length; i++)
			{
				frameRateDropdown.options.Add(new Dropdown.OptionData(fps[i] + " Fps"));
			}
			frameRateDropdown.RefreshShownValue();
			frameRateDropdown.value = DEFAULT_FRAME_RATE_DROPDOWN_VALUE;
		}

		/// <summary>
		/// Both subscriptions end when the component is disabled, and because Init runs only from
		/// Awake they are not set up again on a later enable.
		/// </summary>
		private void InitResolutionsDropdown()
		{
			(from product in AmemberStore.Singleton.ProductAsObservable().TakeUntilDisable(this).Where((AMemberItem product) => product.KeyString.Equals("447"))
			select product.IsExpired).Subscribe(delegate(bool value)
			{
				// An expired 447 selects the short list; the rebuild runs only on the first value
				// or when the length changes (15 against 5 entries), so a repeated value keeps the
				// user's selection.
				Dictionary<string, Vector2> dictionary = (!value) ? videoResolutionsList : videoResolutionListNoAgency;
				if (resolutions == null || dictionary.Count != resolutions.Count)
				{
					resolutions = dictionary;
					resolutionDropdown.options.Clear();
					foreach (KeyValuePair<string, Vector2> resolution in resolutions)
					{
						resolutionDropdown.options.Add(new Dropdown.OptionData(resolution.Key));
					}
					resolutionDropdown.RefreshShownValue();
					// Returns to Custom with default data, because the old index may lie past the
					// end of the 5-entry list.
					resolutionDropdown.value = 0;
					InitDefaultData();
				}
			});
			AmemberStore.Singleton.Touch("447");
			(from product in AmemberStore.Singleton.ProductAsObservable().TakeUntilDisable(this).Where((AMemberItem product) => product.KeyString.Equals("446"))
			select product.IsExpired).Subscribe(delegate(bool value)
			{
				// An expired 446 caps the loop at 60 seconds instead of 300, and the max label
				// follows.
				animationLoopDurationSlider.maxValue = ((!value) ? maxSliderValue : maxNonAgencySliderValue);
				animationLoopDurationMaxText.text = ((!value) ? maxSliderValue.ToString() : maxNonAgencySliderValue.ToString());
			});
			AmemberStore.Singleton.Touch("446");
		}

		private void InitCodecDropdown()
		{
			codecDropdown.options.Clear();
			// Built in enum order because ExportImage casts the selected option index straight to
			// ExportCodecs.
			foreach (ExportCodecs codec in Enum.GetValues(typeof(ExportCodecs)))
			{
				codecDropdown.options.Add(new Dropdown.OptionData(codec.ToString()));
			}
			codecDropdown.RefreshShownValue();
			codecDropdown.value = DEFAULT_CODEC_DROPDOWN_VALUE;
		}

		private void InitDefaultData()
		{
			// Sizes of 100, the minimum export size, stand in until ShowHideWindow sizes from the
			// crop; keep-aspect is forced on and both flips off.
			data.LoopDuration = animationLoopDurationSlider.value;
			data.Width = 100;
			data.Height = 100;
			keepAspectRatio.isOn = true;
			horizontalFlipToggle.isOn = false;
			verticalFlipToggle.isOn = false;
		}

		/// <summary>
		/// Extra limits applied while agencyLimitActive. With keep-aspect, a landscape crop (ratio
		/// above 1) must fit 1280x720 and any other crop 720x1280; without it, width and height may
		/// not both exceed 720, and neither may exceed 1280. Failures tint the fields and throw one
		/// Exception for OnExportImage to show; a free 1000x800 fails the both-over-720 rule, while
		/// 1280x700 passes.
		/// </summary>
		private void CheckExportImageBounds()
		{
			string text = string.Empty;
			if (keepAspectRatio.isOn)
			{
				if (exportRatio > 1f)
				{
					if (data.Width > 1280)
					{
						text = text + "Width must be less or equal " + 1280 + "px\n";
						ShowHideWidthInputWarning(true);
					}
					if (data.Height > 720)
					{
						text = text + "Height must be less or equal " + 720 + "px\n";
						ShowHideHeightInputWarning(true);
					}
				}
				else
				{
					if (data.Width > 720)
					{
						ShowHideWidthInputWarning(true);
						text = text + "Width must be less or equal " + 720 + "px\n";
					}
					if (data.Height > 1280)
					{
						text = text + "Height must be less or equal " + 1280 + "px\n";
						ShowHideHeightInputWarning(true);
					}
				}
			}
			else if (data.Width > 720 && data.Height > 720)
			{
				text = text + "Width or Height must be less or equal " + 720 + "px\n";
				ShowHideWidthInputWarning(true);
				ShowHideHeightInputWarning(true);
			}
			else
			{
				if (data.Width > 1280)
				{
					text = text + "Width must be less or equal " + 1280 + "px\n";
					ShowHideWidthInputWarning(true);
				}
				if (data.Height > 1280)
				{
					text = text + "Height must be less or equal " + 1280 + "px\n";
					ShowHideHeightInputWarning(true);
				}
			}
			// Trim removes the trailing newline; an empty result means every check passed.
			text = text.Trim();
			if (!string.IsNullOrEmpty(text))
			{
				throw new Exception(text);
			}
		}

		public void OnEndEditWidth(string newValue)
		{
			// Typed sizes only count under Custom, and a preset ignores edits; text that does not
			// parse just tints the field and leaves data.Width unchanged.
			if (resolutionDropdown.value != CUSTOM_RESOLUTION_DROPDOWN_VALUE)
			{
				return;
			}
			if (int.TryParse(newValue, out int result))
			{
				ValidateExportWidth(result);
			}
			else
			{
				ShowHideWidthInputWarning(true);
			}
		}

		/// <summary>
		/// Stores the width and, with keep-aspect on, derives height = floor(width / exportRatio),
		/// so 1000 at 1.25 gives 800. The first call writes that height into its field and calls
		/// ValidateExportHeight with updateWidth false, which stops the two methods from calling
		/// each other without end and lets that second call set the export size.
		/// </summary>
		private void ValidateExportWidth(int width, bool updateHeight = true)
		{
			int height = (!keepAspectRatio.isOn) ? data.Height : Mathf.FloorToInt(width / exportRatio);
			ShowHideWidthInputWarning(false);
			data.Width = width;
			if (resolutionDropdown.value == CUSTOM_RESOLUTION_DROPDOWN_VALUE && updateHeight)
			{
				heightInput.text = height.ToString();
				ValidateExportHeight(height, false);
			}
			else if (resolutionDropdown.value == CUSTOM_RESOLUTION_DROPDOWN_VALUE)
			{
				// Odd sizes move up to the next even number, so 901 becomes 902.
				data.ExportWidth = ((width % 2 != 1) ? width : (width + 1));
				data.ExportHeight = ((height % 2 != 1) ? height : (height + 1));
			}
		}

		public void OnEndEditHeight(string newValue)
		{
			if (resolutionDropdown.value != CUSTOM_RESOLUTION_DROPDOWN_VALUE)
			{
				return;
			}
			if (int.TryParse(newValue, out int result))
			{
				ValidateExportHeight(result);
			}
			else
			{
				ShowHideHeightInputWarning(true);
			}
		}

		private void ValidateExportHeight(int height, bool updateWidth = true)
		{
			// Mirror of ValidateExportWidth: with keep-aspect on, width = floor(height *
			// exportRatio), so 800 at 1.25 gives 1000.
			int width = (!keepAspectRatio.isOn) ? data.Width : Mathf.FloorToInt(height * exportRatio);
			ShowHideHeightInputWarning(false);
			data.Height = height;
			if (resolutionDropdown.value == CUSTOM_RESOLUTION_DROPDOWN_VALUE && updateWidth)
			{
				widthInput.text = width.ToString();
				ValidateExportWidth(width, false);
			}
			else if (resolutionDropdown.value == CUSTOM_RESOLUTION_DROPDOWN_VALUE)
			{
				data.ExportWidth = ((width % 2 != 1) ? width : (width + 1));
				data.ExportHeight = ((height % 2 != 1) ? height : (height + 1));
			}
		}

		public void OnAspectRatioToggle()
		{
			// Only turning keep-aspect on recomputes: a landscape crop keeps the width and derives
			// the height, any other keeps the height and derives the width; turning it off leaves
			// both sizes as they are.
			if (keepAspectRatio.isOn)
			{
				if (exportRatio > 1f)
				{
					widthInput.text = data.Width.ToString();
					ValidateExportWidth(data.Width);
				}
				else
				{
					heightInput.text = data.Height.ToString();
					ValidateExportHeight(data.Height);
				}
			}
		}

		public void OnSliderValueChange(float newValue)
		{
			animationLoopDurationText.text = newValue + " sec";
			data.LoopDuration = animationLoopDurationSlider.value;
		}

		[UsedImplicitly]
		public void OnExportImage()
		{
			try
			{
				if (agencyLimitActive)
				{
					CheckExportImageBounds();
				}
				string errors = string.Empty;
				if (data.Width < MIN_EXPORT_SIZE)
				{
					ShowHideWidthInputWarning(true);
					errors = errors + "Width must be greater or equal " + MIN_EXPORT_SIZE + "px\n";
				}
				if (data.Width > MAX_EXPORT_SIZE)
				{
					ShowHideWidthInputWarning(true);
					errors = errors + "Width must be less or equal " + MAX_EXPORT_SIZE + "px\n";
				}
				if (data.Height < MIN_EXPORT_SIZE)
				{
					ShowHideHeightInputWarning(true);
					errors = errors + "Height must be greater or equal " + MIN_EXPORT_SIZE + "px";
				}
				if (data.Height > MAX_EXPORT_SIZE)
				{
					ShowHideHeightInputWarning(true);
					errors = errors + "Height must be less or equal " + MAX_EXPORT_SIZE + "px";
				}
				if (!string.IsNullOrEmpty(errors))
				{
					throw new Exception(errors);
				}
				ExportImage();
			}
			catch (Exception ex)
			{
				PopupMessageDialog.ConstructOneButtonDialogWindow().SetTitle("Warning").SetMessage(ex.Message).Show();
			}
		}

		/// <summary>
		/// Finds the chosen file type by matching its enum value to the dropdown index, proposes a
		/// name such as project-1920x1080 and asks for a save path. An empty path, such as one from
		/// a cancelled dialog, stops here; otherwise the panel hides and ExportManager receives the
		/// assembled settings.
		/// </summary>
		private void ExportImage()
		{
			ExportFileTypeData exportFile = fileTypesContainer.FileTypes.Find((ExportFileTypeData element) => (int)element.FileType == fileTypeDropdown.value);
			string defaultName = $"{ProjectManager.Instance.GetProjectName()}-{data.ExportWidth}x{data.ExportHeight}";
			ExtensionFilter[] extensions = new ExtensionFilter[1]
			{
				new ExtensionFilter(exportFile.DisplayName, exportFile.FileExtension)
			};
			string exportPath = StandaloneFileBrowser.SaveFilePanel("Select file for export animation", string.Empty, defaultName, extensions);
			exportPath = exportPath.Replace("file://", string.Empty);
			if (!string.IsNullOrEmpty(exportPath))
			{
				string extension = Path.GetExtension(exportPath);
				// The extension check ignores case, so clip.MP4 stays as it is for mp4, while clip
				// becomes clip.mp4.
				if (!extension.ToLower().Equals("." + exportFile.FileExtension.ToLower()))
				{
					exportPath = $"{exportPath}.{exportFile.FileExtension}";
				}
				ShowHideWindow(false);
				// Fps, rotation and codec are read by option index from the same arrays and enum
				// that built the dropdowns.
				ExportData exportData = new ExportData
				{
					Name = exportPath,
					Width = data.Width,
					ExportWidth = data.ExportWidth,
					ExportHeight = data.ExportHeight,
					Height = data.Height,
					LoopDuration = data.LoopDuration,
					FileType = exportFile.FileType,
					Codec = (ExportCodecs)codecDropdown.value,
					FpsValue = fps[frameRateDropdown.value],
					RotationValue = rotations[rotationDropdown.value],
					HorizontalFlip = horizontalFlipToggle.isOn,
					VerticalFlip = verticalFlipToggle.isOn
				};
				ExportManager.Instance.StartExport(exportData);
			}
		}

		private void ShowHideWidthInputWarning(bool isShow)
		{
			widthInput.image.color = ((!isShow) ? normalColor : warningColor);
			widthPxBack.color = ((!isShow) ? normalColor : warningColor);
		}

		private void ShowHideHeightInputWarning(bool isShow)
		{
			heightInput.image.color = ((!isShow) ? normalColor : warningColor);
			heightPxBack.color = ((!isShow) ? normalColor : warningColor);
		}

		/// <summary>
		/// Falls back to the enum name when the container has no entry for the type or that entry's
		/// display name is empty.
		/// </summary>
		private string GetExportFileTypeName(ExportFileType exportFileType)
		{
			string result = exportFileType.ToString();
			ExportFileTypeData exportFileTypeData = fileTypesContainer.FileTypes.Find((ExportFileTypeData element) => element.FileType == exportFileType);
			if (exportFileTypeData != null && !string.IsNullOrEmpty(exportFileTypeData.DisplayName))
			{
				result = exportFileTypeData.DisplayName;
			}
			return result;
		}

		/// <summary>
		/// Opening the panel measures the crop of the original texture in pixels and fits it to HD:
		/// ratios between 9:16 and 16:9 get a 720 px short side, wider crops a 1280 px width, and
		/// the rest a 1280 px height. For example, 1000x800 (1.25) becomes 900x720, 2000x500 (4)
		/// becomes 1280x320, and 500x2000 (0.25) becomes 320x1280.
		/// </summary>
		public void ShowHideWindow(bool isShow)
		{
			panel.SetActive(isShow);
			if (!isShow)
			{
				return;
			}
			Rect uvRect = CropMasking.Instance.UVRect;
			float width = Mathf.RoundToInt(uvRect.width * LayersController.Instance.OriginalTexture.width);
			float height = Mathf.RoundToInt(uvRect.height * LayersController.Instance.OriginalTexture.height);
			// Both scales divide by the same bound, so comparing them only asks whether the crop
			// is wider than it is tall.
			float widthScale = width / HD_VIDEO_UPPER_BOUND;
			float heightScale = height / HD_VIDEO_UPPER_BOUND;
			exportRatio = width / height;
			if (exportRatio < DEFAULT_EXPORT_RATIO && exportRatio > 0.5625f)
			{
				if (widthScale > heightScale)
				{
					width = HD_VIDEO_LOWER_BOUND * exportRatio;
					height = HD_VIDEO_LOWER_BOUND;
				}
				else
				{
					width = HD_VIDEO_LOWER_BOUND;
					height = HD_VIDEO_LOWER_BOUND / exportRatio;
				}
			}
			else if (exportRatio > DEFAULT_EXPORT_RATIO)
			{
				if (widthScale > heightScale)
				{
					width = HD_VIDEO_UPPER_BOUND;
					height = HD_VIDEO_UPPER_BOUND / exportRatio;
				}
				else
				{
					width = HD_VIDEO_UPPER_BOUND / exportRatio;
					height = HD_VIDEO_UPPER_BOUND;
				}
			}
			else if (widthScale > heightScale)
			{
				width = HD_VIDEO_UPPER_BOUND;
				height = HD_VIDEO_UPPER_BOUND / exportRatio;
			}
			else
			{
				width = HD_VIDEO_UPPER_BOUND * exportRatio;
				height = HD_VIDEO_UPPER_BOUND;
			}
			// Each crop preset fills in its own fixed size. The free, original and custom crops also
			// store the computed size in data.
			switch (CropMasking.Instance.CropPreset)
			{
			case Constants.CROP_TOOL_PANEL_FREE_CROP_INDEX:
			case Constants.CROP_TOOL_PANEL_ORIGINAL_CROP_INDEX:
			case Constants.CROP_TOOL_PANEL_CUSTOM_CROP_INDEX:
				data.Width = Mathf.FloorToInt(width);
				data.Height = Mathf.FloorToInt(height);
				widthInput.text = data.Width.ToString();
				heightInput.text = data.Height.ToString();
				break;
			case Constants.CROP_TOOL_PANEL_4_3_CROP_INDEX:
				widthInput.text = Mathf.FloorToInt(width).ToString();
				heightInput.text = Mathf.FloorToInt(height).ToString();
				break;
			case Constants.CROP_TOOL_PANEL_FACEBOOK_CROP_INDEX:
				widthInput.text = "820";
				heightInput.text = "312";
				break;
			case Constants.CROP_TOOL_PANEL_720_CROP_INDEX:
				widthInput.text = "1280";
				heightInput.text = "720";
				break;
			case Constants.CROP_TOOL_PANEL_720_PORTRAIT_CROP_INDEX:
				widthInput.text = "720";
				heightInput.text = "1280";
				break;
			case Constants.CROP_TOOL_PANEL_1080_CROP_INDEX:
				widthInput.text = "1920";
				heightInput.text = "1080";
				break;
			case Constants.CROP_TOOL_PANEL_1080_PORTRAIT_CROP_INDEX:
				widthInput.text = "1080";
				heightInput.text = "1920";
				break;
			case Constants.CROP_TOOL_PANEL_4K_CROP_INDEX:
				widthInput.text = "3840";
				heightInput.text = "2160";
				break;
			case Constants.CROP_TOOL_PANEL_4K_PORTRAIT_CROP_INDEX:
				widthInput.text = "2160";
				heightInput.text = "3840";
				break;
			case Constants.CROP_TOOL_PANEL_SQUARE_720_CROP_INDEX:
				widthInput.text = "720";
				heightInput.text = "720";
				break;
			case Constants.CROP_TOOL_PANEL_SQUARE_1080_CROP_INDEX:
				widthInput.text = "1080";
				heightInput.text = "1080";
				break;
			}
			// Fires the inputs' end-edit events with the new text, then reapplies the current
			// resolution option, so a preset replaces these sizes.
			widthInput.onEndEdit.Invoke(widthInput.text);
			heightInput.onEndEdit.Invoke(heightInput.text);
			resolutionDropdown.value = resolutionDropdown.value;
			OnResolutionOptionChanged(resolutionDropdown.value);
		}

		public void OnRotationOptionChanged(int value)
		{
			data.RotationOptionIndex = value;
		}

		public void OnFileTypeOptionChanged(int value)
		{
			data.FileTypeOptionIndex = value;
		}

		public void OnFrameRateOptionChanged(int value)
		{
			data.FrameRateOptionIndex = value;
		}

		public void OnCodecOptionChanged(int value)
		{
			data.CodecOptionIndex = value;
		}

		/// <summary>
		/// Only Custom leaves the size fields and keep-aspect editable. Under Custom, odd sizes
		/// round up to even and the picture size is also the export frame.
		/// </summary>
		public void OnResolutionOptionChanged(int value)
		{
			widthInput.interactable = (value == CUSTOM_RESOLUTION_DROPDOWN_VALUE);
			heightInput.interactable = (value == CUSTOM_RESOLUTION_DROPDOWN_VALUE);
			keepAspectRatio.interactable = (value == CUSTOM_RESOLUTION_DROPDOWN_VALUE);
			if (value == CUSTOM_RESOLUTION_DROPDOWN_VALUE)
			{
				data.Width = ((data.Width % 2 != 1) ? data.Width : (data.Width + 1));
				data.Height = ((data.Height % 2 != 1) ? data.Height : (data.Height + 1));
				widthInput.text = data.Width.ToString();
				heightInput.text = data.Height.ToString();
				data.ExportWidth = data.Width;
				data.ExportHeight = data.Height;
			}
			else
			{
				ShowHideWidthInputWarning(false);
				ShowHideHeightInputWarning(false);
				// Option text is the dictionary key, because both came from the same resolutions
				// dictionary.
				string key = resolutionDropdown.options[value].text;
				widthInput.text = resolutions[key].x.ToString();
				heightInput.text = resolutions[key].y.ToString();
				OnEndEditHeight(heightInput.text);
				// The picture keeps its aspect, fitted inside the preset, which the export pads it to.
				float fit = Math.Min(resolutions[key].x / data.Width, resolutions[key].y / data.Height);
				// For example, a 900x720 picture under 1080 (1920x1080) gives min(2.13, 1.5) =
				// 1.5, so a 1350x1080 picture sits in a 1920x1080 frame.
				data.Width = Mathf.RoundToInt(data.Width * fit);
				data.Height = Mathf.RoundToInt(data.Height * fit);
				data.ExportWidth = Mathf.RoundToInt(resolutions[key].x);
				data.ExportHeight = Mathf.RoundToInt(resolutions[key].y);
			}
		}

		/// <summary>
		/// Value 1 is the position of Facebook Header in both resolution lists. Choosing it raises
		/// the loop to at least 20 seconds, pins the file type to the default and locks that
		/// dropdown; any other value restores the 2 second minimum and unlocks the dropdown but
		/// keeps the current loop length and file type.
		/// </summary>
		public void UpdateFacebookExportSettings(int value)
		{
			if (value == 1)
			{
				if (animationLoopDurationSlider.value < minFacebookSliderValue)
				{
					animationLoopDurationSlider.value = minFacebookSliderValue;
				}
				fileTypeDropdown.value = DEFAULT_FILE_TYPE_DROPDOWN_VALUE;
				fileTypeDropdown.interactable = false;
				hintText.SetActive(true);
				animationLoopDurationMinText.text = minFacebookSliderValue.ToString();
				animationLoopDurationSlider.minValue = minFacebookSliderValue;
			}
			else
			{
				animationLoopDurationMinText.text = minSliderValue.ToString();
				animationLoopDurationSlider.minValue = minSliderValue;
				fileTypeDropdown.interactable = true;
				hintText.SetActive(false);
			}
		}
	}
}
