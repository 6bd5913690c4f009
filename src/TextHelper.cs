/*
 * Colors a Text and sets its on/off label to match a Toggle's state.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextHelper : MonoBehaviour {
	#region Constant
	/// <summary>
	/// Dividing the channels by 255 gives Unity's 0–1 range; for example, 168 becomes about 0.66.
	/// </summary>
	private static Color TEXT_ON = new Color(0, 100, 168, 255) / 255;
	private static Color TEXT_OFF = new Color (168, 168, 168, 255) / 255;
	#endregion

	public static void ChangeTextAndColor (Text textComponent, Toggle toggleComponent) {
		textComponent.color = toggleComponent.isOn ? TEXT_ON : TEXT_OFF;
		textComponent.text = toggleComponent.isOn ? Constants.ON : Constants.OFF;
	}
}
