// The text overlays in the working region: the type tool panel (its toggle, the add and remove
// buttons, the font and size lists, the colour button, the style, alignment and shadow controls),
// the texts' layer over the working image and the input text template each new text is cloned from.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void BuildText(GameObject editor)
    {
        var panel = Child(editor, "TypeToolPanel").AddComponent<TypeToolPanel>();
        Get<Toggle>(panel, "typeToolToggle").onValueChanged.AddPersistentListener(panel.ShowHidePanel);
        var body = Get<GameObject>(panel, "typeToolPanel");
        body.SetActive(false);
        Into(body, panel, "removeTextButton", "fontFamilyDropDown", "fontSizeDropDown", "fontColorImage", "styleBold", "styleItalic", "styleUpperCase",
            "aligmentLeft", "aligmentCenter", "aligmentRight", "alignmentGroup", "textShadowLabel", "textShadowSlider", "inactiveMask");
        Button(body, "AddText", panel.OnAddText);
        Get<Button>(panel, "removeTextButton").onClick.AddPersistentListener(panel.OnRemoveText);
        Get<Dropdown>(panel, "fontFamilyDropDown").onValueChanged.AddPersistentListener(panel.OnFontFalilyValueChange);
        Get<Dropdown>(panel, "fontSizeDropDown").onValueChanged.AddPersistentListener(panel.OnFontSizeValueChange);
        Get<Image>(panel, "fontColorImage").gameObject.AddComponent<Button>().onClick.AddPersistentListener(panel.OnFontColorButton);
        Trigger(Get<Toggle>(panel, "styleBold").gameObject, EventTriggerType.PointerClick, panel.OnBoldStyleToggleClick);
        Trigger(Get<Toggle>(panel, "styleItalic").gameObject, EventTriggerType.PointerClick, panel.OnItalicStyleToggleClick);
        Trigger(Get<Toggle>(panel, "styleUpperCase").gameObject, EventTriggerType.PointerClick, panel.OnUpperCaseStyleToggleClick);
        // The alignment toggles are one group, centre on.
        Get<Toggle>(panel, "aligmentCenter").isOn = true;
        foreach (var (field, click) in new (string, UnityAction<BaseEventData>)[]
        {
            ("aligmentLeft", panel.OnLeftAligmentToggleClick),
            ("aligmentCenter", panel.OnCenterAligmentToggleClick),
            ("aligmentRight", panel.OnRightAligmentToggleClick),
        })
        {
            Get<Toggle>(panel, field).group = Get<ToggleGroup>(panel, "alignmentGroup");
            Trigger(Get<Toggle>(panel, field).gameObject, EventTriggerType.PointerClick, click);
        }
        // The shadow shows live while the slider moves; one undo step a drag.
        var shadow = Get<Slider>(panel, "textShadowSlider");
        shadow.onValueChanged.AddPersistentListener(panel.OnTextShadowSlidetValueChange);
        Trigger(shadow.gameObject, EventTriggerType.BeginDrag, panel.OnSliderStartDrag);
        Trigger(shadow.gameObject, EventTriggerType.EndDrag, panel.OnSliderEndDrag);
        // The layers panel's text toggle shows once there is a text.
        Replace(panel, "textToggle", editor.GetComponentInChildren<LayersPanel>(true).TextLayerToggle.gameObject);

        // The texts lie over the working image, in its size (the export moves them to the play-mode parent).
        var editMode = Get<RectTransform>(panel, "parentForTextsInEditMode");
        var texts = Get<RectTransform>(panel, "parentForInputText");
        editMode.SetParent(editor.GetComponentInChildren<WorkingImageController>(true).transform, false);
        texts.SetParent(editMode, false);
        foreach (var rect in new[] { editMode, texts })
        {
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
        }

        // The template, an input field (its Image is the hit area) with the text and its shadow in a child.
        var template = Get<GameObject>(panel, "inputTextTemplate");
        template.name = "InputField";
        template.SetActive(false);
        template.AddComponent<Image>();
        var input = template.AddComponent<InputField>();
        var text = template.AddComponent<TextController>();
        Replace(text, "inputField", input);
        Replace(text, "rect", (RectTransform)template.transform);
        Replace(text, "shadow", Get<Text>(text, "text").gameObject.AddComponent<Shadow>());
        input.onValueChanged.AddPersistentListener(text.OnValueChanged);
        input.onEndEdit.AddPersistentListener(text.OnEndEdit);
        Trigger(template, EventTriggerType.PointerDown, text.OnPointerDown);
        Trigger(template, EventTriggerType.Drag, text.OnDrag);
        Trigger(template, EventTriggerType.EndDrag, text.OnEndDrag);
        Trigger(template, EventTriggerType.PointerClick, text.OnPointerClick);
    }
}
