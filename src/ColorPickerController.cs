/*
 * Connects a uCPf ColorPicker on the same object to a hex input field and to Exit and Save
 * buttons. Awake moves the window's grandparent to the end of its siblings and resets Exit so it
 * only closes the window. Adding Save or Exit listeners clears _onExitExec. When that flag is
 * clear, RemoveAllListeners fires Exit once and re-enables the parent before it drops the picker's
 * change listeners. SetColor writes the colour and the hex text at once, but refreshes the picker
 * UI only after a short coroutine wait.
 */
using UnityEngine;
using uCPf;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;

public class ColorPickerController : MonoBehaviour {
   
    public Button ExitButton;
    public Button SaveButton;
    public InputField HEXText;

    private ColorPicker _colorPicker;
    /// <summary>
    /// True while Exit only closes the window; false once callers have attached their own Save or
    /// Exit behaviour.
    /// </summary>
    private bool _onExitExec=true;

    private void Awake()
    {
        transform.parent.parent.SetAsLastSibling();
        ResetExitButtonListeners();
        _colorPicker = GetComponent<ColorPicker>();
    }

    public void RemoveAllListeners()
    {
        if(!_onExitExec)
        {
            // Exit's listeners include CloseColorPicker, which hides the parent, so the parent is
            // switched back on right after.
            ExitButton.onClick.Invoke();
            transform.parent.gameObject.SetActive(true);
        }
        _colorPicker.OnChange.RemoveAllListeners();
    }

    public void AddListener(UnityAction<Color> listener)
    {
        _colorPicker.OnChange.AddListener(listener);
        // Adding SetHEXText keeps the hex field in step with every colour change; any exception
        // from adding it is swallowed.
        try
        {
            _colorPicker.OnChange.AddListener(SetHEXText);
        }
        catch { }
    }

    /// <summary>
    /// Save hands over the colour, updates the hex text, then runs Exit; each call replaces the
    /// Save listeners of the call before.
    /// </summary>
    public void AddListenerOnSave(UnityAction<Color> listener)
    {
        SaveButton.onClick.RemoveAllListeners();
        SaveButton.onClick.AddListener(delegate { listener.Invoke(_colorPicker.color); });
        try
        {
            SaveButton.onClick.AddListener(delegate { SetHEXText(_colorPicker.color); });
        }
        catch { }
        // Save finishes by invoking Exit, so whatever Exit listeners are set also run on save.
        SaveButton.onClick.AddListener(delegate { ExitButton.onClick.Invoke(); });
        _onExitExec = false;
    }

    public void AddListenerOnExit(UnityAction listener)
    {
        ExitButton.onClick.AddListener(listener);
        _onExitExec = false;
    }


    private void ResetExitButtonListeners()
    {
        //close window
        ExitButton.onClick.RemoveAllListeners();
        ExitButton.onClick.AddListener(CloseColorPicker);
    }

    public void CloseColorPicker()
    {
        // Restoring the single close listener drops every caller-added Exit handler, so the next
        // opening starts with Exit only closing the window.
        ResetExitButtonListeners();
        _onExitExec = true;
        transform.parent.gameObject.SetActive(false);
    }

    // set HEX and Color
    public void SetHEX(string HEX)
    {
        SetColor(HEXConverter.hexToColor(HEX));
    }

    //sets just HEX field
    public void SetHEXText(Color color)
    {
        HEXText.text = HEXConverter.colorToHex(color);
    }

    public void SetColor(Color color)
    {
        _colorPicker.hsv = color;
        HEXText.text = HEXConverter.colorToHex(color);
        // The picker's own UI is redrawn after a 0.01 second wait, not in this call.
        StartCoroutine(UpdateColorPickerAfterDelay(0.01f));
    }

    IEnumerator UpdateColorPickerAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        _colorPicker.UpdateUI();
    }
}
