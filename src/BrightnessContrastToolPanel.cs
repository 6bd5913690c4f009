/*
 * Drives the brightness and contrast sliders and their text fields, turning each slider position
 * into a 0–1 value rounded by LerpBrightness or LerpContrast and exposed through BrightnessValue
 * and ContrastValue. Awake needs ProjectManager's loaded data: it takes the saved
 * BrightnessContrastToolData from it and pushes that record's values into the sliders.
 * AddUndoEvent writes the slider positions into that record, stores it in ProjectManager's data
 * and registers undo and redo closures with UndoController. Undo and Redo swap the held record and
 * refresh the sliders. The static Instance lives from Awake until OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;

public class BrightnessContrastToolPanel : MonoBehaviour
{
    private static BrightnessContrastToolPanel instance;

    [Header("Brightness/Contrast")]
    [SerializeField] private Toggle brightnessContrastToggle;
    [SerializeField] private GameObject brightnessContrastPanel;

    [Header("Brightness Group")]
    [SerializeField] private InputField brightnessValueText;
    [SerializeField] private Slider brightnessSlider;

    [Header("Contrast Group")]
    [SerializeField] private InputField contrastValueText;
    [SerializeField] private Slider contrastSlider;

    [Header("Preview")]
    [SerializeField] private Toggle preview;

    private Material bgMaterial;
    private Material fgMaterial;
    private Material originalLayer;

    /// <summary>
    /// Current settings record; SaveUISettings assigns this object to ProjectManager's data, and
    /// Undo and Redo replace it.
    /// </summary>
    private BrightnessContrastToolData brightnessContrastToolData;
    private BrightnessContrastToolData brightnessContrastToolDataUndo;
    private BrightnessContrastToolData brightnessContrastToolDataRedo;

    private bool initialized;
    private float brightnessValue;
    private float contrastValue;

    public static BrightnessContrastToolPanel Instance
    {
        get
        {
            return instance;
        }
    }

    public float BrightnessValue
    {
        get
        {
            return brightnessValue;
        }
        set
        {
            brightnessValue = value;
        }
    }

    public float ContrastValue
    {
        get
        {
            return contrastValue;
        }
        set
        {
            contrastValue = value;
        }
    }

    public bool IsPreview
    {
        get
        {
            return preview.isOn;
        }
    }

    private void Awake()
    {
        instance = this;

        // The materials are taken only when LayersController already exists; otherwise they stay
        // null.
        if (LayersController.Instance != null)
        {
            bgMaterial = LayersController.Instance.BGMaterial;
            fgMaterial = LayersController.Instance.FGMaterial;
            originalLayer = LayersController.Instance.OriginMaterial;
        }

        // Brightness
        brightnessSlider.minValue = Constants.BRIGHTNESS_AND_CONTRAST_PANEL_BRIGHTNESS_SLIDER_MIN_VALUE;
        brightnessSlider.maxValue = Constants.BRIGHTNESS_AND_CONTRAST_PANEL_BRIGHTNESS_SLIDER_MAX_VALUE;
        // The slider gets its default before Initialize applies the saved value, so
        // BrightnessValue starts at the mapped default, e.g. with a -100..100 range a default of 0
        // maps to 0.5.
        brightnessSlider.value = Constants.BRIGHTNESS_AND_CONTRAST_PANEL_BRIGHTNESS_SLIDER_DEFAULT_VALUE;
        BrightnessValue = LerpBrightness(Constants.BRIGHTNESS_AND_CONTRAST_PANEL_BRIGHTNESS_SLIDER_DEFAULT_VALUE);

        // Contrast
        contrastSlider.minValue = Constants.BRIGHTNESS_AND_CONTRAST_PANEL_CONTRAST_SLIDER_MIN_VALUE;
        contrastSlider.maxValue = Constants.BRIGHTNESS_AND_CONTRAST_PANEL_CONTRAST_SLIDER_MAX_VALUE;
        contrastSlider.value = Constants.BRIGHTNESS_AND_CONTRAST_PANEL_CONTRAST_SLIDER_DEFAULT_VALUE;
        ContrastValue = LerpContrast(Constants.BRIGHTNESS_AND_CONTRAST_PANEL_CONTRAST_SLIDER_DEFAULT_VALUE);

        // ProjectManager.Instance and its Data must exist by this Awake; the saved record's values
        // then override the defaults just set.
        brightnessContrastToolData = ProjectManager.Instance.Data.brightnessContrastToolData;
        Initialize();
        initialized = true;
    }

    /// <summary>
    /// The sliders are moved through Slider.value, which notifies listeners when the position
    /// changes, so any attached handler also updates the text and the mapped values.
    /// </summary>
    private void Initialize()
    {
        brightnessSlider.value = brightnessContrastToolData.brightnessValue;
        contrastSlider.value = brightnessContrastToolData.contrastValue;
    }

    /// <summary>
    /// Registration happens in Start, after every Awake has run, so ToggleController.Instance is
    /// available.
    /// </summary>
    private void Start()
    {
        ToggleController.Instance.RegisterToggleGroupPanel(brightnessContrastPanel);
    }

    /// <summary>
    /// The record being left becomes the redo target and the closure's snapshot becomes current;
    /// the sliders are refreshed and the restored record is stored back into ProjectManager's data.
    /// </summary>
    private void Undo(BrightnessContrastToolData data)
    {
        initialized = false;
        brightnessContrastToolDataRedo = brightnessContrastToolData;
        brightnessContrastToolData = data;
        Initialize();
        SaveUISettings();
        initialized = true;
    }

    /// <summary>
    /// Mirror of Undo: the record being left becomes the undo target and the newer snapshot becomes
    /// current.
    /// </summary>
    private void Redo(BrightnessContrastToolData data)
    {
        initialized = false;
        brightnessContrastToolDataUndo = brightnessContrastToolData;
        brightnessContrastToolData = data;
        Initialize();
        SaveUISettings();
        initialized = true;
    }

    /// <summary>
    /// Editor-time check that only logs an error when the preview toggle reference, which IsPreview
    /// reads, is unassigned.
    /// </summary>
    private void OnValidate()
    {
        if (!preview)
        {
            Debug.LogError(Constants.UI_NOT_INITIALIZED);
        }
    }

    public void ShowHidePanel(bool state)
    {
        ToggleController.Instance.SetToggleGroupState(brightnessContrastPanel, state);
    }

    /// <summary>
    /// Unparsable text leaves value at 0 before clamping, and out-of-range input is clamped, e.g. a
    /// typed number above the maximum is replaced by the maximum in both the slider and the field.
    /// </summary>
    public void OnBrightnessTextValueChange(string brightnessValue)
    {
        int value = 0;
        int.TryParse(brightnessValue, out value);

        value = Mathf.Clamp(value, Constants.BRIGHTNESS_AND_CONTRAST_PANEL_BRIGHTNESS_SLIDER_MIN_VALUE, Constants.BRIGHTNESS_AND_CONTRAST_PANEL_BRIGHTNESS_SLIDER_MAX_VALUE);
        brightnessSlider.value = value;
        brightnessValueText.text = value.ToString();
    }

    /// <summary>
    /// The field shows the rounded slider position while BrightnessValue takes the mapped 0–1 form;
    /// no undo step is recorded here.
    /// </summary>
    public void OnBrightnessSliderValueChange(float brightnessValue)
    {
        brightnessValueText.text = Mathf.RoundToInt(brightnessValue).ToString();
        BrightnessValue = LerpBrightness(brightnessValue);
    }

    public void OnContrastTextValueChange(string contrastValue)
    {
        int value = 0;
        int.TryParse(contrastValue, out value);

        value = Mathf.Clamp(value, Constants.BRIGHTNESS_AND_CONTRAST_PANEL_CONTRAST_SLIDER_MIN_VALUE, Constants.BRIGHTNESS_AND_CONTRAST_PANEL_CONTRAST_SLIDER_MAX_VALUE);
        contrastSlider.value = value;
        contrastValueText.text = value.ToString();
    }

    public void OnContrastSliderValueChange(float contrastValue)
    {
        contrastValueText.text = Mathf.RoundToInt(contrastValue).ToString();
        ContrastValue = LerpContrast(contrastValue);
    }

    /// <summary>
    /// The sliders return to their defaults before the mapped values are reset, and the step is
    /// recorded after both, so AddUndoEvent stores the default positions.
    /// </summary>
    public void OnResetButtonClick()
    {
        brightnessSlider.value = Constants.BRIGHTNESS_AND_CONTRAST_PANEL_BRIGHTNESS_SLIDER_DEFAULT_VALUE;
        contrastSlider.value = Constants.BRIGHTNESS_AND_CONTRAST_PANEL_CONTRAST_SLIDER_DEFAULT_VALUE;
        ResetBrightnessAndContrast();
    }

    public void OnCloseBrightnessContrastPanel()
    {
        brightnessContrastToggle.isOn = false;
    }

    private void ResetBrightnessAndContrast()
    {
        // Brightness
        BrightnessValue = LerpBrightness(Constants.BRIGHTNESS_AND_CONTRAST_PANEL_BRIGHTNESS_SLIDER_DEFAULT_VALUE);

        // Contrast
        ContrastValue = LerpContrast(Constants.BRIGHTNESS_AND_CONTRAST_PANEL_CONTRAST_SLIDER_DEFAULT_VALUE);
        AddUndoEvent();
        SaveUISettings();
    }

    // Brightness
    private float LerpBrightness(float value)
    {
        // InverseLerp clamps to 0..1, e.g. with a 0..200 range a value of 50 gives 0.25;
        // Math.Round then keeps BRIGHTNESS_AND_CONTRAST_PANEL_DIGIT decimal places.
        float result = Mathf.InverseLerp(Constants.BRIGHTNESS_AND_CONTRAST_PANEL_BRIGHTNESS_SLIDER_MIN_VALUE, Constants.BRIGHTNESS_AND_CONTRAST_PANEL_BRIGHTNESS_SLIDER_MAX_VALUE, value);
        return (float)Math.Round(result, Constants.BRIGHTNESS_AND_CONTRAST_PANEL_DIGIT);
    }

    // Contrast
    private float LerpContrast(float value)
    {
        float result = Mathf.InverseLerp(Constants.BRIGHTNESS_AND_CONTRAST_PANEL_CONTRAST_SLIDER_MIN_VALUE, Constants.BRIGHTNESS_AND_CONTRAST_PANEL_CONTRAST_SLIDER_MAX_VALUE, value);
        return (float)Math.Round(result, Constants.BRIGHTNESS_AND_CONTRAST_PANEL_DIGIT);
    }

    public void AddUndoEvent()
    {
        // Brightness Contrast
        brightnessContrastToolDataUndo = brightnessContrastToolData;
        brightnessContrastToolData.brightnessValue = brightnessSlider.value;
        brightnessContrastToolData.contrastValue = contrastSlider.value;
        brightnessContrastToolDataRedo = brightnessContrastToolData;
        SaveUISettings();
        // Locals are captured so the closures keep these two records even after the fields are
        // reassigned by a later edit, Undo or Redo.
        BrightnessContrastToolData undoData = brightnessContrastToolDataUndo;
        BrightnessContrastToolData redoData = brightnessContrastToolDataRedo;

        UndoController.Instance.Add(
                () => Undo(undoData),
                () => Redo(redoData)
            );
    }

    private void SaveUISettings()
    {
        ProjectManager.Instance.Data.brightnessContrastToolData = brightnessContrastToolData;
    }

    /// <summary>
    /// Sets the shared static hot-key flag; DisableEditMode clears it, so each enable must be
    /// paired with a disable or the flag stays set.
    /// </summary>
    public void EnableEditMode()
    {
        WorkingRegionHotKeys.IS_CAN_NOT_USE_HOT_KEYS = true;
    }

    public void DisableEditMode()
    {
        WorkingRegionHotKeys.IS_CAN_NOT_USE_HOT_KEYS = false;
    }

    private void OnDestroy()
    {
        instance = null;
    }
}
