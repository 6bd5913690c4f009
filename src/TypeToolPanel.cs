/*
 * Runs a text-editing panel. It keeps a list of text property records in typeToolData, clones a
 * template to show one text object per record under parentForInputText, and copies the selected
 * text's properties into the font, size, color, style, alignment and shadow controls. Each control
 * handler edits only when a text is selected, and it copies the data into prevTypeToolData before
 * the change so that RegisterUndoRedo can store the old and new states as a pair. Undo and redo
 * destroy every spawned text, rebuild the texts from a cloned snapshot, and then hand the data to
 * the project through Save.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TypeToolPanel : MonoBehaviour
{
    #region Type Tool
    /// <summary>
    /// Holds the text records shared with the project data. Start replaces this with the project's
    /// copy when one exists, and Save assigns it back to the project.
    /// </summary>
    [SerializeField]
    TypeToolData typeToolData = new TypeToolData();
    [Header("Type Tool")]
    [SerializeField]
    Toggle typeToolToggle;
    [SerializeField]
    GameObject typeToolPanel;
    #endregion

    #region Remove Text Button
    [Header("Remove Text Button")]
    [SerializeField]
    Button removeTextButton;
    #endregion

    #region Font Family
    [Header("Font Family")]
    [SerializeField]
    Dropdown fontFamilyDropDown;
    #endregion Font Family

    #region Font Size
    [Header("Font Size")]
    [SerializeField]
    Dropdown fontSizeDropDown;
    #endregion

    #region Font Color
    [SerializeField]
    Image fontColorImage;
    #endregion

    #region Style
    [Header("Style")]
    [SerializeField]
    Toggle styleBold;
    [SerializeField]
    Toggle styleItalic;
    [SerializeField]
    Toggle styleUpperCase;
    #endregion

    #region Aligment
    [Header("Aligment")]
    [SerializeField]
    Toggle aligmentLeft;
    [SerializeField]
    Toggle aligmentCenter;
    [SerializeField]
    Toggle aligmentRight;
    [SerializeField]
    ToggleGroup alignmentGroup;

    #endregion

    #region Text Shadow
    [Header("Text Shadow")]
    [SerializeField]
    Text textShadowLabel;
    [SerializeField]
    Slider textShadowSlider;
    #endregion

    #region Input Text
    [SerializeField]
    RectTransform parentForInputText;
    [SerializeField]
    GameObject inputTextTemplate;
    [SerializeField]
    RectTransform rectTransformOfInputTextTemplate;
    #endregion

    #region Color Picker
    [SerializeField]
    ColorPickerController colorPickerController;
    #endregion

    #region Scroll View
    [SerializeField]
    RectTransform parentForTextsInPlayMode;
    [SerializeField]
    RectTransform parentForTextsInEditMode;
    #endregion Scroll View

    /// <summary>
    /// Awake sets this and OnDestroy clears it; other code reaches the panel through it.
    /// </summary>
    public static TypeToolPanel Instance;

    TextController selectedText;

    [SerializeField]
    GameObject textToggle;
    [SerializeField]
    GameObject inactiveMask;

    public TypeToolData TypeToolData
    {
        get
        {
            return typeToolData;
        }
    }
    /// <summary>
    /// Setting this property shows the inactive mask whenever the value is null, so clearing the
    /// selection also covers the controls. Writing the field directly would skip the mask.
    /// </summary>
    public TextController SelectedText
    {
        get
        {
            return selectedText;
        }
        set
        {
            inactiveMask.SetActive(value == null);
            selectedText = value;
        }
    }

    public GameObject Panel
    {
        get
        {
            return typeToolPanel;
        }
    }

    public RectTransform ParentForInputText
    {
        get
        {
            return parentForInputText;
        }
        set
        {
            parentForInputText = value;
        }
    }

    /// <summary>
    /// Builds the properties for a new text from the current controls, using a fixed text, font
    /// name, upper-center alignment and an anchor of (0.5, 0.5). fontSize holds the dropdown index,
    /// not a pixel value, because UpdateTypeToolPanelInfo writes it straight back into the
    /// dropdown.
    /// </summary>
    TextProperties CurrentTextProprties
    {
        get
        {
            return new TextProperties()
            {
                text = "Text",
                fontName = "Open Sans",
                fontSize = fontSizeDropDown.value,
                isBold = styleBold.isOn,
                isItalic = styleItalic.isOn,
                isUpperCaseAndBold = styleUpperCase.isOn,
                alignment = TextAnchor.UpperCenter,
                shadow = textShadowSlider.value,
                textColor = fontColorImage.color,
                anchoredPosition = new Vector2(0.5f, 0.5f)
            };
        }
    }

    /// <summary>
    /// When this is false, RegisterUndoRedo records nothing. AddTextFromSaves clears it while
    /// rebuilding texts, so loading saves or replaying undo adds no new entries.
    /// </summary>
    private bool isCreateUndoRedo = true;

    public bool IsCreateUndoRedo
    {
        set
        {
            isCreateUndoRedo = value;
        }
    }

    public void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        ToggleController.Instance.RegisterToggleGroupPanel(typeToolPanel);
        // A copy saved in the project wins over the serialized default. The null check after it
        // covers a serialized field left empty.
        if(ProjectManager.Instance.Data.typeToolData != null)
        {
            typeToolData = ProjectManager.Instance.Data.typeToolData;
        }

        if (typeToolData == null)
        {
            typeToolData = new TypeToolData();
        }

        AddTextFromSaves();

        // This first snapshot must exist before any handler calls RegisterUndoRedo, which clones
        // prevTypeToolData.
        prevTypeToolData = typeToolData.Clone() as TypeToolData;

        textShadowSlider.minValue = 0;
        textShadowSlider.maxValue = 100;
        textShadowSlider.value = 0;

        // Texts start non-interactable. ShowHidePanel later sets this to match whether the panel
        // is visible in the hierarchy.
        parentForInputText.BroadcastMessage("Interactable", false, SendMessageOptions.DontRequireReceiver);
    }

    public void ShowHidePanel(bool state)
    {
        ToggleController.Instance.SetToggleGroupState(typeToolPanel, state);

        if (state)
        {
            // Both lists fill only the first time the panel is shown, because each method returns
            // early once its dropdown already has options.
            SetFontSizeList();
            SetFontsList();
        }
        
        // Tests the panel's real hierarchy state after the toggle controller ran, not the
        // requested state. When the panel is hidden, this clears the selection, allows hot keys
        // again, hides the remove button and closes the color picker by invoking its exit button.
        if (!typeToolPanel.activeInHierarchy)
        {
            SelectedText = null;
            WorkingRegionHotKeys.IS_CAN_NOT_USE_HOT_KEYS = false;
            removeTextButton.gameObject.SetActive(false);
            colorPickerController.ExitButton.onClick.Invoke();
        }

        parentForInputText.BroadcastMessage("Interactable", typeToolPanel.activeInHierarchy, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Copies the selected text's properties into the controls. The dropdowns are set without
    /// their change handlers; the shadow slider's handler then acts on the newly selected text.
    /// </summary>
    public void UpdateTypeToolPanelInfo(TextController textController)
    {
        SelectedText = textController;

        // The font dropdown gets the index found for the stored font name, and the size dropdown
        // gets the stored size index. Firing their handlers here would call SetFont or
        // SetFontSize, UpdateSize and RegisterUndoRedo on a text that has not changed.
        fontFamilyDropDown.SetValueWithoutNotify(FontList.Instance.GetFontIndex(SelectedText.TextProperties.fontName));
        fontSizeDropDown.SetValueWithoutNotify(SelectedText.TextProperties.fontSize);
        fontColorImage.color = SelectedText.TextProperties.textColor;

        if (colorPickerController.transform.parent.gameObject.activeInHierarchy && colorPickerController != null)
        {
            colorPickerController.SetColor(SelectedText.TextProperties.textColor);
        }

        styleBold.isOn = SelectedText.TextProperties.isBold;
        styleItalic.isOn = SelectedText.TextProperties.isItalic;
        styleUpperCase.isOn = SelectedText.TextProperties.isUpperCaseAndBold;
        textShadowSlider.value = SelectedText.TextProperties.shadow;
        textShadowLabel.text = SelectedText.TextProperties.shadow.ToString();

        // Only the three upper anchors map to toggles. For example, MiddleLeft falls to the
        // default case and switches on the center toggle.
        SetAlignment(SelectedText.TextProperties.alignment);

        textShadowSlider.value = SelectedText.TextProperties.shadow;
        textShadowLabel.text = Mathf.RoundToInt(SelectedText.TextProperties.shadow).ToString();

        removeTextButton.gameObject.SetActive(true);
    }

    void SetAlignment(TextAnchor alignment)
    {
        switch (alignment)
        {
            case TextAnchor.UpperLeft:
                aligmentLeft.isOn = true;
                break;
            case TextAnchor.UpperCenter:
                aligmentCenter.isOn = true;
                break;
            case TextAnchor.UpperRight:
                aligmentRight.isOn = true;
                break;
            default:
                aligmentCenter.isOn = true;
                break;
        }
    }

    public void OnAddText()
    {
        // The snapshot comes first so that undo returns to the state without the new text. The
        // selection is cleared before ResetPanel so that the dropdown changes find no selected
        // text and alter nothing; CurrentTextProprties then reads the reset controls.
        prevTypeToolData = typeToolData.Clone() as TypeToolData;
        SelectedText = null;
        ResetPanel();

        AddTextToTheScene(CurrentTextProprties, true);
        Save();
        RegisterUndoRedo();
    }

    private void ResetPanel()
    {
        // Puts the font, size, style, shadow and color controls back to their defaults. The
        // alignment toggles are left as they are, and CurrentTextProprties fixes alignment to
        // upper center regardless.
        fontFamilyDropDown.value = GetFontIndex("Open Sans");
        fontSizeDropDown.value = FontList.INDEX_OF_FONT_SIZE;
        styleBold.isOn = false;
        styleItalic.isOn = false;
        styleUpperCase.isOn = false;
        textShadowSlider.value = 0;
        textShadowLabel.text = "0";
        fontColorImage.color = Color.white;
    }

    public void OnRemoveText()
    {
        // Does nothing without a selection, so the remove button acts only on the text shown in
        // the panel.
        if (SelectedText != null)
        {
            prevTypeToolData = typeToolData.Clone() as TypeToolData;
            RemoveText(SelectedText);
            SelectedText = null;

            Save();

            removeTextButton.gameObject.SetActive(false);
            // Hides textToggle once the last record is removed.
            textToggle.SetActive(typeToolData.data.Count == 0 ? false : true);
            RegisterUndoRedo();
        }
    }

    private void RemoveText(TextController textController)
    {
        // Removes the record by reference, so this works only while the controller holds the same
        // TextProperties object that is stored in typeToolData.data.
        typeToolData.data.Remove(textController.TextProperties);
        Destroy(textController.gameObject);
    }

    private void RemoveAllTexts()
    {
        // Passing true includes inactive children. The template is skipped because it may sit
        // under the same parent and must survive to be cloned.
        TextController[] textControllers = parentForInputText.GetComponentsInChildren<TextController>(true);
        foreach (var item in textControllers)
        {
            if (item.gameObject != inputTextTemplate)
            {
                RemoveText(item);
            }
        }
        // Clears the list after the loop, which also drops any records that had no matching text
        // object.
        typeToolData.data.Clear();
    }

    private void AddTextFromSaves()
    {
        if (typeToolData.data != null && typeToolData.data.Count > 0)
        {
            // Turns recording off while each stored record is turned into a text, then turns it
            // back on.
            isCreateUndoRedo = false;

            foreach (var item in typeToolData.data)
            {
                AddTextToTheScene(item);
            }

            isCreateUndoRedo = true;
        }
    }

    /// <summary>
    /// Creates InputText object
    /// </summary>
    /// <param name="isNeedToBeSelected"></param>
    private void AddTextToTheScene(TextProperties txtProperties = null, bool isNeedToBeSelected = false)
    {
        // worldPositionStays is false, so the clone keeps the template's local layout under the
        // new parent. SetActive(true) then makes the clone visible.
        GameObject go = Instantiate(inputTextTemplate, parentForInputText.transform, false);
        RectTransform goRect = go.GetComponent<RectTransform>();
        go.SetActive(true);

        // The new text is selected for a moment so the calls below can reach it. The lines at the
        // end clear it again unless the text should stay selected, which also brings the mask
        // back.
        SelectedText = go.GetComponent<TextController>();

        if (txtProperties != null)
        {
            SelectedText.SetTextProperties(txtProperties);
        }

        removeTextButton.gameObject.SetActive(isNeedToBeSelected);
        textToggle.SetActive(true);

        SelectedText.SetAnchorsAndPivot(goRect, txtProperties.anchoredPosition);
        SelectedText.UpdateScale();

        if (!isNeedToBeSelected)
        {
            SelectedText = null;
        }
    }

    public void OnFontFalilyValueChange(int optionIndex)
    {
        if (SelectedText != null)
        {
            // Takes the snapshot before the change, applies the new font, then calls UpdateSize on
            // the text. The size handler below follows the same order.
            prevTypeToolData = typeToolData.Clone() as TypeToolData;
            SelectedText.SetFont(optionIndex);
            SelectedText.UpdateSize();
            RegisterUndoRedo();
        }
    }

    public void OnFontSizeValueChange(int optionIndex)
    {
        if (SelectedText != null)
        {
            prevTypeToolData = typeToolData.Clone() as TypeToolData;
            SelectedText.SetFontSize(optionIndex);
            SelectedText.UpdateSize();
            RegisterUndoRedo();
        }
    }

    #region Color
    public void OnFontColorButton()
    {
        if (SelectedText != null)
        {
            // Opens the picker's parent, sets the picker to the current color and registers
            // OnColorChange to run when the picker saves.
            colorPickerController.transform.parent.gameObject.SetActive(true);
            colorPickerController.SetColor(SelectedText.TextProperties.textColor);
            colorPickerController.AddListenerOnSave(OnColorChange);
        }
    }

    void OnColorChange(Color color)
    {
        if (SelectedText != null)
        {
            // The snapshot is taken when the color is saved, not when the picker opens, so undo
            // covers only the saved change.
            prevTypeToolData = typeToolData.Clone() as TypeToolData;
            SelectedText.UpdateColor(color);
            fontColorImage.color = color;
            RegisterUndoRedo();
        }
    }
    #endregion

    #region On State Change
    public void OnBoldStyleToggleClick(BaseEventData data)
    {
        if (SelectedText != null)
        {
            // Each style handler reads its toggle's current isOn value and applies it to the
            // selected text. The italic and uppercase handlers work the same way.
            prevTypeToolData = typeToolData.Clone() as TypeToolData;
            SelectedText.BoldStyle(styleBold.isOn);
            SelectedText.UpdateSize();
            RegisterUndoRedo();
        }
    }

    public void OnItalicStyleToggleClick(BaseEventData data)
    {
        if (SelectedText != null)
        {
            prevTypeToolData = typeToolData.Clone() as TypeToolData;
            SelectedText.ItalicStyle(styleItalic.isOn);
            SelectedText.UpdateSize();
            RegisterUndoRedo();
        }
    }

    public void OnUpperCaseStyleToggleClick(BaseEventData data)
    {
        if (SelectedText != null)
        {
            prevTypeToolData = typeToolData.Clone() as TypeToolData;
            SelectedText.UpperCase(styleUpperCase.isOn);
            SelectedText.UpdateSize();
            RegisterUndoRedo();
        }
    }

    public void OnLeftAligmentToggleClick(BaseEventData data)
    {
        // The isOn check ignores the event from the toggle being switched off. The comparison
        // against the current alignment skips the no-op undo entry that clicking the active
        // alignment would create.
        if (SelectedText != null && aligmentLeft.isOn)
        {
            if (SelectedText.TextProperties.alignment != TextAnchor.UpperLeft)
            {
                prevTypeToolData = typeToolData.Clone() as TypeToolData;
                SelectedText.TextAlignment(TextAnchor.UpperLeft);
                RegisterUndoRedo();
            }
        }
    }

    public void OnCenterAligmentToggleClick(BaseEventData data)
    {
        if (SelectedText != null && aligmentCenter.isOn)
        {
            if (SelectedText.TextProperties.alignment != TextAnchor.UpperCenter)
            {
                prevTypeToolData = typeToolData.Clone() as TypeToolData;
                SelectedText.TextAlignment(TextAnchor.UpperCenter);
                RegisterUndoRedo();
            }
        }
    }

    public void OnRightAligmentToggleClick(BaseEventData data)
    {
        if (SelectedText != null && aligmentRight.isOn)
        {
            if (SelectedText.TextProperties.alignment != TextAnchor.UpperRight)
            {
                prevTypeToolData = typeToolData.Clone() as TypeToolData;
                SelectedText.TextAlignment(TextAnchor.UpperRight);
                RegisterUndoRedo();
            }
        }
    }

    public void OnTextShadowSlidetValueChange(float value)
    {
        // Neither a snapshot nor an undo entry is made here. OnSliderStartDrag and OnSliderEndDrag
        // bracket the drag, so the whole drag becomes one undo step; a value of 37.6 shows as
        // "38".
        if (SelectedText != null)
        {
            textShadowLabel.text = Mathf.RoundToInt(value).ToString();
            SelectedText.SetShadow(value);
        }
    }
    #endregion

    #region Fonts Lists Init
    void SetFontSizeList()
    {
        if (fontSizeDropDown.options.Count == 0)
        {
            // Each label is the size value plus "px", so a size of 12 reads "12px". After filling,
            // the dropdown selects FontList.INDEX_OF_FONT_SIZE.
            for (int i = 0; i < FontList.Instance.FontSize.Count; i++)
            {
                fontSizeDropDown.options.Add(new Dropdown.OptionData(FontList.Instance.FontSize[i] + "px"));
            }

            fontSizeDropDown.value = FontList.INDEX_OF_FONT_SIZE;
            fontSizeDropDown.RefreshShownValue();
        }
    }

    void SetFontsList()
    {
        if (fontFamilyDropDown.options.Count == 0)
        {
            foreach (string fontName in FontList.Instance.ListOfFontsNames)
            {
                fontFamilyDropDown.options.Add(new Dropdown.OptionData(fontName));
            }
            fontFamilyDropDown.value = GetFontIndex("Open Sans");
            fontFamilyDropDown.RefreshShownValue();
        }
    }

    int GetFontIndex(string value)
    {
        return FontList.Instance.GetFontIndex(value);
    }
    #endregion

    //On Scroll View Mode change
    public void OnValueChanged(bool value)
    {
        // Shrinks or grows the texts by the ratio of the two parents' heights. For example, a play
        // area 540 high and an edit area 1080 high give 0.5, so the texts appear at half size in
        // play mode.
        float scaleFactor = parentForTextsInPlayMode.rect.height / parentForTextsInEditMode.rect.height;

        if (value)
        {
            parentForInputText.transform.SetParent(parentForTextsInPlayMode);
            parentForInputText.transform.localScale = Vector3.one * scaleFactor;
        }
        else
        {
            parentForInputText.transform.SetParent(parentForTextsInEditMode);
            parentForInputText.transform.localScale = Vector3.one;
        }
        
        // Resets the local position after reparenting so the container sits at the origin of its
        // new parent.
        parentForInputText.transform.localPosition = Vector3.zero;
    }

    public void Save()
    {
        ProjectManager.Instance.Data.typeToolData = typeToolData;
    }

    /// <summary>
    /// Holds the state before the pending change. Handlers refresh it before each edit, and
    /// RegisterUndoRedo pairs it with the current data.
    /// </summary>
    TypeToolData prevTypeToolData;
    internal void RegisterUndoRedo()
    {
        if (isCreateUndoRedo)
        {
            // Both states are cloned when the entry is made, so later edits cannot change them.
            // Each action clones its snapshot again, so replaying the same entry many times always
            // starts from unchanged data.
            TypeToolData dataUndo = prevTypeToolData.Clone() as TypeToolData;
            TypeToolData dataRedo = typeToolData.Clone() as TypeToolData;

            UndoController.Instance.Add(() =>
            {
                // Save hands the new typeToolData to the project data, also when it holds no text.
                RemoveAllTexts();
                typeToolData = dataUndo.Clone() as TypeToolData;
                AddTextFromSaves();
                Save();
            }, () =>
            {
                RemoveAllTexts();
                typeToolData = dataRedo.Clone() as TypeToolData;
                AddTextFromSaves();
                Save();
            });
        }
    }

    /// <summary>
    /// Lets other code take the before-snapshot ahead of an edit that it will register later.
    /// </summary>
    internal void UpdatePrevTypeToolData()
    {
        prevTypeToolData = typeToolData.Clone() as TypeToolData;
    }

    #region ScrollBar
    public void OnSliderStartDrag(BaseEventData data)
    {
        // Takes the snapshot once at the start of a slider drag, so the end-drag handler registers
        // the whole drag as one step.
        prevTypeToolData = typeToolData.Clone() as TypeToolData;
    }

    public void OnSliderEndDrag(BaseEventData data)
    {
        RegisterUndoRedo();
    }
    #endregion

    private void OnDestroy()
    {
        // Clears the static reference so it no longer points at a destroyed panel.
        Instance = null;
    }
}
