/*
 * A Toggle whose Text label shows the checked or unchecked text and colour for its state, applied
 * once at Start and again on every value change.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleWithLabel : Toggle
{
    public Text toggleLabel;
    public string unCheckedLabelText = "OFF";
    public Color unCheckedLabelColor = Color.black;
    public string checkedLabelText = "ON";
    public Color checkedLabelColor = Color.black;

    protected override void Start()
    {
        SetTextLabelColorByToggleState();
        this.onValueChanged.AddListener((_) => { SetTextLabelColorByToggleState(); });
    }

    private void SetTextLabelColorByToggleState()
    {
        // Without an assigned label the toggle still works and nothing is written.
        if (!toggleLabel)
        {
            return;
        }

        toggleLabel.text = isOn ? checkedLabelText : unCheckedLabelText;
        toggleLabel.color = isOn ? checkedLabelColor : unCheckedLabelColor;
    }
}
