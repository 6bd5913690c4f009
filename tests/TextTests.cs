using Torsatra.WorkingRegion;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Text overlays on the working region opened on a 512x256 image shown at 512x256 screen pixels
/// from the origin, through the type tool panel's handlers as the scene wires them.
/// </summary>
public class TextTests : SceneTest
{
    private static TypeToolData Data => ProjectManager.Instance.Data.typeToolData;

    private static TypeToolPanel Panel => TypeToolPanel.Instance;

    private static Text Label => Scenes.Get<Text>(Find<TextController>(), "text");

    private static PointerEventData Pointer(float dx = 0) => new PointerEventData(EventSystem.current) { delta = new Vector2(dx, 0) };

    /// <summary>Opens the project and the type tool panel and adds a text.</summary>
    private void AddText()
    {
        OpenProject();
        Scenes.Get<Toggle>(Panel, "typeToolToggle").isOn = true;
        Panel.OnAddText();
    }

    /// <summary>A click on a style or alignment toggle: it switches, then its trigger calls the panel.</summary>
    private static void Click(string toggle)
    {
        var control = Scenes.Get<Toggle>(Panel, toggle);
        control.isOn = !control.isOn;
        control.GetComponent<EventTrigger>().OnPointerClick(Pointer());
    }

    [Fact]
    public void ATextIsAddedStyledDraggedUndoneAndRemoved()
    {
        AddText();
        var text = Assert.Single(Data.data);
        Assert.Equal("Text", Label.text);
        Assert.Equal(60, Label.fontSize);

        Scenes.Get<Dropdown>(Panel, "fontFamilyDropDown").value = 1;
        Scenes.Get<Dropdown>(Panel, "fontSizeDropDown").value = 7;
        Panel.OnFontColorButton();
        var picker = Find<ColorPickerController>();
        picker.SetColor(Red);
        picker.SaveButton.onClick.Invoke();
        Click("styleBold");
        Click("styleItalic");
        Click("aligmentRight");
        var slider = Scenes.Get<Slider>(Panel, "textShadowSlider");
        slider.GetComponent<EventTrigger>().OnBeginDrag(Pointer());
        slider.value = 50;
        slider.GetComponent<EventTrigger>().OnEndDrag(Pointer());
        var trigger = Find<TextController>().GetComponent<EventTrigger>();
        trigger.OnPointerDown(Pointer());
        trigger.OnDrag(Pointer(128));
        trigger.OnEndDrag(Pointer());

        text = Assert.Single(Data.data);
        Assert.Equal(FontList.Instance.ListOfFontsNames[1], text.fontName);
        Assert.Equal(FontList.Instance.ListOfFontsNames[1], Label.font.name);
        Assert.Equal(24, Label.fontSize);
        Assert.Equal((Color)Red, Label.color);
        Assert.Equal(FontStyle.BoldAndItalic, Label.fontStyle);
        Assert.Equal(TextAnchor.UpperRight, Label.alignment);
        Assert.Equal(0.5f, Scenes.Get<Shadow>(Find<TextController>(), "shadow").effectColor.a);
        Assert.Equal(new Vector2(0.75f, 0.5f), text.anchoredPosition);

        Undo();
        Assert.Equal(new Vector2(0.5f, 0.5f), Assert.Single(Data.data).anchoredPosition);
        Assert.Equal(50, Data.data[0].shadow);
        Undo();
        Assert.Equal(0, Assert.Single(Data.data).shadow);
        Assert.Equal(TextAnchor.UpperRight, Label.alignment);

        Find<TextController>().GetComponent<EventTrigger>().OnPointerClick(Pointer());
        Panel.OnRemoveText();
        Host.RunFrames(1);
        Assert.Empty(Data.data);
        Assert.Null(Find<TextController>());
        Undo();
        Assert.Single(Data.data);
        Assert.Equal("Text", Label.text);
    }

