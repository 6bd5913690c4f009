/*
 * Drives a floating preview of the feathered background texture and the blurred foreground texture
 * that LayersController produces. The two slider values live in a static FeatherData shared by
 * every instance and are mirrored into the project's featherPreviewData, which Start loads and
 * SaveUISettings writes back. OnBeginDragSlider snapshots the values when a slider drag starts.
 * OnEndDragSlider then records an undo step, saves, and rebuilds only the texture whose value
 * changed. Two toggles pick which texture the view shows, and the foreground view's backdrop takes
 * the chosen color.
 */
using Torsatra;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class FeatherPreviewPanel : MonoBehaviour {

    [Header("Feather Preview Panel")]
    [SerializeField]
    private GameObject featherPreviewPanel;
    [Header("View")]
    [SerializeField]
    private Image viewBackground;
    [SerializeField]
    private RawImage viewImage;

    [Header("Background Group")]
    [SerializeField]
    private Toggle backgroundToggle;
    [SerializeField]
    private Slider backgroundSlider;
    [Header("Foreground Group")]
    [SerializeField]
    private Toggle foregroundToggle;
    [SerializeField]
    private Slider foregroundSlider;

    // Color Group
    [Header("Foreground Color Toggles")]
    [SerializeField]
    private Toggle blackColorToggle;
    [SerializeField]
    private Toggle whiteColorToggle;
    [SerializeField]
    private Toggle grayColorToggle;

    private Color32 foregroundColor;
    /// <summary>
    /// Static, so the values are shared across instances and can be read through GetFeatherData
    /// without a panel reference.
    /// </summary>
    private static FeatherData data;
    /// <summary>
    /// Snapshot taken at drag start; it is compared against data at drag end and becomes the undo
    /// state.
    /// </summary>
    private FeatherData prevData;
    FeatherPreviewData featherPreviewData; 
    /// <summary>
    /// Write-only; keeps the shared data and the settings object in step but rebuilds no texture,
    /// which waits for OnEndDragSlider.
    /// </summary>
    public float FeatherValue {
        set {
            data.featherValue = value;
            this.featherPreviewData.backgroundSliderValue = value;
        }
    }
    public float BlurValue {
        set {
            data.blurValue = value;
            this.featherPreviewData.foregroundSliderValue = value;
        }
    }

    /// <summary>
    /// Undo and redo assign a whole FeatherData here. This pushes the values into both sliders, and
    /// a slider's value setter fires its change handler when the value differs. It then saves the
    /// settings and rebuilds both textures, since either value may have changed.
    /// </summary>
    public FeatherData Data
	{
		get => data;
		set
		{
            data = value;
			backgroundSlider.value = data.featherValue; // call invoke handler
			foregroundSlider.value = data.blurValue;
            this.SaveUISettings();
            LayersController.Instance.GenerateBackgroundTexture();
            LayersController.Instance.GenerateForegroundTexture();
        }
    }

	// Start is called before the first frame update
	public void Start() {
		// Ranges are set before Initialize applies the stored values, because a slider clamps any
		// assigned value to its current min and max.
		backgroundSlider.minValue = Constants.BACKGROUND_SLIDER_MIN_VALUE;
		backgroundSlider.maxValue = Constants.BACKGROUND_SLIDER_MAX_VALUE;
		foregroundSlider.minValue = Constants.FOREGROUND_SLIDER_MIN_VALUE;
		foregroundSlider.maxValue = Constants.FOREGROUND_SLIDER_MAX_VALUE;
        // Loads the saved slider values from the open project into the shared data, so
        // ProjectManager must already hold project data when Start runs.
        featherPreviewData = ProjectManager.Instance.Data.featherPreviewData;
        data.featherValue = this.featherPreviewData.backgroundSliderValue;
        data.blurValue = this.featherPreviewData.foregroundSliderValue;
        // The foreground backdrop starts black, the same color OnBlackColorSelect picks.
        foregroundColor = Constants.BLACK_COLOR32;
        this.Initialize();
    }

    /// <summary>
    /// Stays false until Initialize has applied the stored values; until then SaveUISettings and
    /// RegisterUndoRedo do nothing, so handlers fired by that first slider update neither save nor
    /// add an undo step.
    /// </summary>
    bool initialized = false;
    private void Initialize() {
        backgroundSlider.value = this.featherPreviewData.backgroundSliderValue;
        foregroundSlider.value = this.featherPreviewData.foregroundSliderValue;
        initialized = true;
    }


    public void ShowHidePanel(bool state)
    {
        // Showing a panel that is already visible returns early, keeping the current view.
        if (state && featherPreviewPanel.activeInHierarchy)
        {
            return;
        }
        featherPreviewPanel.SetActive(state);
        if (state)
        {
            // Showing always switches to the background view. Setting isOn fires toggle handlers
            // only when the value changes, so when the foreground toggle is already off the
            // handlers are invoked directly to refresh the view and the control states.
            if(foregroundToggle.isOn)
            {
                backgroundToggle.isOn = true;
                foregroundToggle.isOn = false;
            }
            else
            {
				backgroundToggle.onValueChanged.Invoke(true);
				foregroundToggle.onValueChanged.Invoke(false);
			}
        }
    }

    /// <summary>
    /// Turning the background toggle on rebuilds the background texture and shows it over black.
    /// Off only disables the feather slider.
    /// </summary>
    public void OnBackgroundToggle(bool state)
    {
        backgroundSlider.interactable = state;
        if (state)
        {
            LayersController.Instance.GenerateBackgroundTexture();
            viewBackground.color = Constants.BLACK_COLOR32;
            viewImage.texture = LayersController.Instance.BgTexture;
        }
    }
    /// <summary>
    /// Turning the foreground toggle on rebuilds the foreground texture and shows it over the
    /// chosen foreground color. Off only disables the blur slider and the color toggles.
    /// </summary>
    public void OnForeGroundToggle(bool state)
    {
        foregroundSlider.interactable = state;
        blackColorToggle.interactable = state;
        whiteColorToggle.interactable = state;
        grayColorToggle.interactable = state;
        if (state)
        {
            LayersController.Instance.GenerateForegroundTexture();
            viewBackground.color = foregroundColor;
            viewImage.texture = LayersController.Instance.FgTexture;
        }
    }

    /// <summary>
    /// Each color selector stores the backdrop color and applies it at once only while the
    /// foreground view is shown; otherwise OnForeGroundToggle applies it the next time that view
    /// turns on.
    /// </summary>
    public void OnBlackColorSelect() {
        foregroundColor = Constants.BLACK_COLOR32;
        if (foregroundToggle.isOn)
        {
            viewBackground.color = foregroundColor;
        }
    }
    public void OnWhiteColorSelect() {
        foregroundColor = Constants.WHITE_COLOR32;
        if (foregroundToggle.isOn)
        {
            viewBackground.color = foregroundColor;
        }
    }
    public void OnGrayColorSelect() {
        foregroundColor = Constants.TRANSPARENT_GRAY;
        if (foregroundToggle.isOn)
        {
            viewBackground.color = foregroundColor;
        }
    }

    /// <summary>
    /// Moves the dragged object by the pointer's screen delta converted to world space. The screen
    /// origin and the delta are both projected onto this panel's rectangle with no camera, and
    /// their difference is the world offset; z is left unchanged.
    /// </summary>
    public void OnDragWindow(BaseEventData eventData)
    {
        PointerEventData pointerEventData = eventData as PointerEventData;
        if (pointerEventData != null)
        {
            Vector3 oldWorldPoint;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(GetComponent<RectTransform>(), Vector2.zero, null, out oldWorldPoint);
            Vector3 newWorldPoint;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(GetComponent<RectTransform>(), pointerEventData.delta, null, out newWorldPoint);
            var displacement = newWorldPoint - oldWorldPoint;
            pointerEventData.pointerDrag.transform.position += new Vector3(displacement.x, displacement.y, 0);
        }
    }
    
    public void OnBeginDragSlider(BaseEventData eventData) {
        this.prevData = data;
    }

    /// <summary>
    /// When both values differ from the snapshot, only the background is rebuilt, because the
    /// feather check comes first.
    /// </summary>
    public void OnEndDragSlider(BaseEventData eventData) {
        this.RegisterUndoRedo();
        this.SaveUISettings();
        if (prevData.featherValue != data.featherValue) {
            LayersController.Instance.GenerateBackgroundTexture();
        } else if (prevData.blurValue != data.blurValue) {
            LayersController.Instance.GenerateForegroundTexture();
        }
    }

    /// <summary>
    /// Puts the snapshot and the current values into locals for the undo and redo closures. Each
    /// closure assigns Data, so undoing runs the full setter path. Nothing is recorded before
    /// initialization.
    /// </summary>
    void RegisterUndoRedo() {
        if (this.initialized) {
            FeatherData previousData = prevData;
            FeatherData currentData = data;

            UndoController.Instance.Add(
                () => {
                    this.Data = previousData;
                },
                () => {
                    this.Data = currentData;
                }
            );
        }
    }

    /// <summary>
    /// Static accessor for the shared feather values, for callers that have no panel reference.
    /// </summary>
    public static FeatherData GetFeatherData() {
        if (object.Equals(data, null)) {
            data.featherValue = 0;
            data.featherValue = 0;
        }
        return data;
    }

    /// <summary>
    /// Reads the values back from the sliders rather than from data, then stores the settings
    /// object on the project data.
    /// </summary>
    private void SaveUISettings() {
        if (this.initialized) {
            this.featherPreviewData.backgroundSliderValue = this.backgroundSlider.value;
            this.featherPreviewData.foregroundSliderValue = this.foregroundSlider.value;
            ProjectManager.Instance.Data.featherPreviewData = this.featherPreviewData;
        }
    }
}
