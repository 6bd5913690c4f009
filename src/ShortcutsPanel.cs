/*
 * Shortcuts help panel: sets a hot-key flag while open, resets its scroll content to anchored
 * position zero on each opening, and forwards scroll events to the ScrollRect.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ShortcutsPanel : MonoBehaviour
{
    [SerializeField]
    ScrollRect toolTipScroll;

    public void OnEnable ()
    {
        WorkingRegionHotKeys.SHORTCUTS_PANEL_ACTIVE = true;
        toolTipScroll.content.anchoredPosition = Vector2.zero;
    }

    public void OnDisable ()
    {
        WorkingRegionHotKeys.SHORTCUTS_PANEL_ACTIVE = false;
    }

    public void OnScroll (BaseEventData eventData)
    {
        // The event is cast to PointerEventData, the type a scroll event carries.
        toolTipScroll.OnScroll ((PointerEventData)eventData);
    }
}
