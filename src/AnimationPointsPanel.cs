/*
 * Settings panel for animation points, with toggles for adding, deleting, custom paths, corner
 * offset and click-and-drag, a slider for generating points, and labels that follow the toggles.
 * Awake publishes the instance and hides the panel, so Start, which logs any missing reference,
 * runs only when the panel is first shown. The slider records one undo step per drag, from the
 * value at drag start to the value at drag end. Each toggle undo and redo method inverts its
 * toggle.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(CursorHelper))]
public class AnimationPointsPanel : MonoBehaviour
{
    #region Serialize fields

    // * Toggles
    [Header("Toggles")]
    [SerializeField] private Toggle addPointsToggle;
    [SerializeField] private Toggle deletePointsToggle;
    [SerializeField] private Toggle customPathsToggle;
    [SerializeField] private Toggle offsetCornersToggle;
    [SerializeField] private Toggle clickAndDragToggle;

    // * Generate points
    [SerializeField] private Slider generatePointsSlider;

    // * Edit state labels
    [Header("Labels")]
    [SerializeField] private Text customPathsLabel;
    [SerializeField] private Text offsetCornersLabel;
    [SerializeField] private Text clickAndDragLabel;

    // * For resetting values
    [SerializeField] private GameObject straightenPath;
    #endregion
    #region Undo redo members
    private float generatePointsUndo;
    private float generatePointsRedo;
    private bool customPathsUndo;
    private bool customPathsRedo;
    private bool offsetCornersUndo;
    private bool offsetCornersRedo;
    private bool clickAndDragUndo;
    private bool clickAndDragRedo;

    #endregion
    #region Static members
    public static AnimationPointsPanel Instance;
    #endregion
    #region Cached getters
    
    public Toggle AddPointsToggle { get => addPointsToggle;}
    public Toggle DeletePointsToggle { get => deletePointsToggle;}
    public bool IsCustomPaths { get => customPathsToggle.isOn; }
    
    #endregion
    #region Event handlers
    private void Awake()
    {
        // * Static initialization
        Instance = this;
        gameObject.SetActive(false);
    }

    private void Start()
    {
        if (!addPointsToggle || !deletePointsToggle ||
            !generatePointsSlider || !customPathsToggle ||
            !offsetCornersToggle || !clickAndDragToggle || !straightenPath ||
            !customPathsLabel || !offsetCornersLabel || !clickAndDragLabel)
        {
            Debug.LogError(Constants.UI_NOT_INITIALIZED);
        }
    }

    #endregion

    #region CustomFunctions

    public void ShowHidePanel()
    {
        gameObject.SetActive(!gameObject.activeSelf);
    }

    public void OnAddPointsHandler()
    {
    }

    public void OnDeletePointsHandler()
    {
    }

    public void OnStartGeneratePointsHandler()
    {
        // Value at drag start; the end handler pairs it with the final value.
        this.generatePointsUndo = this.generatePointsSlider.value;
    }

    public void OnEndGeneratePointsHandler()
    {
        // Each step keeps its own start and end values, so undoing several drags goes back through each.
        float undo = this.generatePointsUndo, redo = this.generatePointsSlider.value;
        // Example: dragging from 3 to 7 records undo 3 and redo 7. Undo sets the slider to 3 and
        // redo sets it to 7.
        UndoController.Instance.Add(() => { this.generatePointsUndo = undo; GeneratePointsUndo(); }, () => { this.generatePointsRedo = redo; GeneratePointsRedo(); });
    }

    void GeneratePointsUndo()
    {
        // Keeps the current value as the redo value, which the redo closure then replaces with its
        // captured value.
        this.generatePointsRedo = generatePointsSlider.value;
        this.generatePointsSlider.value = this.generatePointsUndo;
    }

    void GeneratePointsRedo()
    {
        this.generatePointsSlider.value = this.generatePointsRedo;
    }

    public void OnCustomPathHandler()
    {
        // The straighten-path control is shown only while custom paths are on, and the broadcast
        // makes every line redraw in the matching path style.
        this.straightenPath.SetActive(customPathsToggle.isOn);
        TextHelper.ChangeTextAndColor(customPathsLabel, customPathsToggle);
        AnimationLinesController.Instance.SendPathMessage();
    }

    void CustomPathsUndo()
    {
        // Inverts the toggle rather than setting it, so undo and redo land on the right state only
        // when called in alternation.
        this.customPathsToggle.isOn = !this.customPathsToggle.isOn;
    }

    void CustomPathsRedo()
    {
        this.customPathsToggle.isOn = !this.customPathsToggle.isOn;
    }

    public void OnOffsetCornersHandler()
    {
        TextHelper.ChangeTextAndColor(offsetCornersLabel, offsetCornersToggle);
    }

    void OffsetCornersUndo()
    {
        this.offsetCornersToggle.isOn = !this.offsetCornersToggle.isOn;
    }

    void OffsetCornersRedo()
    {
        this.offsetCornersToggle.isOn = !this.offsetCornersToggle.isOn;
    }

    public void OnClickAndDragHandler()
    {
        TextHelper.ChangeTextAndColor(clickAndDragLabel, clickAndDragToggle);
    }

    void ClickAndDragUndo()
    {
        this.clickAndDragToggle.isOn = !this.clickAndDragToggle.isOn;
    }

    void ClickAndDragRedo()
    {
        this.clickAndDragToggle.isOn = !this.clickAndDragToggle.isOn;
    }

    public void OnStraightenPathHandler()
    {

    }

    void OnDestroy()
    {
        Instance = null;
    }
    #endregion
}
