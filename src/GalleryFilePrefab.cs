/*
 * Shows one project tile. A click either opens the project in the working scene or, in move mode,
 * toggles the project in FoldersManager's folder selection. Move mode disables the EventTrigger
 * and marks selection with either a background image or a checkmark.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using PicAnimate.ProjectGallery;

public class GalleryFilePrefab : GalleryElement {
	[Header("")]
	[SerializeField] private Button elementButton;
	[SerializeField] private EventTrigger eventTrigger;
	[SerializeField] private Image backgroundImage;
	[SerializeField] private Image checkmarkImage;

	private bool moveMode;

	public void SetFileInfo(int elementID, string elementName, Texture2D elementTexture, ScrollRect scrollRect) {
		// The sprite covers the whole texture and has a centered pivot.
		Sprite elementSprite = Sprite.Create(elementTexture, new Rect(0f, 0f, elementTexture.width, elementTexture.height), new Vector2(0.5f, 0.5f), 100f);

		elementNameLabel.text = elementName;
		TextUtils.GetString(elementName, 150f, elementNameLabel);
		elementButton.image.sprite = elementSprite;

		this.elementID = elementID;
		this.elementName = elementName;
		this.scrollRect = scrollRect;
	}

	public override void OnElementButtonClick() {
		if (moveMode) {
			ChangeMoveState ();
			FoldersManager.Instance.AddRemoveProjectIndex (elementID);
			ProjectsManager.Instance.UpdateSimplePrefabsMoveState (elementID);
			return;
		}

		// The gallery is saved before the working scene is loaded.
		ProjectsManager.Instance.OpenProjectByID(elementID);
		ProjectsGalleryExplorer.Instance.Save();
		Loader.instance.LoadScene (Constants.WORKING_REGION);
	}

	public void ChangeMoveState() {
		// Flipping both stays consistent only because SetMoveMode set the two images opposite to
		// each other on entry.
		backgroundImage.enabled = !backgroundImage.enabled;
		checkmarkImage.enabled = !checkmarkImage.enabled;
	}

	public override void OnEditElementButtonClick() {
		ProjectsGalleryExplorer.Instance.ShowRenameWindow(elementID, elementName);
	}

	public override void OnRemoveElementButtonClick() {
		ProjectsManager.Instance.RemoveProject(elementID, true);
	}

	public void SetMoveMode(bool enabled, bool selected) {
		moveMode = enabled;

		eventTrigger.enabled = !enabled;

		if (enabled) {
			// A selected tile shows the checkmark and an unselected one shows the background;
			// leaving move mode hides both.
			backgroundImage.enabled = !selected;
			checkmarkImage.enabled = selected;
		} else {
			backgroundImage.enabled = enabled;
			checkmarkImage.enabled = enabled;
		}
	}
}
