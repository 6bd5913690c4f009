/*
 * Coordinates the menu and tool toggles. Each Set...State method is called with a toggle's new
 * state; when that state is on, it switches off the toggles and panels that should not stay open
 * with it. Other panels register their sub-panels in Start so SetFileToggleState can close them,
 * and Awake creates the list before that happens. SetPlayMode clears both toggle groups when play
 * starts, and when play is stopped from the PlayToggle object it returns to the selection tool.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using System;
using UnityEngine.EventSystems;

[Serializable]
public class TogglePanel
{
    public Toggle toggle;
    public GameObject panel;
}

public class ToggleController : MonoBehaviour
{
    [Header("Top and Bottom Menu Toggles")]
    [SerializeField]
    ToggleGroup topAndBottomMenuToggles;

    [Header("Left and Right Panel Toggles")]
    [SerializeField]
    ToggleGroup workingRegionPanelsToggles;

    [Header("Selection Tool Toggle")]
    [SerializeField]
    Toggle selectionToolToggle;

    [Header("Layers Toggle")]
    [SerializeField]
    Toggle layersToggle;

    [Header("Move Toggle")]
    [SerializeField]
    Toggle moveToggle;

    [Header("Feather Preview Panel")]
    [SerializeField]
    GameObject featherPreviewPanel;

    public static ToggleController Instance;

    /// <summary>
    /// Filled through RegisterToggleGroupPanel; the list exists only after Awake, so registration
    /// belongs in Start or later.
    /// </summary>
    List<GameObject> toggleGroupPanelsList;

    public void Awake ()
    {
        Instance = this;
        toggleGroupPanelsList = new List<GameObject> ();
    }

    public void RegisterToggleGroupPanel (GameObject panel)
    {
        toggleGroupPanelsList.Add (panel);
    }

    /// <summary>
    /// Turning a tool on clears the top and bottom menu toggles and the move toggle; turning it off
    /// does nothing.
    /// </summary>
    public void SetToggleGroupState (bool state)
    {
        if (state)
        {
            topAndBottomMenuToggles.SetAllTogglesOff ();
            if (moveToggle.isOn)
                moveToggle.isOn = false;
        }
    }

    /// <summary>
    /// Turning move on clears both toggle groups.
    /// </summary>
    public void SetMoveToggleState (bool state)
    {
        if (state)
        {
            topAndBottomMenuToggles.SetAllTogglesOff ();
            DisableAllToggles ();
        }
    }

    /// <summary>
    /// Turning on flips the panel's visibility, so a second call with true hides an open panel;
    /// false always hides it.
    /// </summary>
    public void SetToggleGroupState (GameObject panel, bool state)
    {
        if (state)
        {
            topAndBottomMenuToggles.SetAllTogglesOff ();
            panel.SetActive (!panel.activeInHierarchy);
            if (moveToggle.isOn)
                moveToggle.isOn = false;
        }
        else
        {
            panel.SetActive (false);
        }
    }

    /// <summary>
    /// Same as the panel overload of SetToggleGroupState, except the move toggle is left alone.
    /// </summary>
    public void SetZoomToggleState (GameObject zoomPanel, bool state)
    {
        if (state)
        {
            topAndBottomMenuToggles.SetAllTogglesOff ();
            zoomPanel.SetActive (!zoomPanel.activeInHierarchy);
        }
        else
        {
            zoomPanel.SetActive (false);
        }
    }

    /// <summary>
    /// Hides every registered panel plus layers, move and the feather preview, but leaves both
    /// toggle groups as they are.
    /// </summary>
    public void SetFileToggleState (bool state)
    {
        if (state)
        {
            foreach (GameObject go in toggleGroupPanelsList)
                go.SetActive (false);

            layersToggle.isOn = false;
            moveToggle.isOn = false;
            featherPreviewPanel.SetActive (false);
        }
    }

    /// <summary>
    /// Unlike the file case, this clears the left and right panel toggles instead of hiding the
    /// registered panels.
    /// </summary>
    public void SetSettingsToggleState (bool state)
    {
        if (state)
        {
            workingRegionPanelsToggles.SetAllTogglesOff ();
            layersToggle.isOn = false;
            moveToggle.isOn = false;
            featherPreviewPanel.SetActive (false);
        }
    }

    public void SetPlayMode (bool state)
    {
        if (state)
            DisableAllToggles ();
        else
        {
            // Only leaving play through the object tagged PlayToggle turns the selection tool back
            // on. The null checks cover a missing event system or no current selection.
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null && EventSystem.current.currentSelectedGameObject.tag == "PlayToggle")
            {
                selectionToolToggle.isOn = true;
                SelectionToolPanel.Instance.ShowHidePanel (false);
            }
        }
    }

    public void DisableAllToggles ()
    {
        topAndBottomMenuToggles.SetAllTogglesOff ();
        workingRegionPanelsToggles.SetAllTogglesOff ();
    }

    void OnDestroy ()
    {
        Instance = null;
    }
}
