/*
 * Maps keyboard shortcuts to editor UI controls by reading Unity IMGUI events in OnGUI, then
 * flipping toggles, clicking buttons or moving sliders just as a user would. OnGUI gates input in
 * stages. While the shortcuts panel flag is set, only Escape or K close it. Otherwise a 0.2 s
 * cooldown since the last handled shortcut applies; undo and redo are checked next, and then the
 * static block flag stops everything else. Each handler group returns true once it consumes a
 * shortcut, which ends the chain. Every handler except the P preview toggle first turns animation
 * preview off and records the time for the cooldown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Runtime.CompilerServices;

public class WorkingRegionHotKeys : MonoBehaviour
{
    // File
    [Header("File")]
    [SerializeField] Button goToProjectButton = null;   
    [SerializeField] Button newProjectButton = null;
    [SerializeField] Button saveButton = null;
    [SerializeField] Button undoButton = null;
    [SerializeField] Button redoButton = null;

    // Selection Tool
    [Header("Selection Tool")]
    [SerializeField] Toggle selectionToolToggle = null;
    [SerializeField] Toggle selectionToolDirectSelectionToolToggle = null;
    [SerializeField] Toggle selectionToolLassoSelectionToolToggle = null;

    // Automated Mask Tool
    [Header("Automated Mask Tool")]
    [SerializeField] Toggle automatedMaskToolToggle = null;
    [SerializeField] Toggle automatedMaskToolAreaToMaskToggle = null;
    [SerializeField] Toggle automatedMaskToolAreaToAnimateToggle = null;

    // Brush Tool
    [Header("Brush Tool")]
    [SerializeField] Toggle brushToolToggle = null;
    [SerializeField] Toggle brushToolMaskBrushToggle = null;
    [SerializeField] Toggle brushToolEraserBrushToggle = null;
    [SerializeField] Slider brushSizeSlider = null;
    [SerializeField] Button maskAllButton = null;
    [SerializeField] Button unmaskAllButton = null;

    // Feather Tool
    [Header("Feather Preview")]
    [SerializeField] Toggle featherPreviewToggle = null;

    //AnimationPoints
    [Header("Animation Points")]
    [SerializeField] Toggle animationPointsToggle = null;
    [SerializeField] Toggle animationPointsAddPointsToggle = null;
    [SerializeField] Toggle animationPointsDeletePointsToggle = null;
    [SerializeField] Toggle animationPointsClickAndDragToggle = null;

    //Layers
    [Header("Layers")]
    [SerializeField] Toggle layersToggle = null;
    [SerializeField] Toggle layersImageLayerToggle = null;
    [SerializeField] Toggle layersMaskLayerToggle = null;
    [SerializeField] Toggle layersPointsLayerToggle = null;
    [SerializeField] Toggle layersMeshLayerToggle = null;
    [SerializeField] Toggle layersLinesLayerToggle = null;
    [SerializeField] Toggle layersTextLayerToggle = null;

    // Type Tool
    [Header("Text Tool")]
    [SerializeField] Toggle typeToolToggle = null;
    /// <summary>
    /// When the type toggle is already on, T reads whether this panel is active in the hierarchy to
    /// decide which value to send to the toggle's listeners.
    /// </summary>
    [SerializeField] GameObject typeToolPanel = null;

    // Hand Tool
    [Header("Hand Tool")]
    [SerializeField] Toggle handToolToggle = null;

    // Zoom
    [Header("Zoom")]
    [SerializeField] Slider zoomScroll = null;
    [SerializeField] Button resetZoomButton = null;

    //Crop
    [Header("Crop Tool")]
    [SerializeField] Toggle cropToolToggle = null;
    /// <summary>
    /// Read by the C shortcut in the same way that T reads typeToolPanel.
    /// </summary>
    [SerializeField] GameObject cropToolPanel = null;

    //ShortCuts
    [Header ("ShortCuts")]
    [SerializeField] GameObject shortcutsPanel = null;
    /// <summary>
    /// Static, so it is shared by every instance. While it is true, OnGUI handles only the keys
    /// that close the shortcuts panel. This class reads the flag but never assigns it; HelpEvents
    /// only changes the panel object's active state.
    /// </summary>
    public static bool SHORTCUTS_PANEL_ACTIVE = false;

    //Preview Animation
    [Header ("Preview")]
    [SerializeField] Toggle animationPreviewToggle;

    /// <summary>
    /// Time.time when a shortcut was last handled; OnGUI ignores further shortcuts until 0.2 s have
    /// passed. A value of 3.0 lets input through again once Time.time passes 3.2. It starts at 0,
    /// so nothing is handled during the first 0.2 s of play.
    /// </summary>
    float timeOfLastEvent;

    //To prevent hotkeys causing crash when a panel is open and mouse is near the canvas
    //A lot of UI element canno be interacted without hotkeys
    public static bool IS_CAN_NOT_USE_HOT_KEYS = false;

    /// <summary>
    /// OnGUI can run several times per frame for layout, repaint and input events. Comparisons
    /// against Event.KeyboardEvent match only key-down events, so the other passes fall through
    /// every key check.
    /// </summary>
    private void OnGUI()
    {
        // While the shortcuts panel is flagged open, no cooldown applies and the method returns
        // early, so closing the panel is the only action possible.
        if (SHORTCUTS_PANEL_ACTIVE)
        {
            Event curEvent = Event.current;
            // KeyCode.Escape.ToString() gives a key name that Unity's KeyboardEvent string format
            // accepts. Event.Equals also compares modifiers, so plain K matches only when no
            // modifier is held.
            if (curEvent.Equals(Event.KeyboardEvent(KeyCode.Escape.ToString())) || curEvent.Equals(Event.KeyboardEvent("K")))
            {
                shortcutsPanel.SetActive(false);
            }
            return;
        }

        // With timeOfLastEvent at 5.0, an event at 5.1 is dropped and one at 5.25 is handled. This
        // also throttles a held key's auto-repeat to one action per 0.2 s.
        if (timeOfLastEvent + 0.2f < Time.time)
        {
            Event curEvent = Event.current;

            // Undo and redo run before the block flag check, and their result is ignored, so the
            // chain below still runs for the same event.
            UndoRedo(curEvent);

            if (IS_CAN_NOT_USE_HOT_KEYS) return;

            // Handlers are tried in this order, and the first one to return true has consumed the
            // event. Because modifiers are compared, plain letters and their Ctrl or Shift forms
            // don't collide: A reaches AutomatedMaskToolEvents, while Ctrl+A passes through to
            // BrushMaskToolEvets.
            if (FileEvents(curEvent)) return;
            if (SelectionEvents(curEvent)) return;
            if (AutomatedMaskToolEvents(curEvent)) return;
            if (BrushMaskToolEvets(curEvent)) return;
            if (AnimationPointsEvents(curEvent)) return;
            if (FeatherEvents(curEvent)) return;
            if (TextEvents(curEvent)) return;
            if (CropEvents(curEvent)) return;
            if (LayersEvents(curEvent)) return;
            if (ZoomEvents(curEvent)) return;
            if (PreviewEvents(curEvent)) return;
            if (HelpEvents(curEvent)) return;
            if (DeleteAnimationPoints(curEvent)) return;
        }
    }

    /// <summary>
    /// Shift+O, Shift+N and Ctrl+S click the go-to-project, new-project and save buttons. In
    /// Unity's key strings, '#' means Shift and '^' means Control.
    /// </summary>
    bool FileEvents(Event curEvent)
    {
        if (curEvent.Equals(Event.KeyboardEvent("#O")))
        {
            // Preview is switched off before the action, as in every handler except PreviewEvents.
            animationPreviewToggle.isOn = false;
            // Recording the time starts the 0.2 s cooldown checked in OnGUI.
            timeOfLastEvent = Time.time;
            goToProjectButton.onClick.Invoke();
            return true;
        }
        else if (curEvent.Equals(Event.KeyboardEvent("#N")))
        {
            animationPreviewToggle.isOn = false;
            timeOfLastEvent = Time.time;
            newProjectButton.onClick.Invoke();
            return true;
        }
        else if (curEvent.Equals(Event.KeyboardEvent("^S")))
        {
            animationPreviewToggle.isOn = false;
            timeOfLastEvent = Time.time;
            saveButton.onClick.Invoke();
            return true;
        }

        return false;
    }

    /// <summary>
    /// S and W turn the selection tool on and choose direct or lasso mode, clearing the other. H
    /// inverts the hand tool toggle without touching the selection tool.
    /// </summary>
    bool SelectionEvents(Event curEvent)
    {
        if (curEvent.Equals(Event.KeyboardEvent("S")))
        {
            animationPreviewToggle.isOn = false;
            timeOfLastEvent = Time.time;

            // Assigning isOn already fires onValueChanged when the value changes, so listeners
            // receive true twice here. When the tool is already on, neither happens and only the
            // mode toggles change.
            if (!selectionToolToggle.isOn)
            {
                selectionToolToggle.isOn = true;
                selectionToolToggle.onValueChanged.Invoke(true);
            }

            // The modes are set as opposites, so exactly one is on afterwards whatever the
            // previous state.
            selectionToolDirectSelectionToolToggle.isOn = true;
            selectionToolLassoSelectionToolToggle.isOn = false;

            return true;
        }

        if (curEvent.Equals(Event.KeyboardEvent("W")))
        {
            animationPreviewToggle.isOn = false;
            timeOfLastEvent = Time.time;

            if (!selectionToolToggle.isOn)
            {
                selectionToolToggle.isOn = true;
                selectionToolToggle.onValueChanged.Invoke(true);
            }

            selectionToolLassoSelectionToolToggle.isOn = true;
            selectionToolDirectSelectionToolToggle.isOn = false;

            return true;
        }

        if (curEvent.Equals(Event.KeyboardEvent("H")))
        {
            animationPreviewToggle.isOn = false;
            timeOfLastEvent = Time.time;

            handToolToggle.isOn = !handToolToggle.isOn;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Z and A turn the automated mask tool on and pick area-to-mask or area-to-animate, clearing
    /// the other. The tool toggle gets the same double notification as the selection tool.
    /// </summary>
    bool AutomatedMaskToolEvents(Event curEvent)
    {
        if (curEvent.Equals(Event.KeyboardEvent("Z")))
        {
            animationPreviewToggle.isOn = false;
            timeOfLastEvent = Time.time;

            if (!automatedMaskToolToggle.isOn)
            {
                automatedMaskToolToggle.isOn = true;
                automatedMaskToolToggle.onValueChanged.Invoke(true);
            }

            automatedMaskToolAreaToMaskToggle.isOn = true;
            automatedMaskToolAreaToAnimateToggle.isOn = false;

            return true;
        }

        if (curEvent.Equals(Event.KeyboardEvent("A")))
        {
            animationPreviewToggle.isOn = false;
            timeOfLastEvent = Time.time;

            if (!automatedMaskToolToggle.isOn)
            {
                automatedMaskToolToggle.isOn = true;
                automatedMaskToolToggle.onValueChanged.Invoke(true);
            }

            automatedMaskToolAreaToAnimateToggle.isOn = true;
            automatedMaskToolAreaToMaskToggle.isOn = false;

            return true;
        }

        return false;
    }


    /// <summary>
    /// B and E turn the brush tool on in mask or eraser mode, and X swaps the two. ',' and '.' step
    /// the size slider. Ctrl+A and Ctrl+Q click mask-all and unmask-all.
    /// </summary>
    bool BrushMaskToolEvets(Event curEvent)
    {
        if (curEvent.Equals(Event.KeyboardEvent("B")))
        {
            animationPreviewToggle.isOn = false;
            timeOfLastEvent = Time.time;

            if (!brushToolToggle.isOn)
            {
                brushToolToggle.isOn = true;
                brushToolToggle.onValueChanged.Invoke(true);
            }

            brushToolMaskBrushToggle.isOn = true;
            brushToolEraserBrushToggle.isOn = false;

            return true;
        }

        if (curEvent.Equals(Event.KeyboardEvent("E")))
        {
            animationPreviewToggle.isOn = false;
            timeOfLastEvent = Time.time;

            if (!brushToolToggle.isOn)
            {
                brushToolToggle.isOn = true;
                brushToolToggle.onValueChanged.Invoke(true);
            }

            brushToolEraserBrushToggle.isOn = true;
            brushToolMaskBrushToggle.isOn = false;

            return true;
        }

        if (curEvent.Equals(Event.KeyboardEvent("X")))
        {
            animationPreviewToggle.isOn = false;
            timeOfLastEvent = Time.time;

            if (!brushToolToggle.isOn)
            {
                brushToolToggle.isOn = true;
                brushToolToggle.onValueChanged.Invoke(true);
            }

            // If neither mode toggle is on, X only enables the tool and leaves both modes off.
            if (brushToolMaskBrushToggle.isOn)
            {
                brushToolEraserBrushToggle.isOn = true;
                brushToolMaskBrushToggle.isOn = false;
            }
            else if (brushToolEraserBrushToggle.isOn)
            {
                brushToolMaskBrushToggle.isOn = true;
                brushToolEraserBrushToggle.isOn = false;
            }

            return true;
        }

        if (curEvent.Equals(Event.KeyboardEvent(".")))
        {
            animationPreviewToggle.isOn = false;
            timeOfLastEvent = Time.time;
            // The slider clamps to its range, so at its maximum '.' changes nothing but still
            // consumes the key and restarts the cooldown.
            brushSizeSlider.value++;
            return true;
        }

        if (curEvent.Equals(Event.KeyboardEvent(",")))
        {
            animationPreviewToggle.isOn = false;
            timeOfLastEvent = Time.time;
            brushSizeSlider.value--;
            return true;
        }

        if (curEvent.Equals(Event.KeyboardEvent("^A")))
        {
            animationPreviewToggle.isOn = false;
            timeOfLastEvent = Time.time;
            maskAllButton.onClick.Invoke();
            return true;
        }

        if (curEvent.Equals(Event.KeyboardEvent("^Q")))
        {
            animationPreviewToggle.isOn = false;
            timeOfLastEvent = Time.time;
            unmaskAllButton.onClick.Invoke();
            return true;
        }

        return false;
    }


    /// <summary>
    /// O and R turn the animation points tool on in add or delete mode, clearing the other; the
    /// click-and-drag toggle is not changed.
    /// </summary>
    bool AnimationPointsEvents(Event curEvent)
    {
        if (curEvent.Equals(Event.KeyboardEvent("O")))
        {
            animationPreviewToggle.isOn = false;
            timeOfLastEvent = Time.time;

            if (!animationPointsToggle.isOn)
            {
                animationPointsToggle.isOn = true;
                animationPointsToggle.onValueChanged.Invoke(true);
            }

            animationPointsAddPointsToggle.isOn = true;
            animationPointsDeletePointsToggle.isOn = false;

            return true;
        }

        if (curEvent.Equals(Event.KeyboardEvent("R")))
        {
            animationPreviewToggle.isOn = false;
            timeOfLastEvent = Time.time;

            if (!animationPointsToggle.isOn)
            {
                animationPointsToggle.isOn = true;
                animationPointsToggle.onValueChanged.Invoke(true);
            }

            animationPointsDeletePointsToggle.isOn = true;
            animationPointsAddPointsToggle.isOn = false;

            return true;
        }

        return false;
    }


    /// <summary>
    /// V turns feather preview on. If it is already on, V instead switches the selection tool on
    /// and invokes its listeners, without changing the feather toggle here.
    /// </summary>
    bool FeatherEvents(Event curEvent)
    {
        if (curEvent.Equals(Event.KeyboardEvent("V")))
        {
            animationPreviewToggle.isOn = false;
            timeOfLastEvent = Time.time;

            if (!featherPreviewToggle.isOn)
            {
                featherPreviewToggle.isOn = true;
            } else
            {
                selectionToolToggle.isOn = true;
                selectionToolToggle.onValueChanged.Invoke(true);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// T turns the type tool toggle on. If it is already on, isOn stays true and the toggle's
    /// listeners are invoked with false while typeToolPanel is active in the hierarchy, or with
    /// true while it isn't.
    /// </summary>
    bool TextEvents(Event curEvent)
    {
        if (curEvent.Equals(Event.KeyboardEvent("T")))
        {
            animationPreviewToggle.isOn = false;
            timeOfLastEvent = Time.time;

            if (!typeToolToggle.isOn)
            {
                typeToolToggle.isOn = true;
            } else
            {
                if (typeToolPanel.activeInHierarchy)
                {
                    typeToolToggle.onValueChanged.Invoke(false);
                } else
                {
                    typeToolToggle.onValueChanged.Invoke(true);
                }
            }

            return true;
        }

        return false;
    }


    /// <summary>
    /// C follows the same pattern as T, using the crop toggle and cropToolPanel.
    /// </summary>
    bool CropEvents(Event curEvent)
    {
        if (curEvent.Equals(Event.KeyboardEvent("C")))
        {
            animationPreviewToggle.isOn = false;
            timeOfLastEvent = Time.time;

            if (!cropToolToggle.isOn)
            {
                cropToolToggle.isOn = true;
            }
            else
            {
                if (cropToolPanel.activeInHierarchy)
                {
                    cropToolToggle.onValueChanged.Invoke(false);
                }
                else
                {
                    cropToolToggle.onValueChanged.Invoke(true);
                }
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// L inverts the layers toggle. Keys 1 to 6 invert the image, mask, points, mesh, lines and
    /// text layer toggles, in that order.
    /// </summary>
    bool LayersEvents(Event curEvent)
    {
        if (curEvent.Equals(Event.KeyboardEvent("L")))
        {
            animationPreviewToggle.isOn = false;
            timeOfLastEvent = Time.time;

            layersToggle.isOn = !layersToggle.isOn;

            return true;
        }

        if (curEvent.Equals(Event.KeyboardEvent("1")))
        {
            animationPreviewToggle.isOn = false;
            timeOfLastEvent = Time.time;

            layersImageLayerToggle.isOn = !layersImageLayerToggle.isOn;

            return true;
        }

        if (curEvent.Equals(Event.KeyboardEvent("2")))
        {
            animationPreviewToggle.isOn = false;
            timeOfLastEvent = Time.time;

            layersMaskLayerToggle.isOn = !layersMaskLayerToggle.isOn;

            return true;
        }

        if (curEvent.Equals(Event.KeyboardEvent("3")))
        {
            animationPreviewToggle.isOn = false;
            timeOfLastEvent = Time.time;

            layersPointsLayerToggle.isOn = !layersPointsLayerToggle.isOn;

            return true;
        }

        if (curEvent.Equals(Event.KeyboardEvent("4")))
        {
            animationPreviewToggle.isOn = false;
            timeOfLastEvent = Time.time;

            layersMeshLayerToggle.isOn = !layersMeshLayerToggle.isOn;

            return true;
        }


        if (curEvent.Equals(Event.KeyboardEvent("5")))
        {
            animationPreviewToggle.isOn = false;
            timeOfLastEvent = Time.time;

            layersLinesLayerToggle.isOn = !layersLinesLayerToggle.isOn;

            return true;
        }


        if (curEvent.Equals(Event.KeyboardEvent("6")))
        {
            animationPreviewToggle.isOn = false;
            timeOfLastEvent = Time.time;

            layersTextLayerToggle.isOn = !layersTextLayerToggle.isOn;

            return true;
        }

        return false;
    }

    /// <summary>
    /// '[+]' and '[-]' are keypad plus and minus in Unity's key strings; each moves the zoom slider
    /// by 10, clamped to its range. Ctrl+U clicks reset zoom.
    /// </summary>
    bool ZoomEvents(Event curEvent)
    {
        if (curEvent.Equals(Event.KeyboardEvent("[+]")))
        {
            animationPreviewToggle.isOn = false;
            timeOfLastEvent = Time.time;

            zoomScroll.value += 10;

            return true;
        }

        if (curEvent.Equals(Event.KeyboardEvent("[-]")))
        {
            animationPreviewToggle.isOn = false;
            timeOfLastEvent = Time.time;

            zoomScroll.value -= 10;

            return true;
        }

        // Ctrl plus scroll wheel zooms by 10 per rounded wheel unit, and a positive delta zooms
        // out. A delta of -3 adds 30. A delta of 0.4 rounds to 0, so nothing moves, yet the event
        // is consumed and the cooldown restarts.
        if (curEvent.control && curEvent.type == EventType.ScrollWheel)
        {
            animationPreviewToggle.isOn = false;
            timeOfLastEvent = Time.time;

            float delta = curEvent.delta.y;

            if (delta > 0)
            {
                zoomScroll.value -= 10 * Mathf.RoundToInt(Mathf.Abs(delta));
            } else
            {
                zoomScroll.value += 10 * Mathf.RoundToInt(Mathf.Abs(delta));
            }

            return true;
        }

        if (curEvent.Equals(Event.KeyboardEvent("^U")))
        {
            animationPreviewToggle.isOn = false;
            timeOfLastEvent = Time.time;

            resetZoomButton.onClick.Invoke();

            return true;
        }

        return false;
    }

    /// <summary>
    /// P inverts animation preview; this is the only handler that does not force preview off first.
    /// </summary>
    bool PreviewEvents(Event curEvent)
    {
        if (curEvent.Equals(Event.KeyboardEvent("P")))
        {
            // When preview is about to turn on, the toggle is first made the EventSystem's
            // selected object.
            if (!animationPreviewToggle.isOn)
            {
                EventSystem.current.SetSelectedGameObject(animationPreviewToggle.gameObject);
            }

            timeOfLastEvent = Time.time;

            animationPreviewToggle.isOn = !animationPreviewToggle.isOn;

            return true;
        }

        return false;
    }

    /// <summary>
    /// K shows or hides the shortcuts panel based on its activeInHierarchy. If a parent is
    /// inactive, the panel reads as hidden, so K calls SetActive(true) every time.
    /// </summary>
    bool HelpEvents(Event curEvent)
    {
        if (curEvent.Equals(Event.KeyboardEvent("K")))
        {
            animationPreviewToggle.isOn = false;
            timeOfLastEvent = Time.time;

            shortcutsPanel.SetActive(!shortcutsPanel.activeInHierarchy);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Backspace or Delete asks the selection tool panel singleton to delete points. This is tried
    /// last, only after every other group has declined the event.
    /// </summary>
    bool DeleteAnimationPoints(Event currentEvent)
    {
        if (currentEvent.Equals(Event.KeyboardEvent(KeyCode.Backspace.ToString())) ||
            currentEvent.Equals(Event.KeyboardEvent(KeyCode.Delete.ToString())))
        {
            animationPreviewToggle.isOn = false;
            timeOfLastEvent = Time.time;

            SelectionToolPanel.Instance.DeletePoints();

            return true;
        }

        return false;
    }

    /// <summary>
    /// Ctrl+Y redoes and Ctrl+Z undoes, each after telling the undo controller to deselect the
    /// selected element. Returns true when one of them ran, though OnGUI ignores the result.
    /// </summary>
    bool UndoRedo(Event curEvent)
    {
        if (curEvent.Equals(Event.KeyboardEvent("^Y")))
        {
            animationPreviewToggle.isOn = false;
            timeOfLastEvent = Time.time;

            UndoController.Instance.DeselectSelectedElement();
            UndoController.Instance.Redo();

            return true;
        }

        if (curEvent.Equals(Event.KeyboardEvent("^Z")))
        {
            animationPreviewToggle.isOn = false;
            timeOfLastEvent = Time.time;

            UndoController.Instance.DeselectSelectedElement();
            UndoController.Instance.Undo();

            return true;
        }

        return false;
    }

    IEnumerator Sleep()
    {
        yield return new WaitForSeconds(0.1f);
    }
}
