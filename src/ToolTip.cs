/*
 * Shows a tooltip frame at once and its content after a one-second delay; hiding or disabling the
 * component hides the frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ToolTip : MonoBehaviour
{
    [SerializeField]
    GameObject toolTip, toolTipContent;

    public void Start ()
    {
        toolTip.SetActive (false);
    }

    public void OnDisable ()
    {
        toolTip.SetActive (false);
    }

    //function to activate the tool tip with delay
    public void ShowToolTip ()
    {
        toolTip.SetActive (true);
        toolTipContent.SetActive (false);

        // Invoke calls ToolTipPanel by name after one second, unless HideToolTip cancels it first.
        Invoke ("ToolTipPanel", 1);
    }

    public void HideToolTip ()
    {
        toolTip.SetActive (false);
        // With no argument, CancelInvoke cancels every pending Invoke on this component.
        CancelInvoke ();
    }

    void ToolTipPanel ()
    {
        toolTipContent.SetActive (true);
    }
}
