using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Events;
using System.Collections.Generic;

public class ToggleGroupController : ToggleGroup
{
    /// <summary>
    /// Fires onValueChanged(true) again for each toggle that is on, so its handlers reapply without
    /// any state change.
    /// </summary>
    public void InvokeActiveToggle ()
    {
        IEnumerable<Toggle> activeToggle = ActiveToggles ();
        foreach (Toggle t in activeToggle)
        {
            t.onValueChanged.Invoke (true);
        }
    }
    public void On ()
    {

    }
}
