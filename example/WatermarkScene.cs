// The working region's watermark: the sub menu (add or replace, remove, configure) opened by its
// toggle, its initializer, the configure panel (opacity slider, content mode list), and the layer:
// the laid-out watermark image seen by the texture camera (RendererWireFrame), its controller, and
// the post process on the render camera that lays that texture over the picture.
using System;
using Torsatra.Watermark;
using Torsatra.Watermark.RealtimeTexture;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class Scenes
{
    static partial void BuildWatermark(GameObject canvas)
    {
        var postProcess = Object.FindObjectOfType<RenderManager>().gameObject.AddComponent<WatermarkPostProcess>();
        Set(postProcess, "material", new Material(Shader.Find("Hidden/Watermark")));

        // Built inactive so the image and its rect are joined before the Awakes.
        var layer = Child(canvas, "WatermarkLayer", false);
        var renderer = Child(layer, "TextureCamera").AddComponent<RendererWireFrame>();
        var controller = Child(layer, "WatermarkImage").AddComponent<WatermarkController>();
        var image = controller.gameObject.AddComponent<RawImage>();
        Replace(controller, "watermarkRawImage", image);
        Replace(controller, "watermarkImageRectTransform", image.rectTransform);
        var wireFrame = layer.AddComponent<WatermarkWireFrame>();
        Set(wireFrame, "watermarkPostProcess", postProcess);
        Set(wireFrame, "watermarkController", controller);
        Set(wireFrame, "rendererWireFrame", renderer);
        layer.SetActive(true);

        var menuObject = Child(canvas, "WatermarkSubMenu", false);
        var menu = menuObject.AddComponent<WatermarkSubMenu>();
        Get<Button>(menu, "addReplaceButton").onClick.AddPersistentListener(menu.ShowLoadWatermarkImageDialog);
        Get<Button>(menu, "removeButton").onClick.AddPersistentListener(menu.ShowRemoveWatermarkConfirmationDialog);
        Child(canvas, "WatermarkToggle").AddComponent<Toggle>().onValueChanged.AddPersistentListener(menuObject.SetActive);

        // Configure: the opacity slider shows the change live and records one undo step on release.
        var configure = Child(canvas, "WatermarkConfigure", false);
        Get<Button>(menu, "configureButton").onClick.AddPersistentListener(() => configure.SetActive(true));
        var opacity = Child(configure, "Opacity").AddComponent<Slider>();
        opacity.minValue = 0f;
        opacity.maxValue = 1f;
        opacity.value = 0.5f;
        opacity.onValueChanged.AddPersistentListener(v => WatermarkManager.Singleton.SetOpaque(v));
        Trigger(opacity.gameObject, EventTriggerType.PointerUp, _ => WatermarkManager.Singleton.SetOpaque());
        var mode = Child(configure, "ContentMode").AddComponent<Dropdown>();
        foreach (var name in Enum.GetNames(typeof(WatermarkContentMode)))
        {
            mode.options.Add(new Dropdown.OptionData(name));
        }
        mode.onValueChanged.AddPersistentListener(i => WatermarkManager.Singleton.SetContentMode((WatermarkContentMode)i));
        Button(configure, "Close", () => configure.SetActive(false));

        var initializer = Child(canvas, "WatermarkSubMenuInitializer").AddComponent<WatermarkSubMenuInitializer>();
        initializer.onInit = new UnityEvent();
        initializer.onInit.AddPersistentListener(menu.InitWatermarkSubmenuSubscription);
    }
}
