/*
 * Base for gallery items. It stores an item's ID, full name and owning ScrollRect, and shows a
 * shortened name in its label. It forwards scroll events so wheel input over an item still scrolls
 * the list. Subclasses supply the click, edit and remove handling.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public abstract class GalleryElement : MonoBehaviour {
	[SerializeField] protected int MAX_ELEMENT_NAME = 23;
	[SerializeField] protected int CORRECTED_LENGTH = 20;

	[SerializeField] protected Text elementNameLabel;

	protected string elementName = string.Empty;
	protected int elementID = -1;

	protected ScrollRect scrollRect;

	public string ElementName {
		get {
			return elementName;
		}
	}

	public int ElementID {
		get {
			return elementID;
		}
	}

	public void SetElementInfo(int elementID, string elementName, ScrollRect scrollRect) {
		elementNameLabel.text = CorrectElementName(elementName);
		this.elementName = elementName;
		this.elementID = elementID;
		this.scrollRect = scrollRect;
	}

	public void RenameElement(string newName) {
		elementNameLabel.text = CorrectElementName(newName);
		elementName = newName;
	}

	public void OnScroll(BaseEventData baseEventData) {
		scrollRect.OnScroll((PointerEventData)baseEventData);
	}

	public abstract void OnElementButtonClick ();

	public abstract void OnEditElementButtonClick ();

	public abstract void OnRemoveElementButtonClick ();

	/// <summary>
	/// With the default limits, a 30-character name becomes 20 characters plus "...", 23 in all;
	/// shorter names pass unchanged.
	/// </summary>
	public string CorrectElementName(string projectName) {
		if (projectName.Length > MAX_ELEMENT_NAME) {
			projectName = projectName.Substring(0, CORRECTED_LENGTH) + "...";
		}

		return projectName;
	}
}
