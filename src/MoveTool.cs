/*
 * Switches move mode from a toggle's value: while on, it broadcasts ChangeCursor through this
 * object's hierarchy, disables the event trigger and sends ControlTheRaycast to the objects under
 * parentOfAllTexts.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MoveTool : MonoBehaviour
{
	[SerializeField]
	private EventTrigger eventTrigger;

	[SerializeField]
	private Toggle moveTool;

	[SerializeField]
	private GameObject parentOfAllTexts;

	private void OnValidate()
	{
		if (eventTrigger && !moveTool)
		{
		}
	}

	public void OnValueChanged(bool value)
	{
		BroadcastMessage("ChangeCursor", value);
		eventTrigger.enabled = !value;
		parentOfAllTexts.BroadcastMessage("ControlTheRaycast", value, SendMessageOptions.DontRequireReceiver);
	}
}
