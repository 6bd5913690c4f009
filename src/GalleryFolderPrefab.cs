/*
 * Folder tile that shows a project count and routes open, edit and remove clicks to
 * FoldersManager; an edit loads the folder before opening the name panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class GalleryFolderPrefab : GalleryElement {
	[SerializeField] private Text elementsCount;

	private const string PROJECTS = " PROJECT(s)";
	private const string EMPTY = "EMPTY";

	/// <summary>
	/// A count of 0 shows "EMPTY"; a count of 3 shows "3 PROJECT(s)".
	/// </summary>
	public void UpdateProjectsCount(int count) {
		if (count == 0) {
			elementsCount.text = EMPTY;
		} else {
			elementsCount.text = count.ToString() + PROJECTS;
		}
	}

	/// <summary>
	/// The label is set without CorrectElementName shortening.
	/// </summary>
	public void SetFolderInfo(int elementID, string elementName, ScrollRect scrollRect) {
		elementNameLabel.text = elementName;
		TextUtils.GetString(elementName, 150f, elementNameLabel);

		this.elementID = elementID;
		this.elementName = elementName;
		this.scrollRect = scrollRect;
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
