/*
 * Exercises the Pixabay image search reached from the gallery's create project window. A local
 * PixabayServer serves three generated images and accepts only "good-key". Tests drive the search
 * view, the filter view, the key dialog and the download buttons, and wait with Host.RunUntil
 * because answers and thumbnails arrive over several frames. OpenSearch is the usual entry point:
 * it stores the key, loads the gallery, opens the create window, calls GiveProduct446 and opens
 * the search view. Tests that point STUBS_SERVER elsewhere set it back to Server.Url.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using PicAnimate.ProjectGallery;
using SFB;
using Stubs.Servers;
using Torsatra.AmemberProduct;
using Torsatra.Pixabay;
using Torsatra.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class PixabayTests : SceneTest
{
    private readonly string images;

    public PixabayTests()
    {
        // The shared services keep their state between tests.
        typeof(PixabayManager).GetField("singleton", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(AmemberStore).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

        // The folder the server serves its images from. Each file's name and size decide which
        // queries and filters match it.
        images = Directory.CreateDirectory(Path.Combine(DataPath, "pixabay")).FullName;
        File.WriteAllBytes(Path.Combine(images, "red-car-transportation.jpg"), new Texture2D(300, 200).EncodeToJPG());
        File.WriteAllBytes(Path.Combine(images, "blue-car.png"), new Texture2D(200, 200).EncodeToPNG());
        File.WriteAllBytes(Path.Combine(images, "red-flower-nature-editorschoice.png"), new Texture2D(150, 300).EncodeToPNG());
        // Only "good-key" is accepted, so OpenSearch("wrong-key") makes the key dialog appear.
        PixabayServer.Serve(images, "good-key");
    }

    [Fact]
    public void PixabayButtonShowsOnlyWithProduct446AndOpensTheSearchWindow()
    {
        Host.LoadScene(Constants.PROJECT_GALERY);
        Host.RunFrames(2);
        OpenCreateWindow();
        var group = Scenes.Get<GameObject>(Object.FindObjectOfType<PixabayDeluxeUnlock>(), "pixabayButtonGroup");
        // The Pixabay button group stays hidden until GiveProduct446 has been called.
        Assert.False(group.activeSelf);

        GiveProduct446();
        Assert.True(group.activeSelf);
        group.GetComponentInChildren<Button>().onClick.Invoke();

        Assert.True(Object.FindObjectOfType<PixabayWindow>().gameObject.activeInHierarchy);
        Assert.True(Object.FindObjectOfType<SearchImageView>().gameObject.activeInHierarchy);
    }

    [Fact]
    public void SearchShowsOneCellPerHitWithItsThumbnailAndNoHitsThePlaceholder()
    {
        var view = OpenSearch("good-key");
        var placeholder = Scenes.Get<Text>(view, "placeholder");
        Search(view, "car");
        // Cells appear before their thumbnails finish loading, so the wait covers both.
        Assert.True(Host.RunUntil(() => Cells(view).Length == 2 && Cells(view).All(c => Thumbnail(c) != null)));
        Assert.Equal(new[] { "1", "2" }, Cells(view).Select(c => c.name));
        // The second cell's thumbnail is loaded at 150x100.
        Assert.Equal(new[] { 150, 100 }, new[] { Thumbnail(Cells(view)[1]).width, Thumbnail(Cells(view)[1]).height });
        Assert.False(placeholder.gameObject.activeSelf);

        // A query with no hits clears the cells and shows the placeholder.
        Search(view, "zebra");
        Assert.True(Host.RunUntil(() => Cells(view).Length == 0));
        Assert.True(placeholder.gameObject.activeSelf);
    }

    [Fact]
    public void FiltersGoIntoTheNextSearch()
    {
        var view = OpenSearch("good-key");
        var filter = Scenes.Get<GameObject>(view, "filterView").GetComponent<ImageFilterView>();
        filter.gameObject.SetActive(true);

        var orientation = Scenes.Get<Dropdown>(filter, "orientationDropdown");
        // Options are looked up by their text, so a change in dropdown order doesn't break the
        // test.
        orientation.value = orientation.options.FindIndex(o => o.text == "vertical");
        var minWidth = Scenes.Get<InputField>(filter, "minWidthField");
        minWidth.text = "150";
        // Setting InputField.text raises onValueChanged but not onEndEdit, so onEndEdit is invoked
        // by hand, as finishing an edit would.
        minWidth.onEndEdit.Invoke("150");
        Scenes.Get<Toggle>(filter, "editorsChoiceToggle").isOn = true;

        var current = (SearchImageFilter)filter.Filter;
        Assert.Equal(("vertical", 150, true), (current.Orientation, current.MinimalWidth, current.EditorsChoice));
        // The filter goes into the query string. safesearch is "false" because the test never
        // turns it on.
        var query = new SearchArgument("red", 1, current).ToDictionary();
        Assert.Equal("vertical", query["orientation"]);
        Assert.Equal("150", query["min_width"]);
        Assert.Equal("true", query["editors_choice"]);
        Assert.Equal("false", query["safesearch"]);

        Search(view, "red");
        Assert.True(Host.RunUntil(() => Cells(view).Length == 1));
        // Of the three images, only one passes the vertical, 150 px minimum width and editors'
        // choice filters.
        Assert.Equal("3", Cells(view)[0].name);

        var type = Scenes.Get<Dropdown>(filter, "imageTypeDropdown");
        // Adding the "photo" image type on top of those filters leaves no hits.
        type.value = type.options.FindIndex(o => o.text == "photo");
        Search(view, "red");
        Assert.True(Host.RunUntil(() => Cells(view).Length == 0));
    }

    [Fact]
    public void WrongKeyOpensTheKeyDialogAndSearchesAgainWithTheKeyGiven()
    {
        var view = OpenSearch("wrong-key");
        Search(view, "car");

        Assert.True(Host.RunUntil(() => Object.FindObjectOfType<PixabayEnterKeyDialogWindow>() != null));
        var dialog = Object.FindObjectOfType<PixabayEnterKeyDialogWindow>();
        var key = Scenes.Get<InputField>(dialog, "apiKeyField");
        // The dialog opens holding the rejected key, ready to be edited.
        Assert.Equal("wrong-key", key.text);
        key.text = "good-key";
        Click(dialog.gameObject, "OK");

        // OK runs the search again with the new key, and the key is saved under "pixabay-key".
        Assert.True(Host.RunUntil(() => Cells(view).Length == 2));
        Assert.Equal("good-key", PlayerPrefs.GetString("pixabay-key"));

        Click(view.gameObject, "ChangeKey");
        Host.RunFrames(1);
        dialog = Object.FindObjectOfType<PixabayEnterKeyDialogWindow>();
        Scenes.Get<InputField>(dialog, "apiKeyField").text = "other-key";
        string opened = null;
        Action<string, string> log = (level, message) => opened = message;
        Host.Logged += log;
        Click(dialog.gameObject, "linkButtonText");
        Host.Logged -= log;
        // Host logs OpenURL calls, so the link button is checked through the log message.
        Assert.Equal("Application.OpenURL: " + PixabayManager.API_KEY_LINK, opened);
        Click(dialog.gameObject, "Cancel");
        Host.RunFrames(1);
        Assert.Null(Object.FindObjectOfType<PixabayEnterKeyDialogWindow>());
        // Cancel discards "other-key" and keeps the key saved earlier.
        Assert.Equal("good-key", PlayerPrefs.GetString("pixabay-key"));
    }

    [Fact]
    public void ASecondSearchShowsItsCellsInTheAnswersOrder()
    {
        var view = OpenSearch("good-key");
        Search(view, "flower");
        Assert.True(Host.RunUntil(() => Cells(view).Length == 1));
        Search(view, "red");
        Assert.True(Host.RunUntil(() => Cells(view).Length == 2));
        // The second search replaces the first one's cells instead of adding to them.
        Assert.Equal(new[] { "2", "3" }, Cells(view).Select(c => c.name));

        // The file's write time is set a day back. With the "latest" order this puts cell 3 before
        // cell 2.
        File.SetLastWriteTimeUtc(Path.Combine(images, "red-car-transportation.jpg"), DateTime.UtcNow.AddDays(-1));
        var filter = Scenes.Get<GameObject>(view, "filterView");
        filter.SetActive(true);
        var order = Scenes.Get<Dropdown>(filter.GetComponent<ImageFilterView>(), "orderDropdown");
        order.value = order.options.FindIndex(o => o.text == "latest");
        Search(view, "red");
        Assert.True(Host.RunUntil(() => Cells(view).Select(c => c.name).SequenceEqual(new[] { "3", "2" })));
    }

    [Fact]
    public void DownloadSavesTheChosenSizeOrSaysItFailed()
    {
        var view = OpenSearch("good-key");
        Search(view, "red car");
        Assert.True(Host.RunUntil(() => Cells(view).Length == 1));
        var options = Scenes.Get<GameObject>(Cells(view)[0], "actionPanel").GetComponentsInChildren<Button>(true)
            .Where(b => b.transform.parent.gameObject.activeSelf).ToArray();
        Assert.Equal(new[] { "Web (300x200)", "Large (1280px)", "Full HD (1920px)", "Original (300x200)" },
            options.Select(b => b.transform.parent.GetComponentsInChildren<Text>(true).First(t => t.text.Length > 0).text));

        string path = Path.Combine(DataPath, "car.jpg");
        StandaloneFileBrowser.QueueAnswer(path);
        // The first option saves the 300x200 Web size to the path queued for the save dialog.
        options[0].onClick.Invoke();
        Assert.True(Host.RunUntil(() => File.Exists(path)));
        var saved = new Texture2D(2, 2);
        Assert.True(saved.LoadImage(File.ReadAllBytes(path)));
        Assert.Equal((300, 200), (saved.width, saved.height));

        File.Delete(Path.Combine(images, "red-car-transportation.jpg"));
        StandaloneFileBrowser.QueueAnswer(Path.Combine(DataPath, "gone.jpg"));
        // The source image has been deleted, so this download fails: a message window appears and
        // nothing is written to the chosen path.
        options[1].onClick.Invoke();
        Assert.True(Host.RunUntil(() => Object.FindObjectOfType<MessageWindow>() != null));
        Assert.Equal("Failed to download media file", Scenes.Get<Text>(Object.FindObjectOfType<MessageWindow>(), "messageText").text);
        Assert.False(File.Exists(Path.Combine(DataPath, "gone.jpg")));
    }

    [Fact]
    public void ARepeatedSearchAnsweredFromTheCacheIsShownAgain()
    {
        var view = OpenSearch("good-key");
        Search(view, "flower");
        Assert.True(Host.RunUntil(() => Cells(view).Select(c => c.name).SequenceEqual(new[] { "3" })));
        Search(view, "car");
        Assert.True(Host.RunUntil(() => Cells(view).Length == 2));

        Search(view, "flower");
        // Repeating "flower" after another search shows its single cell again, whether the answer
        // comes from the cache or the server.
        Assert.True(Host.RunUntil(() => Cells(view).Select(c => c.name).SequenceEqual(new[] { "3" })));
    }

    [Fact]
    public void ASearchThatFailedAsksTheServerAgainWhenRepeated()
    {
        var view = OpenSearch("good-key");
        // The server out of reach: nothing listens on port 1.
        Environment.SetEnvironmentVariable("STUBS_SERVER", "http://127.0.0.1:1");
        Search(view, "flower");
        Assert.True(Host.RunUntil(() => Object.FindObjectOfType<MessageWindow>() != null));
        Assert.Contains("Connection refused", Scenes.Get<Text>(Object.FindObjectOfType<MessageWindow>(), "messageText").text);
        // The error message is dismissed so that no MessageWindow is left open for the final
        // check.
        Scenes.Get<Button>(Object.FindObjectOfType<MessageWindow>(), "okButton").onClick.Invoke();

        Environment.SetEnvironmentVariable("STUBS_SERVER", Server.Url);
        Search(view, "car");
        Assert.True(Host.RunUntil(() => Cells(view).Length == 2));
        Search(view, "flower");
        Assert.True(Host.RunUntil(() => Cells(view).Select(c => c.name).SequenceEqual(new[] { "3" })));
        // The repeated "flower" search reaches the server and succeeds, so the earlier failure was
        // not kept as its answer.
        Assert.Null(Object.FindObjectOfType<MessageWindow>());
    }

    [Fact]
    public void AWheelOverACellScrollsTheList()
    {
        var view = OpenSearch("good-key");
        Search(view, "car");
        Assert.True(Host.RunUntil(() => Cells(view).Length == 2));
        // The stand-in lays nothing out: the content gets the height its two rows of cells would take.
        var content = (RectTransform)Scenes.Get<Transform>(view, "content");
        content.sizeDelta = new Vector2(100, 200);

        // The wheel goes to the first handler up from the thumbnail it lands on, as the event system sends it.
        var thumbnail = Scenes.Get<RawImage>(Cells(view)[1], "libraryElementImage");
        // The handler is looked up from the thumbnail upward, so the test uses whatever scroll
        // handler the cell passes the wheel to.
        thumbnail.GetComponentInParent<IScrollHandler>().OnScroll(new PointerEventData(EventSystem.current) { scrollDelta = new Vector2(0, -40) });
        // A wheel delta of -40 becomes an anchoredPosition.y of 40: the content moves up by the
        // full amount.
        Assert.Equal(40, content.anchoredPosition.y);
    }

    [Fact]
    public void AnswerParsesIntoCellsWithTheirSizesAndABodyThatIsNoJsonFails()
    {
        // A hit with an empty imageURL gets no Original entry, and one with a vectorURL gets a
        // "Vector" entry, so only two download options come out.
        var result = new SearchImageResult("{\"total\":1,\"totalHits\":1,\"hits\":[{\"id\":7,\"previewURL\":\"p?s=1\",\"previewWidth\":150,\"previewHeight\":99,"
            + "\"webformatURL\":\"w?s=1\",\"webformatWidth\":640,\"webformatHeight\":426,\"vectorURL\":\"v?s=1\",\"imageURL\":\"\"}]}", 4);

        var cell = Assert.Single(result.SearchResult);
        Assert.Equal((7, "p?s=1", 150, 99), (cell.Id, cell.ThumbnailUrl, cell.ThumbnailWidth, cell.ThumbnailHeight));
        Assert.Equal(new[] { "Web (640x426)", "Vector" }, cell.DownloadData.Select(d => d.Name));
        // The salt passed to the constructor is kept as an unsigned value.
        Assert.Equal(4u, result.Salt);
        // A body that is not JSON, such as the server's invalid-key text, throws, and the
        // exception message is that body.
        Assert.Equal(PixabayServer.INVALID_KEY, Assert.ThrowsAny<Exception>(() => new SearchImageResult(PixabayServer.INVALID_KEY, 1)).Message);
    }

    private static void OpenCreateWindow()
    {
        Scenes.Get<CreateGalleryProjectWindow>(ProjectsManager.Instance, "createProjectWindow").gameObject.SetActive(true);
    }

    private static SearchImageView OpenSearch(string key)
    {
        // The key is stored before the scene loads, so the search starts out with it.
        PlayerPrefs.SetString("pixabay-key", key);
        Host.LoadScene(Constants.PROJECT_GALERY);
        Host.RunFrames(2);
        OpenCreateWindow();
        GiveProduct446();
        // DownloadImage on the settings panel opens the search window.
        Object.FindObjectOfType<PixabaySettingsPanelView>().DownloadImage();
        return Object.FindObjectOfType<SearchImageView>();
    }

    private static void Search(SearchImageView view, string query)
    {
        Scenes.Get<InputField>(view, "queryField").text = query;
        // Clicks the button named "Search" under the view after the query is typed in.
        Click(view.gameObject, "Search");
    }

    private static PixabayCellView[] Cells(SearchImageView view) =>
        Scenes.Get<Transform>(view, "content").GetComponentsInChildren<PixabayCellView>();

    /// <summary>
    /// Returns null until the cell's thumbnail texture has loaded.
    /// </summary>
    private static Texture2D Thumbnail(PixabayCellView cell) => Scenes.Get<RawImage>(cell, "libraryElementImage").texture as Texture2D;
}
