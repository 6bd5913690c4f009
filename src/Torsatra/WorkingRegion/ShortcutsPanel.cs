/*
 * Raises the static WorkingRegionHotKeys.SHORTCUTS_PANEL_ACTIVE flag only while this panel is
 * enabled, and passes the scroll events it receives on to the tooltip scroll view.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Torsatra.WorkingRegion
{
	public class ShortcutsPanel : MonoBehaviour
	{
		[SerializeField]
		private ScrollRect toolTipScroll;

		public void OnEnable()
		{
			WorkingRegionHotKeys.SHORTCUTS_PANEL_ACTIVE = true;
		}

		public void OnDisable()
		{
			WorkingRegionHotKeys.SHORTCUTS_PANEL_ACTIVE = false;
		}

		public void OnScroll(BaseEventData eventData)
		{
			toolTipScroll.OnScroll((PointerEventData)eventData);
		}
	}
}
