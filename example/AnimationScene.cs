// The animation's panels in the working region: the point options (the panel's toggle, the add and
// delete tools, custom paths, click-and-drag) and the animation properties (preset, mode, easing,
// seconds, reverse behind product "446", preview FPS).
using Torsatra.WorkingRegion;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void BuildAnimation(GameObject editor)
    {
        var properties = Child(editor, "AnimationProperties").AddComponent<AnimationProperties>();
        Get<Toggle>(properties, "animationPropertiesToggle").onValueChanged.AddPersistentListener(properties.ShowHidePanel);
        Get<GameObject>(properties, "animationPropertiesPanel").SetActive(false);
        // The options sit in the panel, the reverse toggle and the easing list each in the group that the mode shows and hides.
        Into(Get<GameObject>(properties, "animationPropertiesPanel"), properties, "fpsDropDown", "currentSecondsLabel", "secondsSlider", "minSecondsLabel",
            "maxSecondsLabel", "reverseAnimationGroup", "preset", "mode", "easing");
        Into(Get<GameObject>(properties, "reverseAnimationGroup"), properties, "reverseAnimationToggle");
        Into(Get<GameObject>(properties, "easing"), properties, "easingDropDown");
        // The dropdowns list their options in the order of their enums.
        foreach (var (field, names) in new[]
        {
            ("preset", new[] { "Default Roll", "Quick Loop", "Static Loop", "Slow Loop", "Advanced" }),
            ("mode", new[] { "One Way", "Ping Pong", "Looped", "Loop With Roll" }),
            ("easingDropDown", new[] { "Linear", "Sine", "Cosine" }),
            ("fpsDropDown", new[] { "3", "6", "9" }),
        })
        {
            foreach (var name in names)
            {
                Get<Dropdown>(properties, field).options.Add(new Dropdown.OptionData(name));
            }
        }
        Get<Dropdown>(properties, "preset").onValueChanged.AddPersistentListener(_ => properties.OnPresetChanged());
        Get<Dropdown>(properties, "mode").onValueChanged.AddPersistentListener(_ => properties.OnModeChanged());
        Get<Dropdown>(properties, "easingDropDown").onValueChanged.AddPersistentListener(_ => properties.OnEasingChanged());
        Get<Dropdown>(properties, "fpsDropDown").onValueChanged.AddPersistentListener(properties.OnFPSDropDownHandler);
        // The seconds slider saves as it moves; a drag is one undo step.
        var seconds = Get<Slider>(properties, "secondsSlider");
        seconds.minValue = 1;
        seconds.maxValue = 10;
        seconds.onValueChanged.AddPersistentListener(_ => properties.SecondsSliderHandler());
        Trigger(seconds.gameObject, EventTriggerType.BeginDrag, _ => properties.OnSliderStartDrag());
        Trigger(seconds.gameObject, EventTriggerType.EndDrag, _ => properties.OnSecondsSliderEndDrag());
        // The reverse toggle saves on change; its press takes the undo snapshot that its click adds
        // as the step; ReverseModeUnlock locks it without product "446".
        var reverse = Get<Toggle>(properties, "reverseAnimationToggle");
        reverse.onValueChanged.AddPersistentListener(_ => properties.ReverseAnimationToggleHandler());
        Trigger(reverse.gameObject, EventTriggerType.PointerDown, _ => properties.OnSliderStartDrag());
        Trigger(reverse.gameObject, EventTriggerType.PointerClick, _ => properties.OnReverseToggleClick());
        Replace(Get<GameObject>(properties, "reverseAnimationGroup").AddComponent<ReverseModeUnlock>(), "reverseModeToggle", reverse);

        var points = Child(editor, "AnimationPoints").AddComponent<AnimationPoints>();
        Get<Toggle>(points, "animationPointsToggle").onValueChanged.AddPersistentListener(points.ShowHidePanel);
        Get<Toggle>(points, "animationPointsToggle").onValueChanged.AddPersistentListener(points.UpdateToggleState);
        Get<GameObject>(points, "animationPointsPanel").SetActive(false);
        Into(Get<GameObject>(points, "animationPointsPanel"), points, "addPointsToggle", "deletePointsToggle", "customPathsToggle", "clickAndDragToggle");
        // Adding and deleting are one tool at a time.
        OneChoice(points.AddPointsToggle, points.DeletePointsToggle);
        points.AddPointsToggle.onValueChanged.AddPersistentListener(points.OnAddPoints);
        points.DeletePointsToggle.onValueChanged.AddPersistentListener(points.OnRemovePoints);
        Get<Toggle>(points, "customPathsToggle").onValueChanged.AddPersistentListener(points.OnCustomPathHandler);
        Get<Toggle>(points, "clickAndDragToggle").onValueChanged.AddPersistentListener(points.OnClickAndDragHandler);
    }
}
