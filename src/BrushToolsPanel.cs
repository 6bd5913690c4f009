/*
 * Sets up the brush size slider range and a shape dropdown listing every BrushType, tracks the
 * chosen size and shape in private fields, and shows or hides its panel through ToggleController.
 * Showing the panel also initializes the layers controller's mask painter, and choosing either the
 * mask or the eraser brush hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class BrushToolsPanel : MonoBehaviour
{
    [Header("Brush Tools")]
    [SerializeField] private Toggle brushToolsToggle;
    [SerializeField] private GameObject brushToolsPanel;

    [Header("Slider components")]
    [SerializeField] private Slider brushSizeSlider;

    [Header("Drop down components")]
    [SerializeField] private Dropdown brushShapeDropDown;

    private BrushType brushType;
    private int brushSize = Constants.DEFAULT_BRUSH_SIZE;

    public void Awake()
    {
        brushSizeSlider.minValue = Constants.MIN_BRUSH_SIZE;
        brushSizeSlider.maxValue = Constants.MAX_BRUSH_SIZE;

        brushShapeDropDown.options.Clear();

        // Options follow Enum.GetValues order, which is ascending by underlying value.
        foreach (BrushType brushType in System.Enum.GetValues(typeof(BrushType)))
        {
            brushShapeDropDown.options.Add(new Dropdown.OptionData(brushType.ToString()));
        }

        // Going through 1 before 0 makes the dropdown report a change to index 0 even when it
        // already shows 0, because the setter only notifies listeners when the value differs.
        brushShapeDropDown.value = 1;
        brushShapeDropDown.value = 0;
    }

    public void Start()
    {
        ToggleController.Instance.RegisterToggleGroupPanel(brushToolsPanel);
    }

    public void ShowHidePanel(bool state)
    {
        ToggleController.Instance.SetToggleGroupState(brushToolsPanel, state);

        if (state)
        {
            LayersController.Instance.MaskPainter.Init();
        }
    }

    public void OnMaskBrush(bool state)
    {
        if (state)
        {
            ShowHidePanel(false);
        }
    }

    public void OnEraserBrush(bool state)
    {
        if (state)
        {
            ShowHidePanel(false);
        }
    }

    public void OnBrushSizeValueChange(float value)
    {
        brushSize = Mathf.RoundToInt(value);
    }

    public void OnDropDownValueChange(int optionIndex)
    {
        // The cast assumes the enum's values run 0, 1, 2… in the same order as the options.
        brushType = (BrushType)optionIndex;
    }
}
