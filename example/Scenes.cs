// The host's part of the scenes: there are no scene files, so one builder per scene adds the
// project's own components to objects as the scene held them, with the names, prefabs and button
// wiring that the jobs need. Fields left null are filled by the engine stand-in.
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void BuildPixabay(GameObject canvas);

    public static void Register()
    {
        Host.RegisterScene(Constants.PROJECT_GALERY, BuildProjectsGallery);
        Host.RegisterScene(Constants.WORKING_REGION, BuildWorkingRegion);
    }

    /// <summary>Sets a serialized field, as the scene file does.</summary>
    public static T Set<T>(object target, string field, T value)
    {
        FieldInfo info = null;
        for (var type = target.GetType(); info == null; type = type.BaseType)
        {
            info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }
        info.SetValue(target, value);
        return value;
    }

    public static T Get<T>(object target, string field)
    {
        FieldInfo info = null;
        for (var type = target.GetType(); info == null; type = type.BaseType)
        {
            info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }
        return (T)info.GetValue(target);
    }

    /// <summary>Sets a field to an object the builder placed, dropping the one the engine stand-in made for it.</summary>
    public static T Replace<T>(Component target, string field, T value) where T : Object
    {
        Object.DestroyImmediate(FieldObject(target, field));
        return Set(target, field, value);
    }

    /// <summary>Moves the objects of the owner's fields into the panel that its code shows and hides with them.</summary>
    public static void Into(GameObject panel, Component owner, params string[] fields)
    {
        foreach (var field in fields)
        {
            FieldObject(owner, field).transform.SetParent(panel.transform, false);
        }
    }

    /// <summary>The toggles are one choice, a group on their panel (so after Into put them there): turning one on turns the other off.</summary>
    public static void OneChoice(Toggle first, Toggle second, bool allowSwitchOff = true)
    {
        var group = first.transform.parent.gameObject.AddComponent<ToggleGroup>();
        group.allowSwitchOff = allowSwitchOff;
        first.group = group;
        second.group = group;
    }

    /// <summary>The object a field holds: the GameObject itself, or the component's.</summary>
    private static GameObject FieldObject(Component owner, string field)
    {
        var made = Get<Object>(owner, field);
        return made as GameObject ?? ((Component)made).gameObject;
    }

    public static GameObject Child(GameObject parent, string name, bool active = true)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        child.SetActive(active);
        return child;
    }

    public static Text Label(GameObject parent, string name, string text)
    {
        var label = Child(parent, name).AddComponent<Text>();
        label.text = text;
        return label;
    }

    public static Button Button(GameObject parent, string name, UnityAction click)
    {
        var button = Child(parent, name).AddComponent<Button>();
        Label(button.gameObject, "Text", name);
        button.onClick.AddPersistentListener(click);
        return button;
    }

    /// <summary>An event trigger entry on the object (its EventTrigger added if missing).</summary>
    public static void Trigger(GameObject target, EventTriggerType id, UnityAction<BaseEventData> call) => Entry(target, id).AddPersistentListener(call);

    /// <summary>The same with a listener that takes no argument (a prefab's own method, which Instantiate rebinds into the copy).</summary>
    public static void Trigger(GameObject target, EventTriggerType id, UnityAction call) => Entry(target, id).AddPersistentListener(call);

    /// <summary>A new entry on the object's EventTrigger (added if missing): its callback.</summary>
    private static EventTrigger.TriggerEvent Entry(GameObject target, EventTriggerType id)
    {
        var trigger = target.GetComponent<EventTrigger>() ?? target.AddComponent<EventTrigger>();
        var entry = new EventTrigger.Entry { eventID = id };
        trigger.triggers.Add(entry);
        return entry.callback;
    }

    /// <summary>The create-project window of either scene: hidden, with its buttons.</summary>
    private static void CreateWindowButtons(CreateGalleryProjectWindow window)
    {
        window.gameObject.SetActive(false);
        Button(window.gameObject, "Browse", window.OnBrowseButtonClick);
        Button(window.gameObject, "Create", window.OnCreateButtonClick);
        Button(window.gameObject, "Cancel", () => window.gameObject.SetActive(false));
    }
}
