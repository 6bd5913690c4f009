// The working region's editor parts: the layers and their render, the mask tools, the tool panels,
// undo, hot keys and the animation parts they need to start. Built inactive, wired as the scene
// held them, then woken.
using System.Collections.Generic;
using Torsatra.WorkingRegion;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Builds the whole editor under the canvas in one pass. Each panel component is added first,
    /// then its fields are read back with Get and wired with persistent listeners, so a field is
    /// only used after its owner exists. The hot keys and toggle groups come last because they
    /// reach into panels made earlier, including those made by BuildAnimation, BuildText and
    /// BuildSettings. Only then is the editor activated.
    /// </summary>
    static partial void BuildEditor(GameObject canvas)
    {
        // The main canvas covers the screen.
        canvas.tag = "MainCanvas";
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        // A UI needs one EventSystem to route pointer and selection events, so one is made only
        // when none is current, which keeps a rebuild from adding a second.
        if (EventSystem.current == null)
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
        }

        // The undo and toggle controllers sit on the editor root itself, which is where
        // editor.GetComponent<ToggleController>() looks for the toggle controller further down.
        var editor = Child(canvas, "Editor", false);
        editor.AddComponent<UndoController>();
        editor.AddComponent<ToggleController>();
        var workingRegion = Child(editor, "WorkingRegion").AddComponent<WorkingRegion>();
        // The save alert and the create-project window are fields of the WorkingRegion, read back
        // after it is added, and both start hidden.
        Get<GameObject>(workingRegion, "saveAlertWindow").SetActive(false);
        Get<CreateGalleryProjectWindow>(workingRegion, "createProjectWindow").gameObject.SetActive(false);

        // The workspace (zoomed and moved by the hand tool) holds the working image: the project
        // image on screen at its own size from the screen's origin, one screen pixel an image pixel.
        var workspace = Child(editor, "Workspace");
        workspace.AddComponent<MoveWithMouse>();
        var workingImage = Child(workspace, "WorkingImage").AddComponent<RawImage>();
        workingImage.gameObject.AddComponent<WorkingImageController>();
        // GetProjectTexture may return null; the next line then falls back to a 512 by 512 size,
        // and the RawImage is still given the null texture.
        var image = ProjectManager.Instance.GetProjectTexture();
        var imageSize = image != null ? new Vector2(image.width, image.height) : new Vector2(512, 512);
        workingImage.texture = image;
        workingImage.rectTransform.sizeDelta = imageSize;
        // A RectTransform's pivot defaults to its centre, so half the size puts the lower left
        // corner on the screen's origin: a 1920 by 1080 image gets size (1920, 1080) and position
        // (960, 540), and so spans 0..1920 by 0..1080.
        workingImage.rectTransform.position = imageSize / 2;

        var layers = Child(editor, "Layers").AddComponent<LayersController>();
        var painter = Get<MaskPainter>(layers, "maskPainter");
        // The painter and the line drawer both draw their previews on the working image.
        Replace(painter, "uiPreviewImage", workingImage);
        var lineDrawer = Get<MaskLineDrawer>(layers, "maskLineDrawer");
        Replace(lineDrawer, "uiPreviewImage", workingImage);
        // The line drawer's cursor helper is given a 32 by 32 texture as its hand cursor.
        Set(Get<CursorHelper>(lineDrawer, "cursorHelper"), "handCursor", new Texture2D(32, 32));
        var renderManager = Child(editor, "Main Camera").AddComponent<RenderManager>();
        // The export renders what the layers camera renders: one camera, as in the scene.
        Replace(renderManager, "layersCamera", layers.LayersCamera);
        // The camera is read from the object that now holds RenderManager; the next line assumes
        // one is there.
        var mainCamera = renderManager.GetComponent<Camera>();
        // The camera renders into a target the size of the image, with a 24-bit depth buffer, so
        // its picture matches the image pixel for pixel: a 1920 by 1080 image gives a 1920 by 1080
        // target.
        mainCamera.targetTexture = new RenderTexture((int)imageSize.x, (int)imageSize.y, 24);

        var brushPanel = Child(editor, "BrushToolsPanel").AddComponent<BrushToolsPanel>();
        Into(Get<GameObject>(brushPanel, "brushToolsPanel"), brushPanel, "brushSizeSlider", "brushShapeDropDown");
        // The toggle's two listeners run in the order they were added: the panel is shown or
        // hidden first, then the painter is switched on or off with the same value.
        Get<Toggle>(brushPanel, "brushToolsToggle").onValueChanged.AddPersistentListener(brushPanel.ShowHidePanel);
        Get<Toggle>(brushPanel, "brushToolsToggle").onValueChanged.AddPersistentListener(v => painter.IsActive = v);
        // The panel starts hidden; the toggle's listeners change this from then on.
        Get<GameObject>(brushPanel, "brushToolsPanel").SetActive(false);
        Get<Slider>(brushPanel, "brushSizeSlider").onValueChanged.AddPersistentListener(brushPanel.OnBrushSizeValueChange);
        // One slider value feeds both the panel's display and the painter's Radius, so the two
        // never disagree.
        Get<Slider>(brushPanel, "brushSizeSlider").onValueChanged.AddPersistentListener(v => painter.Radius = v);
        Get<Dropdown>(brushPanel, "brushShapeDropDown").onValueChanged.AddPersistentListener(brushPanel.OnDropDownValueChange);
        // The dropdown passes the chosen option's index straight to the painter's brush type.
        Get<Dropdown>(brushPanel, "brushShapeDropDown").onValueChanged.AddPersistentListener(painter.OnBrushTypeChanged);
        var autoMaskPanel = Child(editor, "AutomatedMaskToolPanel").AddComponent<AutomatedMaskToolPanel>();
        Get<Toggle>(autoMaskPanel, "automatedMaskToolToggle").onValueChanged.AddPersistentListener(autoMaskPanel.ShowHidePanel);
        // The auto mask toggle switches the line drawer, as the brush toggle switches the painter.
        Get<Toggle>(autoMaskPanel, "automatedMaskToolToggle").onValueChanged.AddPersistentListener(v => lineDrawer.IsActive = v);
        Get<GameObject>(autoMaskPanel, "automatedMaskToolPanel").SetActive(false);

        var feather = Child(editor, "FeatherPreviewPanel").AddComponent<FeatherPreviewPanel>();
        Into(Get<GameObject>(feather, "featherPreviewPanel"), feather, "viewBackground", "viewImage", "backgroundToggle", "backgroundSlider",
            "foregroundToggle", "foregroundSlider", "blackColorToggle", "whiteColorToggle", "grayColorToggle");
        // Background and foreground are one choice.
        OneChoice(Get<Toggle>(feather, "backgroundToggle"), Get<Toggle>(feather, "foregroundToggle"), false);
        // The background slider sets FeatherValue and the foreground slider sets BlurValue.
        Get<Slider>(feather, "backgroundSlider").onValueChanged.AddPersistentListener(v => feather.FeatherValue = v);
        Get<Slider>(feather, "foregroundSlider").onValueChanged.AddPersistentListener(v => feather.BlurValue = v);
        Get<Toggle>(feather, "backgroundToggle").onValueChanged.AddPersistentListener(feather.OnBackgroundToggle);
        Get<Toggle>(feather, "foregroundToggle").onValueChanged.AddPersistentListener(feather.OnForeGroundToggle);
        // A slider drag is one undo step, saved and applied at its end; the window is dragged by its body.
        foreach (var slider in new[] { "backgroundSlider", "foregroundSlider" })
        {
            // Each loop pass captures its own slider name, so the begin- and end-drag entries go
            // to the right slider.
            Trigger(Get<Slider>(feather, slider).gameObject, EventTriggerType.BeginDrag, feather.OnBeginDragSlider);
            Trigger(Get<Slider>(feather, slider).gameObject, EventTriggerType.EndDrag, feather.OnEndDragSlider);
        }
        // Only the turn-on calls the select method, so a colour toggle turned off by another one
        // in its group does nothing.
        Get<Toggle>(feather, "blackColorToggle").onValueChanged.AddPersistentListener(on => { if (on) feather.OnBlackColorSelect(); });
        Get<Toggle>(feather, "whiteColorToggle").onValueChanged.AddPersistentListener(on => { if (on) feather.OnWhiteColorSelect(); });
        Get<Toggle>(feather, "grayColorToggle").onValueChanged.AddPersistentListener(on => { if (on) feather.OnGrayColorSelect(); });
        // The drag entry is on the panel's root object, so dragging anywhere on the window's body
        // moves it.
        Trigger(Get<GameObject>(feather, "featherPreviewPanel"), EventTriggerType.Drag, feather.OnDragWindow);
        Get<GameObject>(feather, "featherPreviewPanel").SetActive(false);

        var brightness = Child(editor, "BrightnessContrastToolPanel").AddComponent<BrightnessContrastToolPanel>();
        Into(Get<GameObject>(brightness, "brightnessContrastPanel"), brightness, "brightnessValueText", "brightnessSlider", "contrastValueText", "contrastSlider", "preview");
        Get<Slider>(brightness, "brightnessSlider").onValueChanged.AddPersistentListener(brightness.OnBrightnessSliderValueChange);
        Get<Slider>(brightness, "contrastSlider").onValueChanged.AddPersistentListener(brightness.OnContrastSliderValueChange);
        // A typed value is applied when editing ends, not on every keystroke.
        Get<InputField>(brightness, "brightnessValueText").onEndEdit.AddPersistentListener(brightness.OnBrightnessTextValueChange);
        Get<InputField>(brightness, "contrastValueText").onEndEdit.AddPersistentListener(brightness.OnContrastTextValueChange);
        Get<Toggle>(brightness, "brightnessContrastToggle").onValueChanged.AddPersistentListener(brightness.ShowHidePanel);
        // A slider's release or a typed value is saved as one undo step; hot keys are off while a value is typed.
        Trigger(Get<Slider>(brightness, "brightnessSlider").gameObject, EventTriggerType.PointerUp, _ => brightness.AddUndoEvent());
        Trigger(Get<Slider>(brightness, "contrastSlider").gameObject, EventTriggerType.PointerUp, _ => brightness.AddUndoEvent());
        // This second onEndEdit listener runs after the value listener above, so the undo step
        // records the applied value.
        Get<InputField>(brightness, "brightnessValueText").onEndEdit.AddPersistentListener(_ => brightness.AddUndoEvent());
        Get<InputField>(brightness, "contrastValueText").onEndEdit.AddPersistentListener(_ => brightness.AddUndoEvent());
        // Both value fields share the panel's enable and disable methods, so leaving one field for
        // the other turns edit mode off and back on.
        EditMode(Get<InputField>(brightness, "brightnessValueText"), brightness.EnableEditMode, brightness.DisableEditMode);
        EditMode(Get<InputField>(brightness, "contrastValueText"), brightness.EnableEditMode, brightness.DisableEditMode);
        Button(Get<GameObject>(brightness, "brightnessContrastPanel"), "Reset", brightness.OnResetButtonClick);
        Button(Get<GameObject>(brightness, "brightnessContrastPanel"), "Close", brightness.OnCloseBrightnessContrastPanel);
        // The panel starts hidden; its toggle shows it.
        Get<GameObject>(brightness, "brightnessContrastPanel").SetActive(false);

        // The crop mask lives on its own object, apart from the crop panel, and holds the mask
        // container the handles go into.
        var cropMasking = Child(editor, "CropMasking").AddComponent<CropMasking>();
        var crop = Child(editor, "CropToolPanel").AddComponent<CropToolPanel>();
        Into(Get<GameObject>(crop, "cropToolPanel"), crop, "customRatioInputFields", "selectPresetDropDown", "hideCropContainerToggle");
        // This reads customRatioInputFields, which the call above has just handled, so it must
        // come after it.
        Into(Get<GameObject>(crop, "customRatioInputFields"), crop, "customWidth", "customHeight");
        Get<Dropdown>(crop, "selectPresetDropDown").onValueChanged.AddPersistentListener(crop.OnSelectPreset);
        foreach (var field in new[] { "customWidth", "customHeight" })
        {
            // An InputField shows and edits text through its textComponent; each custom field gets
            // its own empty label for that.
            Get<InputField>(crop, field).textComponent = Label(Get<InputField>(crop, field).gameObject, "Text", "");
        }
        Get<InputField>(crop, "customWidth").onEndEdit.AddPersistentListener(crop.OnCustomWidthValueChange);
        Get<InputField>(crop, "customHeight").onEndEdit.AddPersistentListener(crop.OnCustomHeightValueChange);
        // The toggle value goes straight to IsHideMaskContainer.
        Get<Toggle>(crop, "hideCropContainerToggle").onValueChanged.AddPersistentListener(v => crop.IsHideMaskContainer = v);
        Get<Toggle>(crop, "cropToolToggle").onValueChanged.AddPersistentListener(crop.ShowHidePanel);
        EditMode(Get<InputField>(crop, "customWidth"), crop.EnableEditMode, crop.DisableEditMode);
        EditMode(Get<InputField>(crop, "customHeight"), crop.EnableEditMode, crop.DisableEditMode);
        Button(Get<GameObject>(crop, "cropToolPanel"), "Reset", crop.OnResetButtonClick);
        Button(Get<GameObject>(crop, "cropToolPanel"), "Close", crop.OnCloseCropToolPanel);
        // The crop frame is moved by its body and sized by its corners; a release is one undo step, saved.
        foreach (var (name, side) in new[] { ("Frame", Vector2.zero), ("BottomLeft", new Vector2(-1, -1)), ("BottomRight", new Vector2(1, -1)), ("TopLeft", new Vector2(-1, 1)), ("TopRight", Vector2.one) })
        {
            var handle = Child(Get<GameObject>(cropMasking, "maskContainer"), name);
            // The Image gives each handle a graphic the UI raycaster can hit; without it no drag
            // or release would reach the handle's trigger.
            handle.AddComponent<Image>();
            // The drag data is cast to PointerEventData, which DragHandle takes along with the
            // handle's side.
            Trigger(handle, EventTriggerType.Drag, data => cropMasking.DragHandle(side, (PointerEventData)data));
            // Releasing any handle, the frame included, calls ResizeCropMask on the panel.
            Trigger(handle, EventTriggerType.PointerUp, _ => crop.ResizeCropMask());
        }
        Get<GameObject>(crop, "cropToolPanel").SetActive(false);

        var zoom = Child(editor, "ZoomToolPanel").AddComponent<ZoomToolPanel>();
        Into(Get<GameObject>(zoom, "zoomPanel"), zoom, "zoomSlider", "zoomValueText");
        // Zooming scales the workspace, so the working image and everything on it zoom together.
        Replace(zoom, "objectToZoom", workspace.transform as RectTransform);
        var zoomSlider = Get<Slider>(zoom, "zoomSlider");
        zoomSlider.minValue = 50;
        zoomSlider.maxValue = 1000;
        // The value is set after the range: a Slider clamps its value to its range, so setting 100
        // while the maximum was still the default would clamp it. It is also set before the
        // listener is added, so building the scene fires no zoom change.
        zoomSlider.value = 100;
        zoomSlider.onValueChanged.AddPersistentListener(zoom.OnZoomSliderValueChange);
        Get<Toggle>(zoom, "zoomToggle").onValueChanged.AddPersistentListener(zoom.ShowHidePanel);
        Get<GameObject>(zoom, "zoomPanel").SetActive(false);

        var layersPanel = Child(editor, "LayersPanel").AddComponent<LayersPanel>();
        // The layers toggle shows and hides the panel that holds the layers' toggles, icons and buttons; it starts closed.
        var layersWindow = Child(layersPanel.gameObject, "Panel", false);
        // The toggle's bool goes straight to SetActive, so on opens the window and off closes it.
        Get<Toggle>(layersPanel, "layersToggle").onValueChanged.AddPersistentListener(layersWindow.SetActive);
        foreach (var layer in new[] { "image", "mask", "points", "mesh", "lines", "text" })
        {
            // Each name builds three field names, e.g. "mask" gives maskLayerToggle,
            // maskLayerDisableIcon and maskLayerEnableIcon.
            Into(layersWindow, layersPanel, layer + "LayerToggle", layer + "LayerDisableIcon", layer + "LayerEnableIcon");
        }
        Into(layersWindow, layersPanel, "meshLayerButton");
        // The list holds the layers controller's origin object and nothing else.
        Set(layersPanel, "objectsToShowHide", new List<GameObject> { layers.OriginGameObject });
        Get<Toggle>(layersPanel, "imageLayerToggle").onValueChanged.AddPersistentListener(layersPanel.OnImageLayerToggle);
        Get<Toggle>(layersPanel, "maskLayerToggle").onValueChanged.AddPersistentListener(layersPanel.OnMaskLayerToggle);
        Get<Toggle>(layersPanel, "pointsLayerToggle").onValueChanged.AddPersistentListener(layersPanel.OnPointsLayerToggle);
        Get<Toggle>(layersPanel, "meshLayerToggle").onValueChanged.AddPersistentListener(layersPanel.OnMeshLayerToggle);
        Get<Toggle>(layersPanel, "linesLayerToggle").onValueChanged.AddPersistentListener(layersPanel.OnLinesLayerToggle);
        Get<Toggle>(layersPanel, "textLayerToggle").onValueChanged.AddPersistentListener(layersPanel.OnTextLayerToggle);
        // A layer's button only turns its layer on.
        foreach (var (name, click) in new (string, UnityAction)[]
        {
            ("ImageLayerButton", layersPanel.OnImageLayerButton),
            ("MaskLayerButton", () => layersPanel.OnMaskLayerButton(true)),
            ("PointsLayerButton", () => layersPanel.OnPointsLayerButton(true)),
            ("LinesLayerButton", () => layersPanel.OnLinesLayerButton(true)),
            ("TextLayerButton", () => layersPanel.OnTextLayerButton(true)),
            ("Close", layersPanel.OnCloseLayersPanel),
        })
        {
            Button(layersWindow, name, click);
        }
        // The mesh layer button is a GameObject field rather than a child found by name, so it
        // gets its own Button here, which also passes true.
        layersPanel.MeshLayerButton.AddComponent<Button>().onClick.AddPersistentListener(() => layersPanel.OnMeshLayerButton(true));

        var selection = Child(editor, "SelectionToolPanel").AddComponent<SelectionToolPanel>();
        Into(Get<GameObject>(selection, "selectionToolPanel"), selection, "directSelectionToolToggle", "lassoSelectionToolToggle");
        // The direct and lasso selection tools are one choice.
        OneChoice(Get<Toggle>(selection, "directSelectionToolToggle"), Get<Toggle>(selection, "lassoSelectionToolToggle"));
        Get<Toggle>(selection, "selectionToolToggle").onValueChanged.AddPersistentListener(selection.ShowHidePanel);
        // The selection toggle both shows or hides the panel and updates the toggle state, in that
        // order.
        Get<Toggle>(selection, "selectionToolToggle").onValueChanged.AddPersistentListener(selection.UpdateToggleState);
        Get<Toggle>(selection, "directSelectionToolToggle").onValueChanged.AddPersistentListener(selection.OnDirectSelectionTool);
        Get<Toggle>(selection, "lassoSelectionToolToggle").onValueChanged.AddPersistentListener(selection.OnLassoSelectionTool);
        Get<GameObject>(selection, "selectionToolPanel").SetActive(false);
        // The lasso is made under the working image with an empty points list; the image tools'
        // wiring below finds it there.
        Set(Child(workingImage.gameObject, "Lasso").AddComponent<LassoSelection>(), "pointsList", new List<Vector3>());

        // The hand tool: its toggle turns the image tools' pointer events off and shows the hand
        // cursor; the workspace is then dragged.
        var move = Child(editor, "MoveTool").AddComponent<MoveTool>();
        // The working image's EventTrigger is added here and handed to the move tool, before the
        // image tools' pointer entries are registered below.
        Replace(move, "eventTrigger", workingImage.gameObject.AddComponent<EventTrigger>());
        // The move tool has its own cursor helper, apart from the line drawer's, with its own 32
        // by 32 hand cursor texture.
        Set(Child(move.gameObject, "Cursor").AddComponent<CursorHelper>(), "handCursor", new Texture2D(32, 32));
        Get<Toggle>(move, "moveTool").onValueChanged.AddPersistentListener(move.OnValueChanged);

        // The colour picker window (a popup) and its eyedropper over the main camera's picture.
        var pickerWindow = Child(editor, "ColorPickerWindow", false);
        var pickerObject = Child(pickerWindow, "ColorPicker");
        // The picker component and its controller share one object.
        pickerObject.AddComponent<uCPf.ColorPicker>();
        var picker = pickerObject.AddComponent<ColorPickerController>();
        // Ending an edit of the hex field passes its text to SetHEX.
        picker.HEXText.onEndEdit.AddPersistentListener(picker.SetHEX);
        var pipetka = Child(editor, "ColorPickerPipetka").AddComponent<ColorPickerPipetka>();
        // The eyedropper reports to the picker controller made above.
        pipetka.CPC = picker;
        Button(pickerWindow, "Eyedropper", pipetka.ActivateColorPicking);
        // The brush tool's tip shows while the pointer is over its toggle.
        var toolTip = Child(editor, "ToolTip").AddComponent<ToolTip>();
        // The tooltip's text names the brush tool and its key.
        Child(Get<GameObject>(toolTip, "toolTip"), "Text").AddComponent<Text>().text = "Brush tool (B)";
        Trigger(Get<Toggle>(brushPanel, "brushToolsToggle").gameObject, EventTriggerType.PointerEnter, _ => toolTip.ShowToolTip());
        Trigger(Get<Toggle>(brushPanel, "brushToolsToggle").gameObject, EventTriggerType.PointerExit, _ => toolTip.HideToolTip());
        Child(editor, "Mesh").AddComponent<MeshController>();
        var animationLines = Child(editor, "AnimationLines").AddComponent<AnimationLinesController>();
        // The line template is built with the selection panel, so every line made from it sends
        // its point drags there.
        Replace(animationLines, "lineRendererTemplate", LinePrefab(selection));
        Replace(animationLines, "mainWorkingImage", workingImage.rectTransform);
        // The working image's press, drag and release reach every image tool; each acts only while its tool is on.
        var lasso = workingImage.GetComponentInChildren<LassoSelection>(true);
        // Each tuple lists one tool's handlers in the order pointer down, drag, pointer up.
        foreach (var (down, drag, up) in new (UnityAction<BaseEventData>, UnityAction<BaseEventData>, UnityAction<BaseEventData>)[]
        {
            (painter.OnPointerDown, painter.OnDrag, painter.OnPointerUp),
            (lineDrawer.OnPointerDown, lineDrawer.OnDrag, lineDrawer.OnPointerUp),
            (animationLines.OnPointerDown, animationLines.OnDrag, animationLines.OnPointerUp),
            (selection.OnPointerDown, selection.OnDrag, selection.OnPointerUp),
            (lasso.OnPointerDown, lasso.OnDrag, lasso.OnPointerUp),
        })
        {
            Trigger(workingImage.gameObject, EventTriggerType.PointerDown, down);
            Trigger(workingImage.gameObject, EventTriggerType.Drag, drag);
            Trigger(workingImage.gameObject, EventTriggerType.PointerUp, up);
        }
        // Only the line drawer is told when the pointer leaves the image.
        Trigger(workingImage.gameObject, EventTriggerType.PointerExit, lineDrawer.OnPointerExit);
        var animation = Child(editor, "Animation").AddComponent<AnimationController>();
        // The toggle's bool is dropped; PlayAnimationHandler is called on every change.
        Get<Toggle>(animation, "playAnimationToggle").onValueChanged.AddPersistentListener(_ => animation.PlayAnimationHandler());
        var playButton = Get<Toggle>(animation, "playAnimationToggle").gameObject.AddComponent<PlayButton>();
        // The play button on the same toggle object gets the value after the animation handler has
        // run.
        Get<Toggle>(animation, "playAnimationToggle").onValueChanged.AddPersistentListener(playButton.OnPlayToggle);
        // A selected play toggle doesn't stop playback, as any other selected control does.
        Get<Toggle>(animation, "playAnimationToggle").gameObject.tag = "PlayToggle";
        // These builders must run before the hot keys and toggle groups below, which look up
        // AnimationPoints, TypeToolPanel, AnimationProperties and Settings under the editor.
        BuildAnimation(editor);
        BuildText(editor);
        BuildSettings(editor);

        var topMenu = Child(editor, "TopPanelMenu").AddComponent<TopPanelMenu>();
        Get<Button>(topMenu, "undoButton").onClick.AddPersistentListener(topMenu.Undo);
        Get<Button>(topMenu, "redoButton").onClick.AddPersistentListener(topMenu.Redo);

        // The shortcuts list opens on its key; its scroll view has content.
        var shortcuts = Child(editor, "Shortcuts", false).AddComponent<global::ShortcutsPanel>();
        var scroll = Get<ScrollRect>(shortcuts, "toolTipScroll");
        // The scroll view's content is a new child of its own object.
        scroll.content = Child(scroll.gameObject, "Content").transform as RectTransform;
        // The list, taller than its view, hangs from the view's top left.
        scroll.content.anchorMin = scroll.content.anchorMax = scroll.content.pivot = new Vector2(0, 1);
        // The content is 400 high and 100 wide.
        scroll.content.sizeDelta = new Vector2(100, 400);

        // The hot keys press the same toggles and buttons as the pointer does.
        var hotKeys = Child(editor, "HotKeys").AddComponent<WorkingRegionHotKeys>();
        // The hot keys hold the top menu's undo and redo buttons themselves.
        Replace(hotKeys, "undoButton", Get<Button>(topMenu, "undoButton"));
        Replace(hotKeys, "redoButton", Get<Button>(topMenu, "redoButton"));
        Replace(hotKeys, "brushToolToggle", Get<Toggle>(brushPanel, "brushToolsToggle"));
        Replace(hotKeys, "automatedMaskToolToggle", Get<Toggle>(autoMaskPanel, "automatedMaskToolToggle"));
        // Area to mask: the left button strokes the foreground; area to animate: the background. Each pair is one choice in its panel.
        Into(Get<GameObject>(autoMaskPanel, "automatedMaskToolPanel"), hotKeys, "automatedMaskToolAreaToMaskToggle", "automatedMaskToolAreaToAnimateToggle");
        // The two area toggles are one choice.
        OneChoice(Get<Toggle>(hotKeys, "automatedMaskToolAreaToMaskToggle"), Get<Toggle>(hotKeys, "automatedMaskToolAreaToAnimateToggle"));
        Get<Toggle>(hotKeys, "automatedMaskToolAreaToMaskToggle").onValueChanged.AddPersistentListener(autoMaskPanel.OnAreaToMask);
        // Only the turn-on sets the line drawer, so the toggle turned off by the choice leaves it
        // alone.
        Get<Toggle>(hotKeys, "automatedMaskToolAreaToMaskToggle").onValueChanged.AddPersistentListener(v => { if (v) lineDrawer.InversePointerButtons = false; });
        Get<Toggle>(hotKeys, "automatedMaskToolAreaToAnimateToggle").onValueChanged.AddPersistentListener(autoMaskPanel.OnAreaToAnimate);
        // Area to animate flips the line drawer's pointer buttons.
        Get<Toggle>(hotKeys, "automatedMaskToolAreaToAnimateToggle").onValueChanged.AddPersistentListener(v => { if (v) lineDrawer.InversePointerButtons = true; });
        // The mask brush paints with the left button, the eraser erases with it.
        Into(Get<GameObject>(brushPanel, "brushToolsPanel"), hotKeys, "brushToolMaskBrushToggle", "brushToolEraserBrushToggle");
        // The mask brush and the eraser are one choice.
        OneChoice(Get<Toggle>(hotKeys, "brushToolMaskBrushToggle"), Get<Toggle>(hotKeys, "brushToolEraserBrushToggle"));
        Get<Toggle>(hotKeys, "brushToolMaskBrushToggle").onValueChanged.AddPersistentListener(brushPanel.OnMaskBrush);
        Get<Toggle>(hotKeys, "brushToolMaskBrushToggle").onValueChanged.AddPersistentListener(v => { if (v) painter.InversePointerButtons = false; });
        Get<Toggle>(hotKeys, "brushToolEraserBrushToggle").onValueChanged.AddPersistentListener(brushPanel.OnEraserBrush);
        // The eraser flips the painter's pointer buttons, as area to animate does for the line
        // drawer.
        Get<Toggle>(hotKeys, "brushToolEraserBrushToggle").onValueChanged.AddPersistentListener(v => { if (v) painter.InversePointerButtons = true; });
        // The size key works through the brush panel's slider, so the painter's Radius and the
        // panel follow it.
        Replace(hotKeys, "brushSizeSlider", Get<Slider>(brushPanel, "brushSizeSlider"));
        // Both mask buttons are the hot keys' own and call the painter directly.
        Get<Button>(hotKeys, "maskAllButton").onClick.AddPersistentListener(painter.MaskAll);
        Get<Button>(hotKeys, "unmaskAllButton").onClick.AddPersistentListener(painter.UnMaskAll);
        // The zoom slider is handed over as zoomScroll.
        Replace(hotKeys, "zoomScroll", zoomSlider);
        // The reset button is the hot keys' field, placed in the zoom panel and wired to the zoom
        // panel's reset.
        Into(Get<GameObject>(zoom, "zoomPanel"), hotKeys, "resetZoomButton");
        Get<Button>(hotKeys, "resetZoomButton").onClick.AddPersistentListener(zoom.OnResetButtonClick);
        Replace(hotKeys, "cropToolToggle", Get<Toggle>(crop, "cropToolToggle"));
        Replace(hotKeys, "cropToolPanel", Get<GameObject>(crop, "cropToolPanel"));
        Replace(hotKeys, "handToolToggle", Get<Toggle>(move, "moveTool"));
        // The go-to-project button calls the working region's CheckProject.
        Get<Button>(hotKeys, "goToProjectButton").onClick.AddPersistentListener(workingRegion.CheckProject);
        // The feather toggle belongs to the hot keys, and its listener is what shows and hides the
        // feather panel.
        Get<Toggle>(hotKeys, "featherPreviewToggle").onValueChanged.AddPersistentListener(feather.ShowHidePanel);
        Replace(hotKeys, "selectionToolToggle", Get<Toggle>(selection, "selectionToolToggle"));
        Replace(hotKeys, "selectionToolDirectSelectionToolToggle", Get<Toggle>(selection, "directSelectionToolToggle"));
        Replace(hotKeys, "selectionToolLassoSelectionToolToggle", Get<Toggle>(selection, "lassoSelectionToolToggle"));
        Replace(hotKeys, "shortcutsPanel", shortcuts.gameObject);
        Replace(hotKeys, "animationPreviewToggle", Get<Toggle>(animation, "playAnimationToggle"));
        // The points panel is looked up inactive, as the lasso is; its add, delete and drag
        // toggles are handed over next.
        var points = editor.GetComponentInChildren<AnimationPoints>(true);
        Replace(hotKeys, "animationPointsToggle", Get<Toggle>(points, "animationPointsToggle"));
        Replace(hotKeys, "animationPointsAddPointsToggle", points.AddPointsToggle);
        Replace(hotKeys, "animationPointsDeletePointsToggle", points.DeletePointsToggle);
        Replace(hotKeys, "animationPointsClickAndDragToggle", Get<Toggle>(points, "clickAndDragToggle"));
        // The type tool panel is looked up the same way.
        var typeTool = editor.GetComponentInChildren<TypeToolPanel>(true);
        Replace(hotKeys, "typeToolToggle", Get<Toggle>(typeTool, "typeToolToggle"));
        Replace(hotKeys, "typeToolPanel", Get<GameObject>(typeTool, "typeToolPanel"));
        Replace(hotKeys, "layersToggle", Get<Toggle>(layersPanel, "layersToggle"));
        foreach (var layer in new[] { "Image", "Mask", "Points", "Mesh", "Lines", "Text" })
        {
            // The field name keeps the capital and the panel's field is lowercased: "Image" maps
            // layersImageLayerToggle to imageLayerToggle.
            Replace(hotKeys, "layers" + layer + "LayerToggle", Get<Toggle>(layersPanel, layer.ToLower() + "LayerToggle"));
        }

        // One tool at a time: the panels' toggles are one group, the top menu's another; the hand
        // tool, the settings and playback turn the tools off.
        var toggles = editor.GetComponent<ToggleController>();
        var panelToggles = Get<ToggleGroup>(toggles, "workingRegionPanelsToggles");
        // A ToggleGroup by default keeps one toggle on, so allowing switch-off lets the last tool
        // be turned off and leave none on.
        panelToggles.allowSwitchOff = true;
        // These eight tool toggles share the panel group, so turning one on turns the others off.
        foreach (var toggle in new[] { Get<Toggle>(brushPanel, "brushToolsToggle"), Get<Toggle>(autoMaskPanel, "automatedMaskToolToggle"),
            Get<Toggle>(brightness, "brightnessContrastToggle"), Get<Toggle>(crop, "cropToolToggle"), Get<Toggle>(selection, "selectionToolToggle"),
            Get<Toggle>(points, "animationPointsToggle"), Get<Toggle>(editor.GetComponentInChildren<AnimationProperties>(true), "animationPropertiesToggle"),
            Get<Toggle>(typeTool, "typeToolToggle") })
        {
            toggle.group = panelToggles;
        }
        // The top and bottom menu group may also end with none on.
        Get<ToggleGroup>(toggles, "topAndBottomMenuToggles").allowSwitchOff = true;
        Replace(toggles, "selectionToolToggle", Get<Toggle>(selection, "selectionToolToggle"));
        Replace(toggles, "layersToggle", Get<Toggle>(layersPanel, "layersToggle"));
        Replace(toggles, "moveToggle", Get<Toggle>(move, "moveTool"));
        Replace(toggles, "featherPreviewPanel", Get<GameObject>(feather, "featherPreviewPanel"));
        // The move toggle tells the toggle controller its state after the move tool's own listener
        // has run.
        Get<Toggle>(move, "moveTool").onValueChanged.AddPersistentListener(toggles.SetMoveToggleState);
        // Playback tells the toggle controller when it starts or stops.
        Get<Toggle>(animation, "playAnimationToggle").onValueChanged.AddPersistentListener(toggles.SetPlayMode);
        var settingsToggle = Get<Toggle>(editor.GetComponentInChildren<PicAnimate.Settings.Settings>(true), "settingsToggle");
        // The settings toggle joins the top and bottom group, so it and the other toggles in that
        // group exclude each other.
        settingsToggle.group = Get<ToggleGroup>(toggles, "topAndBottomMenuToggles");
        settingsToggle.onValueChanged.AddPersistentListener(toggles.SetSettingsToggleState);

        // Activating the editor only now makes its components wake with every field and listener
        // above already in place.
        editor.SetActive(true);
    }

    static partial void BuildAnimation(GameObject editor);

    /// <summary>A value field's select and deselect turn its panel's edit mode on and off.</summary>
    private static void EditMode(InputField field, UnityAction enable, UnityAction disable)
    {
        // The event data is dropped; only the select and the deselect matter.
        Trigger(field.gameObject, EventTriggerType.Select, _ => enable());
        Trigger(field.gameObject, EventTriggerType.Deselect, _ => disable());
    }

    static partial void BuildText(GameObject editor);

    /// <summary>
    /// A motion line: its renderer, the start point (a toggle tagged as an animated point, shown
    /// selected when on; dragged with the selected points, pressed to delete) and the end point.
    /// </summary>
    private static LineController LinePrefab(SelectionToolPanel selection)
    {
        // The template object comes from Host.Prefab with the given name.
        var prefab = Host.Prefab("Line");
        var line = prefab.AddComponent<LineController>();
        var startPoint = Get<Toggle>(line, "startPoint");
        // The tag comes from Constants.START_ANIMATION_POINT.
        startPoint.gameObject.tag = Constants.START_ANIMATION_POINT;
        // The Image is both what the toggle shows and what the raycaster hits, so pointer entries
        // on the start point can fire.
        startPoint.targetGraphic = startPoint.gameObject.AddComponent<Image>();
        // Press and drag start go to the line itself; the drag and its end go to the selection
        // panel.
        Trigger(startPoint.gameObject, EventTriggerType.PointerDown, line.OnPointerDown);
        Trigger(startPoint.gameObject, EventTriggerType.BeginDrag, line.OnBeginDrag);
        // The drag data is cast to PointerEventData for the selection panel's methods.
        Trigger(startPoint.gameObject, EventTriggerType.Drag, data => selection.DragPoints((PointerEventData)data));
        Trigger(startPoint.gameObject, EventTriggerType.EndDrag, data => selection.EndDragPoints((PointerEventData)data));
        // The component is returned, not the object, since the caller stores it as the line
        // template.
        return line;
    }

    /// <summary>The settings panel: its three colour groups hold a toggle per colour scheme option.</summary>
    private static void BuildSettings(GameObject editor)
    {
        var settings = Child(editor, "Settings").AddComponent<PicAnimate.Settings.Settings>();
        // Each tuple pairs a toggle group field with the settings method that takes an option
        // index.
        foreach (var (group, click) in new (string, System.Action<int>)[]
        {
            ("animationPointsToggleGroup", settings.ClickOnAnimationPointsColor),
            ("brushMaskToggleGroup", settings.ClickOnBrushMaskColor),
            ("automatedMaskToggleGroup", settings.ClickOnAutomatedMaskColor),
        })
        {
            var toggleGroup = Get<ToggleGroup>(settings, group);
            // Each group gets four options, indexed 0 to 3, named Option0 to Option3.
            for (int i = 0; i < 4; i++)
            {
                // A for loop's variable is shared by all its passes, so a lambda capturing i would
                // see 4; the copy gives each toggle its own index.
                int index = i;
                var toggle = Child(toggleGroup.gameObject, "Option" + i).AddComponent<Toggle>();
                // Sharing the group makes the four options one choice.
                toggle.group = toggleGroup;
                // Only the turn-on reports the index, so the option turned off by the group sends
                // nothing.
                toggle.onValueChanged.AddPersistentListener(on => { if (on) click(index); });
                // A colour picked by hand turns the preset to Custom.
                Trigger(toggle.gameObject, EventTriggerType.PointerClick, _ => settings.SetCustomMode());
            }
        }
        Get<Toggle>(settings, "previewTracksToggle").onValueChanged.AddPersistentListener(settings.OnPreviewTracks);
        Get<Toggle>(settings, "autosaveToggle").onValueChanged.AddPersistentListener(settings.OnAutosave);
        // The toggle's value goes to ShowMoreOrLessOprions, as named.
        Get<Toggle>(settings, "moreOrLessOptionsToggle").onValueChanged.AddPersistentListener(settings.ShowMoreOrLessOprions);
        var preset = Get<Dropdown>(settings, "colorPresetDropDown");
        // The options are added in this order, so index 0 is Custom and indexes 1 to 4 are the
        // four presets; OnPresetChanged receives that index.
        foreach (var name in new[] { "Custom", "Preset 1", "Preset 2", "Preset 3", "Preset 4" })
        {
            // Options are appended to whatever list the dropdown already holds.
            preset.options.Add(new Dropdown.OptionData(name));
        }
        preset.onValueChanged.AddPersistentListener(settings.OnPresetChanged);
    }
}