    /// <summary>The colour chosen a second time through the picker is one undo step, as the first.</summary>
    [Fact]
    public void EachColourChosenIsOneUndoStep()
    {
        AddText();
        foreach (var colour in new[] { Red, Blue })
        {
            Click(Panel.Panel, "fontColorImage");
            Find<ColorPickerController>().SetColor(colour);
            Click(Find<ColorPickerController>().gameObject, "SaveButton");
        }
        Assert.Equal((Color)Blue, Label.color);
        Undo();
        Assert.Equal((Color)Red, Label.color);
    }

    /// <summary>A press on a text while the type tool is closed leaves the hot keys on.</summary>
    [Fact]
    public void APressOnATextOfTheClosedToolLeavesTheHotKeysOn()
    {
        AddText();
        var toggle = Scenes.Get<Toggle>(Panel, "typeToolToggle");
        toggle.isOn = false;
        Find<TextController>().GetComponent<EventTrigger>().OnPointerDown(Pointer());
        Event.current = Event.KeyboardEvent("T");
        Host.RunFrames(7);
        Assert.True(toggle.isOn);
    }

    /// <summary>A text added while the text layer is hidden goes with its undo.</summary>
    [Fact]
    public void ATextAddedUnderTheHiddenLayerIsUndone()
    {
        OpenProject();
        LayersPanel.Instance.TextLayerToggle.isOn = false;
        Scenes.Get<Toggle>(Panel, "typeToolToggle").isOn = true;
        Click(Panel.Panel, "AddText");
        Undo();
        LayersPanel.Instance.TextLayerToggle.isOn = true;
        Assert.Empty(Data.data);
        Assert.Null(Find<TextController>());
    }

    /// <summary>Capitals keep the text typed before them; a text edited to blank is removed.</summary>
    [Fact]
    public void UpperCaseComesBackOffAndABlankTextIsRemoved()
    {
        AddText();
        Click("styleUpperCase");
        Assert.Equal("TEXT", Label.text);
        Assert.True(Data.data[0].isUpperCaseAndBold);
        Click("styleUpperCase");
        Assert.Equal("Text", Data.data[0].text);

        var input = Scenes.Get<InputField>(Find<TextController>(), "inputField");
        input.text = " ";
        input.onEndEdit.Invoke(input.text);
        Host.RunFrames(1);
        Assert.Empty(Data.data);
        Assert.Null(Find<TextController>());
    }

    /// <summary>Alignment, shadow and place are saved with the project; the text layer toggle hides the texts.</summary>
    [Fact]
    public void ASavedTextComesBackWhenTheProjectOpensAgain()
    {
        AddText();
        Click("aligmentLeft");
        Scenes.Get<Slider>(Panel, "textShadowSlider").value = 30;
        var trigger = Find<TextController>().GetComponent<EventTrigger>();
        trigger.OnPointerDown(Pointer());
        trigger.OnDrag(Pointer(-128));
        trigger.OnEndDrag(Pointer());
        ProjectManager.Instance.SaveProject();

        Host.LoadScene(Constants.PROJECT_GALERY);
        ProjectManager.Instance.SetGalleryFile(new GalleryFile { projectID = 1, projectName = "Photo", texturePath = ProjectImage(1) });
        Host.LoadScene(Constants.WORKING_REGION);
        Host.RunFrames(3);

        var text = Assert.Single(Data.data);
        Assert.Equal(new Vector2(0.25f, 0.5f), text.anchoredPosition);
        Assert.Equal(TextAnchor.UpperLeft, Label.alignment);
        Assert.Equal(0.3f, Scenes.Get<Shadow>(Find<TextController>(), "shadow").effectColor.a, 3);
        Assert.Equal(new Vector2(0.25f, 0.5f), ((RectTransform)Find<TextController>().transform).anchorMin);
        LayersPanel.Instance.TextLayerToggle.isOn = false;
        Assert.Null(Find<TextController>());
    }
}
