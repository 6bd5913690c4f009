/*
 * A ToggleGroup that can send true to the change event of each active toggle, re-running its
 * listeners without changing any toggle.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Events;
using System.Collections.Generic;

public class ToggleGroupController : ToggleGroup
{
    public void InvokeActiveToggle ()
    {
        foreach (Toggle t in ActiveToggles ())
        {
            t.onValueChanged.Invoke (true);
        }
    }
    public void On ()
    {

    }
}
