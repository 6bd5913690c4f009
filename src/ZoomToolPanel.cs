/*
 * Drives canvas zoom: a slider ranging from 50 to 1000 percent scales a target RectTransform
 * uniformly, where 100 means scale 1. A single instance is kept in a static field set in Awake and
 * cleared in OnDestroy. Panel visibility is handed to ToggleController.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZoomToolPanel : MonoBehaviour
{
    static ZoomToolPanel instance;
    const int DEFAULT_ZOOM_VALUE = 100;
    const int MIN_ZOOM_VALUE = 50;
    const int MAX_ZOOM_VALUE = 1000;
    const float SCALE_COEF = 100;

    [Header("Zoom")]
    [SerializeField] Toggle zoomToggle                  = null;
    [SerializeField] GameObject zoomPanel                = null;

    [Header("Zoom Elements")]
    [SerializeField] Slider zoomSlider                  = null;
    [SerializeField] Text zoomValueText                 = null;

    [SerializeField] RectTransform objectToZoom         = null;

    public float ZoomValue
    {
        get
        {
            return objectToZoom.transform.localScale.x;
        }
    }

    public static ZoomToolPanel Instance
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        // The first instance wins; later ones leave the static reference unchanged.
        if(instance == null) instance = this;
    }

    public void Start()
    {
        ToggleController.Instance.RegisterToggleGroupPanel(zoomPanel);
    }

    public void ShowHidePanel(bool state)
    {
        ToggleController.Instance.SetZoomToggleState(zoomPanel, state);
    }

    /// <summary>
    /// Runs in the editor when inspector values change, resetting the slider to 100% each time.
    /// </summary>
    void OnValidate()
    {
        zoomSlider.minValue = MIN_ZOOM_VALUE;
        zoomSlider.maxValue = MAX_ZOOM_VALUE;
        zoomSlider.value = SCALE_COEF;

        zoomValueText.text = zoomSlider.value.ToString() + "%";
    }

    public void OnZoomSliderValueChange(float sliderValue)
    {
        zoomValueText.text = sliderValue.ToString() + "%";

        // Converts percent to scale: a slider value of 250 gives 2.5 on all three axes.
        float scaleValue = sliderValue / SCALE_COEF;

        objectToZoom.transform.localScale = new Vector3(scaleValue, scaleValue, scaleValue);
    }

    /// <summary>
    /// Returns the slider to 100%, then closes the panel by switching the zoom toggle off.
    /// </summary>
    public void OnResetButtonClick()
    {
        zoomSlider.value = SCALE_COEF;

        OnCloseZoomPanel();
    }

    public void OnCloseZoomPanel()
    {
        zoomToggle.isOn = false;
    }

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }
}
