/*
 * Registers its panel with ToggleController in Start and shows or hides it through that
 * controller; selecting either the area-to-mask or the area-to-animate option hides the panel,
 * while deselecting leaves it as it is.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutomatedMaskToolPanel : MonoBehaviour
{

    [Header("Automated Mask Tool")]
    [SerializeField] private Toggle automatedMaskToolToggle;
    [SerializeField] private GameObject automatedMaskToolPanel;

    public void Start()
    {
        ToggleController.Instance.RegisterToggleGroupPanel(automatedMaskToolPanel);
    }

    public void ShowHidePanel(bool state)
    {
        ToggleController.Instance.SetToggleGroupState(automatedMaskToolPanel, state);
    }

    public void OnAreaToMask(bool state)
    {
        if (state)
        {
            ShowHidePanel(false);
        }
    }

    public void OnAreaToAnimate(bool state)
    {
        if (state)
        {
            ShowHidePanel(false);
        }
    }

}
