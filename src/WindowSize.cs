/*
 * Keeps the window at least 800 by 600 pixels and raises OnScreenResolutionChanged when its size
 * changes. Instance creates a holder object if none exists yet.
 */
using UnityEngine;
using UnityEngine.Events;

public class WindowSize : MonoBehaviour
{
    private const int MIN_WIDTH = 800;
    private const int MIN_HEIGHT = 600;

    private bool needResize = false;
    private int lastScreenWidth;
    private int lastScreenHeight;

    internal UnityEvent OnScreenResolutionChanged = new UnityEvent();
    private static WindowSize instance;

    public static WindowSize Instance
    {
        get
        {
            // With no instance yet, a new "WindowSize" object is created, and its Awake sets the
            // instance.
            if (instance == null)
            {
                GameObject obj = new GameObject("WindowSize");
                instance = obj.AddComponent<WindowSize>();
            }
            return instance;
        }
    }

    public void Awake()
    {
        lastScreenWidth = Screen.width;
        lastScreenHeight = Screen.height;

        DontDestroyOnLoad(this);
        instance = this;
    }

    public void Update()
    {
        int width = Screen.width;
        int height = Screen.height;

        // Sizes below the minimum are raised. For example, a window of 700 by 650 is reset to 800
        // by 650.
        if (width < MIN_WIDTH)
        {
            width = MIN_WIDTH;
            needResize = true;
        }

        if (height < MIN_HEIGHT)
        {
            height = MIN_HEIGHT;
            needResize = true;
        }

        if (needResize)
        {
            Screen.SetResolution(width, height, Screen.fullScreen);
            needResize = false;
        }

        // This compares the raised size, so the event fires once for the corrected size and not
        // again on the next frame.
        if(lastScreenWidth != width || lastScreenHeight != height)
        {
            lastScreenWidth = width;
            lastScreenHeight = height;

            OnScreenResolutionChanged.Invoke();
        }
    }
}
