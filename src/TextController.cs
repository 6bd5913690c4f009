/*
 * Keeps one editable text label of the type tool in step with its serializable TextProperties
 * record. Each setter changes both the Unity Text or InputField and the record, then SaveData puts
 * the record into TypeToolPanel's shared list if it is absent and saves. Position is stored as
 * fractions of TypeToolPanel.ParentForInputText and applied by pinning both anchors there. Pointer
 * and edit callbacks block hot keys while editing, register undo steps and drop the label when it
 * is emptied.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using uCPf;

[Serializable]
public class TextController : MonoBehaviour
{
    [SerializeField] private InputField inputField;
    [SerializeField] private Text textTemplate;
    [SerializeField] private RectTransform rect;
    [SerializeField] private Text text;
    [SerializeField] private Shadow shadow;
    [SerializeField] private ContentSizeFitter contentSizeFitter;

    /// <summary>
    /// Same reference as the entry in TypeToolData.data, so setters change saved data directly. It
    /// stays null until SetTextProperties runs, and setters that touch it need that call first.
    /// </summary>
    private TextProperties textProperties;
    private RectTransform endObjectRectTransform;
    /// <summary>
    /// Set by every keystroke and cleared in OnEndEdit, so one edit session gives one undo step,
    /// not one per character.
    /// </summary>
    private bool addUndoRedo;

    private const string CARET = "InputField(Clone) Input Caret";
    private const float CARET_Y_SCALE = 0.61f;
    private const float MIN_TEXT_WIDTH = 10;

    public TextProperties TextProperties { get { return textProperties; } }

    private void Awake()
    {
        inputField.textComponent = text;
        // Drags are projected onto the plane of the input field's parent.
        endObjectRectTransform = inputField.transform.parent as RectTransform;
        WorkingImageController.OnSizeChanged += UpdateScale;
    }

    private void OnDestroy()
    {
        WorkingImageController.OnSizeChanged -= UpdateScale;
    }

    /// <summary>
    /// Each axis scale is parent size divided by original texture size. For example, a 500-wide
    /// parent over a 1000-wide texture gives an x scale of 0.5, so text sized in texture pixels
    /// shrinks with the displayed image.
    /// </summary>
    internal void UpdateScale()
    {
        RectTransform parentRectTransform = rect.parent.GetComponent<RectTransform>();
        rect.localScale = new Vector3(parentRectTransform.rect.size.x /
            LayersController.Instance.OriginalTexture.width,
            parentRectTransform.rect.size.y /LayersController.Instance.OriginalTexture.height, rect.localScale.z);
    }

    public void SetTextProperties(TextProperties properties)
    {
        textProperties = properties;

        inputField.text = properties.text;
        SetAnchorsAndPivot(rect, properties.anchoredPosition);
        text.color = properties.textColor;
        text.font = FontList.Instance.GetFontByName(properties.fontName);
        // fontSize in the record is an index into FontList.FontSize, not points; 5 gives 14.
        text.fontSize = FontList.Instance.FontSize[properties.fontSize];
        BoldAndItalic();
        text.alignment = properties.alignment;
        // Only alpha changes; the shadow keeps its RGB.
        shadow.effectColor = new Color(shadow.effectColor.r, shadow.effectColor.g, shadow.effectColor.b,
            PrepareShadowValue(properties.shadow));
        SaveData();
    }

    public void SetFontSize(int fontIndex)
    {
        text.fontSize = FontList.Instance.FontSize[fontIndex];
        textProperties.fontSize = fontIndex;
        SaveData();
    }

    public void SetFont(string fontName)
    {
        text.font = FontList.Instance.GetFontByName(fontName);
        textProperties.fontName = fontName;
        SaveData();
    }

    public void SetFont(int fontIndex)
    {
        text.font = FontList.Instance.GetFontByIndex(fontIndex);
        textProperties.fontName = text.font.name;
        SaveData();
    }

    /// <summary>
    /// Snapshots the panel's previous data before edits begin. Hot keys stay blocked until
    /// OnEndEdit lifts the block.
    /// </summary>
    public void OnPointerDown(BaseEventData eventData)
    {
        if (inputField.interactable)
        {
            TypeToolPanel.Instance.UpdatePrevTypeToolData();
            WorkingRegionHotKeys.IS_CAN_NOT_USE_HOT_KEYS = true;
        }
    }

    public void OnDrag(BaseEventData eventData)
    {
        PointerEventData pointerInfo = (PointerEventData)eventData;
        Vector2 point;
        // The projected point itself is not used; the call only gates the move on the pointer
        // reaching that plane.
        if (inputField.interactable && pointerInfo.button == PointerEventData.InputButton.Left &&
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
           endObjectRectTransform, pointerInfo.position, pointerInfo.pressEventCamera, out point))
        {
            // The label's current screen position plus this frame's pointer delta is turned into
            // UV coordinates and re-anchored there, so the label follows the pointer.
            var uv = VectorHelper.GetUV(RectTransformUtility.WorldToScreenPoint
                (pointerInfo.pressEventCamera, rect.position) + pointerInfo.delta);
            SetAnchorsAndPivot(rect, uv);
        }
    }

    public void OnEndDrag(BaseEventData eventData)
    {
        if (inputField.interactable)
        {
            // This local rect shadows the field, so this.rect is used for the label's transform.
            Rect rect = TypeToolPanel.Instance.ParentForInputText.rect;
            var sizeX = rect.width;
            var sizeY = rect.height;
            // Turns a centre-based local position into a 0 to 1 fraction. With width 800 and x of
            // -200, (-200 + 400) / 800 gives 0.25.
            textProperties.anchoredPosition = new Vector2((this.rect.localPosition.x + sizeX * 0.5f) / sizeX,
            (this.rect.localPosition.y + sizeY * 0.5f) / sizeY);
            SaveData();
            TypeToolPanel.Instance.RegisterUndoRedo();
        }
    }

    public void SetAnchorsAndPivot(RectTransform rectTransform, Vector3 uvPosition)
    {
        Rect rect = TypeToolPanel.Instance.ParentForInputText.rect;
        var sizeX = rect.width;
        var sizeY = rect.height;
        // Both anchors on the same point fix it as a fraction of the parent. Zeroing
        // anchoredPosition then puts the label's pivot exactly on that point; the pivot itself is
        // not changed.
        rectTransform.anchorMin = uvPosition;
        rectTransform.anchorMax = uvPosition;
        rectTransform.anchoredPosition = new Vector2(0, 0);
    }

    public void UpdateColor(Color color)
    {
        text.color = color;
        textProperties.textColor = color;
        SaveData();
    }

    public void OnValueChanged(string value)
    {
        addUndoRedo = true;
    }

    public void OnEndEdit(string value)
    {
        textProperties.text = value;
        SaveData();

        // The record is saved first. A label left empty or holding only whitespace is then removed
        // through the panel.
        if (inputField.text.Trim().Length == 0)
        {
            TypeToolPanel.Instance.OnRemoveText();
        }

        if (addUndoRedo)
        {
            TypeToolPanel.Instance.RegisterUndoRedo();
            addUndoRedo = false;
        }
        WorkingRegionHotKeys.IS_CAN_NOT_USE_HOT_KEYS = false;
    }

    public void OnPointerClick(BaseEventData eventData)
    {
        // The panel is refreshed only when it exists and is open.
        if (TypeToolPanel.Instance && TypeToolPanel.Instance.Panel.activeSelf)
        {
            TypeToolPanel.Instance.UpdateTypeToolPanelInfo(this);
        }
    }

    public void BoldStyle(bool isBoldStyle)
    {
        textProperties.isBold = isBoldStyle;
        BoldAndItalic();
        SaveData();
    }

    public void ItalicStyle(bool isItalicStyle)
    {
        textProperties.isItalic = isItalicStyle;
        BoldAndItalic();
        SaveData();
    }

    /// <summary>
    /// Maps the two flags onto one of four FontStyle values and keeps isBoldAndItalik in step.
    /// </summary>
    private void BoldAndItalic()
    {
        if (textProperties.isBold && textProperties.isItalic)
        {
            textProperties.isBoldAndItalik = true;
            text.fontStyle = FontStyle.BoldAndItalic;
        }
        else if (textProperties.isBold)
        {
            textProperties.isBoldAndItalik = false;
            text.fontStyle = FontStyle.Bold;
        }
        else if (textProperties.isItalic)
        {
            textProperties.isBoldAndItalik = false;
            text.fontStyle = FontStyle.Italic;
        }
        else
        {
            textProperties.isBoldAndItalik = false;
            text.fontStyle = FontStyle.Normal;
        }
    }

    public void TextAlignment(TextAnchor alignment)
    {
        textProperties.alignment = alignment;
        text.alignment = alignment;
        SaveData();
    }

    public void UpperCase(bool isUpperCase)
    {
        if (isUpperCase)
        {
            // The original text is kept so turning uppercase off restores it. Text typed while
            // uppercase was on is replaced by that copy.
            textProperties.textBeforeUpperCase = textProperties.text;
            inputField.text = inputField.text.ToUpper();
        }
        else
        {
            inputField.text = textProperties.textBeforeUpperCase;
        }

        textProperties.text = inputField.text;
        textProperties.isUpperCaseAndBold = isUpperCase;
        SaveData();
    }

    public void SetShadow(float shadowValue)
    {
        shadow.effectColor = new Color(shadow.effectColor.r, shadow.effectColor.g, shadow.effectColor.b, PrepareShadowValue(shadowValue));
        textProperties.shadow = shadowValue;
        SaveData();
    }

    /// <summary>
    /// Maps 0 to 100 onto 0 to 1 and clamps the result: 40 gives 0.4, and 150 gives 1.
    /// </summary>
    private float PrepareShadowValue(float shadowValue)
    {
        return Mathf.InverseLerp(0, 100, shadowValue);
    }

    private void SaveData()
    {
        // Contains matches the same record by reference, so each label's record is added once,
        // then the whole list is saved.
        if (!TypeToolPanel.Instance.TypeToolData.data.Contains(textProperties))
        {
            TypeToolPanel.Instance.TypeToolData.data.Add(textProperties);
        }

        TypeToolPanel.Instance.Save();
    }

    private void Interactable(bool value)
    {
        inputField.interactable = value;
        // The Image's raycast also goes off, so a locked label stops getting pointer events.
        GetComponent<Image>().raycastTarget = value;
    }

    public void UpdateSize()
    {
        // Forces the fitter to resize the label now rather than at the next layout rebuild.
        contentSizeFitter.SetLayoutHorizontal();
        contentSizeFitter.SetLayoutVertical();
    }

    private void ControlTheRaycast(bool value)
    {
        inputField.image.raycastTarget = !value;
    }
}

[Serializable]
public class TextProperties : ICloneable
{
    public string text;
    public Vector2 anchoredPosition;
    public string fontName;
    public int fontSize;
    public Color textColor;
    public bool isBold;
    public bool isItalic;
    public bool isUnderLine;
    public bool isUpperCaseAndBold;
    public bool isBoldAndItalik;
    public TextAnchor alignment;
    public float shadow;
    public string textBeforeUpperCase;

    /// <summary>
    /// MemberwiseClone copies every field. The strings stay shared but cannot change, so the copy
    /// is independent of the source.
    /// </summary>
    public object Clone()
    {
        TextProperties clone = this.MemberwiseClone() as TextProperties;
        clone.anchoredPosition = anchoredPosition;
        clone.textColor = textColor;
        clone.alignment = alignment;
        return clone;
    }
}

[Serializable]
public class TypeToolData : ICloneable
{
    /// <summary>
    /// One record for each text label, appended by TextController.SaveData.
    /// </summary>
    public List<TextProperties> data = new List<TextProperties>();

    public object Clone()
    {
        // Clones each record, so later edits to the live records leave this copy unchanged.
        TypeToolData clone = new TypeToolData();
        clone.data = new List<TextProperties>();

        foreach (var i in data)
        {
            clone.data.Add(i.Clone() as TextProperties);
        }
        return clone;
    }
}
