/*
 * Swaps the system cursor to a hand texture while the pointer is over an element, and restores the
 * default cursor on exit, on request, and when the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class CursorHelper : MonoBehaviour {
	[SerializeField] private Texture2D handCursor;

	private const float HALF = 2f;

	public void OnPointerEnter() {
		// Dividing by HALF puts the hotspot at the texture's center; for example, a 32×32 texture
		// gives (16, 16).
		Cursor.SetCursor(handCursor, new Vector2(handCursor.width / HALF, handCursor.height / HALF), CursorMode.Auto);
	}

	public void OnPointerExit() {
		Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
	}

	public void ChangeCursor(bool value) {
		if (value) {
			Cursor.SetCursor(handCursor, new Vector2(handCursor.width / HALF, handCursor.height / HALF), CursorMode.Auto);	
		} else {
			Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
		}
	}

	public void OnDestroy() {
		Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
	}
}
