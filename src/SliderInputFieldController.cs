// Contolls tur InputField and slider that are the same value.
// Now you can increase value by either mouse or by typing with keyboard.
using UnityEngine;
using UnityEngine.UI;
using System;

public class SliderInputFieldController : MonoBehaviour {

    public Slider Slider;

    private InputField _input;
    private float _prevVal;

    /// <summary>
    /// The field is filled from the slider before listeners are attached. Slider moves then rewrite
    /// the text, typing moves the slider, and finishing an edit rewrites the text from the slider,
    /// replacing out-of-range input.
    /// </summary>
    private void Start()
    {
        _input = GetComponent<InputField>();
        SliderValueChange();

        Slider.onValueChanged.AddListener((float a) => { SliderValueChange(); });
        _input.onValueChanged.AddListener((string a) => { InputFieldChange(); });
        _input.onEndEdit.AddListener((string a) => { SliderValueChange(); });
    }

    public void InputFieldChange()
    {
        try
        {
            // Only values within the slider's range move it; non-numeric text, including an empty
            // field, logs the FormatException and leaves the slider as it was.
            if (float.Parse(_input.text) >= Slider.minValue && float.Parse(_input.text) <= Slider.maxValue)
            {
                Slider.value = float.Parse(_input.text);
            }
        }
        catch (FormatException flm)
        {
            Debug.Log("ERROR!!! " + flm.Message);
        }
    }

    public void SliderValueChange()
    {
        // Does nothing until Start has cached the InputField.
        if (_input != null)
        {
            // Long values are cut to five characters when a dot falls in the first four, else to
            // four: 0.123456 shows "0.123", 100.25 shows "100.2", and 3.5 stays as is.
            if (Slider.value.ToString().Length >= 5)
            {
                if (Slider.value.ToString().Substring(0, 4).Contains("."))
                {
                    _input.text = Slider.value.ToString().Substring(0, 5);
                }
                else
                {
                    _input.text = Slider.value.ToString().Substring(0, 4);
                }
            }
            else
            {
                _input.text = Slider.value.ToString();
            }
        }
    }
    public void StartChange()
    {
        // Stores the slider value at the start of a change in _prevVal.
        _prevVal = Slider.value;
    }
} 
