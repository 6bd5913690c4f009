/*
 * Folder row in a list view. It opens, edits or removes its folder through FoldersManager, shows
 * the creation time next to the name, and can switch both texts between normal and highlight
 * colors.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class GalleryFolderCellControl : GalleryElement {
	[SerializeField] private Text creationTime; 

	[SerializeField] private Color normalColor = Color.black;
	[SerializeField] private Color highlightColor = Color.grey;

	/// <summary>
	/// The parsed time, in the current culture's full date-time pattern, is appended to the label
	/// after " - " and also stored in the hidden creationTime text. An unparseable string makes
	/// DateTime.Parse throw.
	/// </summary>
	public void SetCreationTime(string time) {
		DateTime myDateTime = DateTime.Parse(time);

		elementNameLabel.text = elementNameLabel.text + " - " + myDateTime.ToString(CultureInfo.CurrentCulture.DateTimeFormat.FullDateTimePattern);

		creationTime.gameObject.SetActive(false);
		creationTime.text = myDateTime.ToString(CultureInfo.CurrentCulture.DateTimeFormat.FullDateTimePattern);
	}

	public void SwitchTextColors(bool isHighlighted) {
		if (isHighlighted) {
			elementNameLabel.color = highlightColor;
			creationTime.color = highlightColor;
		} else {
			elementNameLabel.color = normalColor;
			creationTime.color = normalColor;
		}
	}

	public override void OnElementButtonClick() {
		FoldersManager.Instance.OpenFolder(elementID);
	}

	public override void OnEditElementButtonClick() {
		FoldersManager.Instance.EditFolder(elementID);
		FoldersManager.Instance.ShowFolderNamePanel();
	}

	public override void OnRemoveElementButtonClick() {
		FoldersManager.Instance.RemoveFolder(elementID);
	}
}
