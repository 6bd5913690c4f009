/*
 * Keeps the gallery's folder data and mirrors every folder as two UI elements, one in the default
 * view and one in the simple view, matched by folder ID. Creating or editing a folder takes two
 * steps. First, ShowFolderNamePanel (called after EditFolder when editing) puts ProjectsManager
 * into move state, so clicked projects toggle into selectedProjectsIDs. Then ApplyFolderSettings
 * or CancelFolderSettings ends that state. Opening a folder swaps the folder list for that
 * folder's projects, and BackToProject returns to the root view. Removal asks for confirmation
 * first and also deletes the folder's projects.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using PicAnimate.ProjectGallery;

public class FoldersManager : MonoBehaviour {
	/// <summary>
	/// Open-folder names longer than 53 characters are cut to 50 plus "...", so the header shows at
	/// most 53 characters.
	/// </summary>
	private const int MAX_ELEMENT_NAME = 53;
	private const int CORRECTED_LENGTH = 50; 

	[Header("Folder Prefabs")]
	[SerializeField] private GameObject defaultFolderPrefab;
	[SerializeField] private GameObject simpleFolderPrefab;

	[Header("Content")]
	[SerializeField] private Transform defaultFolderContentTransform;
	[SerializeField] private Transform simpleFolderContentTransform;

	[Header("Create Folder Button")]
	[SerializeField] private GameObject createFolderButton;

	[Header("Back To Project Button")]
	[SerializeField] private GameObject backToProjectButton;

	[Header("Input Folder Name field")]
	[SerializeField] private GameObject folderNamePanel;
	[SerializeField] private InputField folderNameInputField;

	[Header("Current Opened Folder")]
	[SerializeField] private GameObject currentOpenedFolder;
	[SerializeField] private Text currentOpenedFolderName;

	[Header("New Project In Folder")]
	[SerializeField] private GameObject newProjectInFolder;

	[Header("Confirm Remove Window")]
	[SerializeField] private GameObject removeFolderConfirmWindow;
	[SerializeField] private Text confirmRemoveFolderText;

	private GalleryFoldersInfo galleryFoldersInfo;
	/// <summary>
	/// These are parallel view lists: AddFolderToGallery adds one element to each for a folder, and
	/// lookups match ElementID against folderID.
	/// </summary>
	private List<GalleryFolderPrefab> defaultFolderPrefabsList;
	private List<SimpleGalleryFolderPrefab> simpleFolderPrefabsList;

	/// <summary>
	/// Holds the project IDs picked while the name panel is open. ApplyFolderSettings copies them
	/// into the folder, and opening a folder reloads them from its filesIDs.
	/// </summary>
	private List<int> selectedProjectsIDs;
	/// <summary>
	/// Holds the folder being opened, edited or removed. It is null while a new folder is being
	/// created, which is how ShowFolderNamePanel and ApplyFolderSettings tell creating from
	/// editing.
	/// </summary>
	private GalleryFolder currentFolder;
	/// <summary>
	/// True while a folder's contents are on screen; it decides where cancelling and removal return
	/// to.
	/// </summary>
	private bool inFolder;

	private static FoldersManager instance;

	public static FoldersManager Instance {
		get {
			return instance;
		}
	}

	/// <summary>
	/// Instance points to the most recently awakened manager until OnDestroy clears it; other
	/// gallery classes call into it from their click handlers.
	/// </summary>
	public void Awake() {
		instance = this;

		galleryFoldersInfo = new GalleryFoldersInfo();
		selectedProjectsIDs = new List<int>();

		defaultFolderPrefabsList = new List<GalleryFolderPrefab>();
		simpleFolderPrefabsList = new List<SimpleGalleryFolderPrefab>();
	}

	public GalleryFoldersInfo GetFoldersInfo() {
		return galleryFoldersInfo;
	}

	#region Create folder or edit folder settings
	public void ShowFolderNamePanel() {
		backToProjectButton.SetActive(false);
		newProjectInFolder.SetActive(false);
		createFolderButton.SetActive(false);
		currentOpenedFolder.SetActive(false);

		folderNamePanel.SetActive(true);
		HideFolders();

		// In edit mode, the folder's current file IDs go to ProjectsManager's move state. A new
		// folder gets an empty name field and null instead.
		if (currentFolder != null) {
			ProjectsManager.Instance.SetMoveState(true, currentFolder.filesIDs);
		} else {
			folderNameInputField.text = string.Empty;
			ProjectsManager.Instance.SetMoveState(true, null);
		}
	}

	/// <summary>
	/// Drops the picked IDs without touching the folder data. Outside a folder it also clears
	/// currentFolder, so the next ShowFolderNamePanel starts a new folder.
	/// </summary>
	public void CancelFolderSettings() {
		folderNamePanel.SetActive(false);
		ProjectsManager.Instance.SetMoveState(false, null);
		selectedProjectsIDs.Clear();

		if (!inFolder) {
			ProjectsManager.Instance.ShowRootAndFolderPrejects(-1);

			createFolderButton.SetActive(true);
			currentFolder = null;
			ShowFolders();
		} else {
			ProjectsManager.Instance.ShowProjectsByIdList(currentFolder.filesIDs);

			backToProjectButton.SetActive(true);
			newProjectInFolder.SetActive(true);
			currentOpenedFolder.SetActive(true);
		}
	}

	public void ApplyFolderSettings() {
		// Trimming first means a name of only spaces counts as empty; nothing then happens and the
		// panel stays open.
		folderNameInputField.text = folderNameInputField.text.Trim();

		if (!string.IsNullOrEmpty(folderNameInputField.text)) {
			// When editing, the name and file list are overwritten with the panel's values. A copy
			// of the selection is stored, so clearing the selection at the end leaves the folder
			// intact.
			if (currentFolder != null) {
				currentFolder.folderName = folderNameInputField.text;
				currentFolder.filesIDs = new List<int>(selectedProjectsIDs);

				galleryFoldersInfo.UpdateFolderInfo(currentFolder);
				UpdateFolderDescription(currentFolder);

				inFolder = true;
				OpenFolder(currentFolder.folderID);

				backToProjectButton.SetActive(true);
				newProjectInFolder.SetActive(true);
				currentOpenedFolder.SetActive(true);
			} else {
				GalleryFolder galleryFolder = new GalleryFolder();
				galleryFolder.folderName = folderNameInputField.text;
				galleryFolder.filesIDs = new List<int> (selectedProjectsIDs);
				// The time is kept as a string and read back by DateTime.Parse in SortByDate, so
				// it must stay parseable.
				galleryFolder.createTime = System.DateTime.Now.ToString();
			
				inFolder = true;

				// CreateFolder assigns the folder ID, so it must run before OpenFolder looks that
				// ID up.
				CreateFolder(galleryFolder);
				OpenFolder(galleryFolder.folderID);
			}

			folderNamePanel.SetActive(false);
			backToProjectButton.SetActive(true);

			ProjectsManager.Instance.SetMoveState(false, null);

			// Both branches end with OpenFolder, which sets currentFolder when the ID is found, so
			// the folder's projects are listed here.
			if (currentFolder != null) {
				ProjectsManager.Instance.ShowProjectsByIdList(currentFolder.filesIDs);
			}

			selectedProjectsIDs.Clear();
		}
	}
	#endregion

	#region Creating, removing, renaming and opening folders
	/// <summary>
	/// New IDs are the largest existing ID plus one, so a new folder never reuses an ID already in
	/// the list. The data entry is added before the UI elements, and UpdateGalleryState runs last.
	/// </summary>
	public void CreateFolder(GalleryFolder galleryFolder) {
		galleryFolder.folderID = galleryFoldersInfo.GetIndexForNewFolder();
		galleryFoldersInfo.galleryFolderList.Add(galleryFolder);

		AddFolderToGallery(galleryFolder);

		ProjectsGalleryExplorer.Instance.UpdateGalleryState();
	}

	/// <summary>
	/// A prefab lacking the expected component is still instantiated but is not tracked, so later
	/// lookups by ID skip it. A null filesIDs counts as 0 projects.
	/// </summary>
	private void AddFolderToGallery(GalleryFolder galleryFolder) {
		GameObject galleryFolderPrefab = Instantiate(defaultFolderPrefab);
		galleryFolderPrefab.transform.SetParent(defaultFolderContentTransform, false);

		GalleryFolderPrefab galleryFolderComponent = galleryFolderPrefab.GetComponent<GalleryFolderPrefab>();
		if (galleryFolderComponent != null) {
			galleryFolderComponent.SetFolderInfo(galleryFolder.folderID, galleryFolder.folderName, ProjectsGalleryExplorer.Instance.DefaultScroolRect);
			galleryFolderComponent.UpdateProjectsCount(galleryFolder.filesIDs == null ? 0 : galleryFolder.filesIDs.Count);

			defaultFolderPrefabsList.Add(galleryFolderComponent);
		}

		GameObject simpleFolderPrefabObj = Instantiate(simpleFolderPrefab);
		simpleFolderPrefabObj.transform.SetParent(simpleFolderContentTransform, false);

		SimpleGalleryFolderPrefab simpleFolderComponent = simpleFolderPrefabObj.GetComponent<SimpleGalleryFolderPrefab>();
		if (simpleFolderComponent != null) {
			simpleFolderComponent.SetElementInfo(galleryFolder.folderID, galleryFolder.folderName, ProjectsGalleryExplorer.Instance.SimpleScroolRect);
			simpleFolderComponent.SetCreationTime(galleryFolder.createTime);

			simpleFolderPrefabsList.Add(simpleFolderComponent);
		}
	}

	public void RemoveFolder() {
		if (currentFolder != null) {
			RemoveFolder(currentFolder.folderID);
		}
	}

	/// <summary>
	/// Only selects the folder and opens the confirmation window. The deletion itself waits for
	/// ConfirmRemoveWindow, which acts on currentFolder.
	/// </summary>
	public void RemoveFolder(int folderID) {
		currentFolder = galleryFoldersInfo.galleryFolderList.Find(x => x.folderID == folderID);

		if (IsFolderEmpty(folderID)) {
			confirmRemoveFolderText.text = "Are you sure want to delete the folder?";
		} else {
			confirmRemoveFolderText.text = "WARNING: You are about to delete both the folder and all the animations inside it. Do you want to proceed?";
		}

		removeFolderConfirmWindow.SetActive(true);
	}

	/// <summary>
	/// Returns string.Empty when no folder has the ID.
	/// </summary>
	private string GetFolderNameByID(int folderId) {
		GalleryFolder galleryFolder = galleryFoldersInfo.galleryFolderList.Find(x => x.folderID == folderId);

		if (galleryFolder != null) {
			return galleryFolder.folderName;
		}

		return string.Empty;
	}

	/// <summary>
	/// An ID with no matching folder counts as empty.
	/// </summary>
	private bool IsFolderEmpty(int folderID) {
		GalleryFolder galleryFolder = galleryFoldersInfo.galleryFolderList.Find(x => x.folderID == folderID);

		if (galleryFolder != null) {
			if (galleryFolder.filesIDs.Count > 0) {
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Deletes the folder's projects first, then the folder data, then both UI elements; a missing
	/// element is only logged. UpdateGalleryState runs once at the end.
	/// </summary>
	private void RemoveFolderFromGallery(GalleryFolder galleryFolder) {
		if (galleryFolder.filesIDs != null) {
			foreach (int fileID in galleryFolder.filesIDs) {
				ProjectsManager.Instance.RemoveProject(fileID, false); // second param is unnecessary case with UpdateGalleryState method
			}
		}

		galleryFoldersInfo.galleryFolderList.Remove(galleryFolder);

		GalleryFolderPrefab defaultFolderPrefab = defaultFolderPrefabsList.Find(x => x.ElementID == galleryFolder.folderID);
		if (defaultFolderPrefab == null) {
			Debug.Log("You try remove not exist folder prefab.");
		} else {
			defaultFolderPrefabsList.Remove(defaultFolderPrefab);
			Destroy(defaultFolderPrefab.gameObject);
		}

		SimpleGalleryFolderPrefab simpleFolderPrefab = simpleFolderPrefabsList.Find(x => x.ElementID == galleryFolder.folderID);
		if (simpleFolderPrefab == null) {
			Debug.Log("You try remove not exist project simple prefab.");
		} else {
			simpleFolderPrefabsList.Remove(simpleFolderPrefab);
			Destroy(simpleFolderPrefab.gameObject);
		}
		ProjectsGalleryExplorer.Instance.UpdateGalleryState();
	}

	/// <summary>
	/// Inside a folder, removal returns to the root view through BackToProject; outside a folder it
	/// just forgets the removed folder.
	/// </summary>
	public void ConfirmRemoveWindow() {
		RemoveFolderFromGallery(currentFolder);

		if (inFolder) {
			BackToProject();
		} else {
			currentFolder = null;
		}
	}

	/// <summary>
	/// Edits the open folder: loads its name and files, then opens the name panel in edit mode.
	/// </summary>
	public void EditFolder() {
		if (currentFolder != null) {
			EditFolder(currentFolder.folderID);
			ShowFolderNamePanel();
		}
	}

	private void SelectFolderNameInputField() { // с задержкой в 0.1 секунду
		folderNameInputField.Select();
	}

	/// <summary>
	/// With the default -1, a folder is found only if one has that ID, and CreateFolder never
	/// assigns a negative one. On a miss, currentFolder becomes null and the name field is left as
	/// it is. The selection becomes a copy of the folder's files, so toggling projects leaves the
	/// folder unchanged until ApplyFolderSettings.
	/// </summary>
	public void EditFolder(int folderID = -1) {
		currentFolder = galleryFoldersInfo.galleryFolderList.Find(x => x.folderID == folderID);

		if (currentFolder != null) {
			folderNameInputField.text = currentFolder.folderName;

			Invoke("SelectFolderNameInputField", 0.1f);

			selectedProjectsIDs = new List<int>(currentFolder.filesIDs);
		}

		ProjectsManager.Instance.ShowRootAndFolderPrejects(folderID);
	}

	/// <summary>
	/// Resets to the root view: no open folder, an empty selection, the folder list visible and
	/// root projects shown.
	/// </summary>
	public void BackToProject() {
		inFolder = false;
		currentFolder = null;

		backToProjectButton.SetActive(false);
		currentOpenedFolder.SetActive(false);
		newProjectInFolder.SetActive(false);
		createFolderButton.SetActive(true);

		selectedProjectsIDs.Clear();
		// A New Project window of the folder closed without a project leaves nothing to add to it.
		ProjectsManager.Instance.addProjectToFolder = null;

		ShowFolders();
		ProjectsManager.Instance.ShowRootAndFolderPrejects(-1);
	}

	/// <summary>
	/// Refreshes the project list after outside changes; inside a folder, the selection is resynced
	/// from its filesIDs.
	/// </summary>
	public void UpdateFolderContent() {
		if (inFolder) {
			selectedProjectsIDs = new List<int> (currentFolder.filesIDs);
			ProjectsManager.Instance.ShowProjectsByIdList(currentFolder.filesIDs);
		} else {
			ProjectsManager.Instance.ShowRootAndFolderPrejects(-1);
		}
	}

	/// <summary>
	/// Showing and hiding act on both views at once.
	/// </summary>
	public void ShowFolders() {
		foreach (GalleryFolderPrefab galleryFolderPrefab in defaultFolderPrefabsList) {
			galleryFolderPrefab.gameObject.SetActive(true);
		}

		foreach (SimpleGalleryFolderPrefab simpleFolderPrefab in simpleFolderPrefabsList) {
			simpleFolderPrefab.gameObject.SetActive(true);
		}
	}
		
	public void HideFolders() {
		foreach (GalleryFolderPrefab galleryFolderPrefab in defaultFolderPrefabsList) {
			galleryFolderPrefab.gameObject.SetActive(false);
		}

		foreach (SimpleGalleryFolderPrefab simpleFolderPrefab in simpleFolderPrefabsList) {
			simpleFolderPrefab.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Toggles membership: a selection of {1, 4} given 4 becomes {1}, and given 2 becomes {1, 4,
	/// 2}.
	/// </summary>
	public void AddRemoveProjectIndex(int projectID) {
		if (selectedProjectsIDs.Contains(projectID)) {
			selectedProjectsIDs.Remove(projectID);
		} else {
			selectedProjectsIDs.Add(projectID);
		}
	}

	/// <summary>
	/// A deleted project leaves the selection.
	/// </summary>
	public void RemoveProjectIndex(int projectID) {
		selectedProjectsIDs.Remove(projectID);
	}

	/// <summary>
	/// An unknown ID leaves currentFolder null and changes nothing else.
	/// </summary>
	public void OpenFolder(int folderID) {
		currentFolder = galleryFoldersInfo.galleryFolderList.Find(x => x.folderID == folderID);

		if (currentFolder != null) {
			inFolder = true;

			string folderName = currentFolder.folderName;

			// A 60-character name shows its first 50 characters plus "...", 53 in all; names of up
			// to 53 characters show whole.
			if (folderName.Length > MAX_ELEMENT_NAME) {
				currentOpenedFolderName.text = folderName.Substring(0, CORRECTED_LENGTH) + "...";
			} else {
				currentOpenedFolderName.text = folderName;
			}

			selectedProjectsIDs = new List<int>(currentFolder.filesIDs);
			ProjectsManager.Instance.ShowProjectsByIdList(currentFolder.filesIDs);

			HideFolders();

			createFolderButton.SetActive(false);
			currentOpenedFolder.SetActive(true);
			newProjectInFolder.SetActive(true);

			backToProjectButton.SetActive(true);
		}
	}

	/// <summary>
	/// Refreshes both elements of a folder after it is renamed or its files change; a view with no
	/// element for that folder is skipped.
	/// </summary>
	public void UpdateFolderDescription(GalleryFolder galleryFolder) {
		GalleryFolderPrefab defaultFolderPrefab = defaultFolderPrefabsList.Find(x => x.ElementID == galleryFolder.folderID);
		if (defaultFolderPrefab != null) {
			defaultFolderPrefab.RenameElement(galleryFolder.folderName);
			defaultFolderPrefab.UpdateProjectsCount(galleryFolder.filesIDs == null ? 0 : galleryFolder.filesIDs.Count);
		}

		SimpleGalleryFolderPrefab simpleFolderPrefab = simpleFolderPrefabsList.Find(x => x.ElementID == galleryFolder.folderID);
		if (simpleFolderPrefab != null) {
			simpleFolderPrefab.RenameElement(galleryFolder.folderName);
			simpleFolderPrefab.SetCreationTime(galleryFolder.createTime);
		}
	}
	#endregion

	#region Create Project In Folder
	/// <summary>
	/// Stores a callback in ProjectsManager that files a project into the open folder.
	/// AddProjectToCurrentFolder clears it after one use, and BackToProject also clears it.
	/// </summary>
	public void CreateProjectInFolder() {
		ProjectsManager.Instance.addProjectToFolder = delegate(int projectID) {
			AddProjectToCurrentFolder(projectID);			
		};
	}

	/// <summary>
	/// Reuses the edit path. EditFolder loads the open folder's files into the selection, the new
	/// ID is toggled in, and ApplyFolderSettings saves the folder under its unchanged name and
	/// reopens it. This needs an open folder, and the ID must not already be in it, or the toggle
	/// would remove it.
	/// </summary>
	public void AddProjectToCurrentFolder(int projectID) {
		EditFolder(currentFolder.folderID);
		AddRemoveProjectIndex(projectID);
		ApplyFolderSettings();
		selectedProjectsIDs = new List<int>(currentFolder.filesIDs);
		ProjectsManager.Instance.addProjectToFolder = null;
	}
	#endregion

	#region Search Folder
	/// <summary>
	/// Matches substrings case-insensitively by applying ToUpper to both sides; a null or empty
	/// search shows every folder. For example, "pic" matches "My Pictures".
	/// </summary>
	public void SearchFolder(string searchText) {
		foreach (GalleryFolderPrefab galleryFolderPrefab in defaultFolderPrefabsList) {
			if (string.IsNullOrEmpty(searchText) || galleryFolderPrefab.ElementName.ToUpper().Contains(searchText.ToUpper())) {
				galleryFolderPrefab.gameObject.SetActive(true);
			} else {
				galleryFolderPrefab.gameObject.SetActive(false);
			}
		}

		foreach (SimpleGalleryFolderPrefab simpleFolderPrefab in simpleFolderPrefabsList) {
			if (string.IsNullOrEmpty(searchText) || simpleFolderPrefab.ElementName.ToUpper().Contains(searchText.ToUpper())) {
				simpleFolderPrefab.gameObject.SetActive(true);
			} else {
				simpleFolderPrefab.gameObject.SetActive(false);
			}
		}
	}
	#endregion

	#region Sort
	/// <summary>
	/// String.CompareTo orders names by the current culture.
	/// </summary>
	public void SortByName() {
		galleryFoldersInfo.galleryFolderList.Sort((gfFirst, gfSecond) => {
			return gfFirst.folderName.CompareTo(gfSecond.folderName);
		});

		ApplySort();
	}

	/// <summary>
	/// The comparison is negated, so the newest folder comes first. Every createTime must be
	/// parseable by DateTime.Parse, or the sort fails.
	/// </summary>
	public void SortByDate() {
		galleryFoldersInfo.galleryFolderList.Sort((gfFirst, gfSecond) => {
			DateTime gfFirstTime = DateTime.Parse(gfFirst.createTime);
			DateTime gfSecondTime = DateTime.Parse(gfSecond.createTime);

			return -gfFirstTime.CompareTo(gfSecondTime);
		});

		ApplySort();
	}

	/// <summary>
	/// Gives both elements of each folder the sibling index equal to its position in the sorted
	/// list, so the on-screen order follows the data order.
	/// </summary>
	private void ApplySort() {
		foreach (GalleryFolder galleryFolder in galleryFoldersInfo.galleryFolderList) {
			GalleryFolderPrefab galleryFolderPrefab = defaultFolderPrefabsList.Find(x => x.ElementID == galleryFolder.folderID);
			if (galleryFolderPrefab != null) {
				galleryFolderPrefab.transform.SetSiblingIndex(galleryFoldersInfo.galleryFolderList.IndexOf(galleryFolder));
			}

			SimpleGalleryFolderPrefab simpleFolderPrefab = simpleFolderPrefabsList.Find(x => x.ElementID == galleryFolder.folderID);
			if (simpleFolderPrefab != null) {
				simpleFolderPrefab.transform.SetSiblingIndex(galleryFoldersInfo.galleryFolderList.IndexOf(galleryFolder));
			}
		}
	}
	#endregion

	public int GetFoldersCount() {
		return galleryFoldersInfo.galleryFolderList.Count;
	}

	/// <summary>
	/// Destroys every folder element still alive and clears Instance; the null checks skip elements
	/// already destroyed.
	/// </summary>
	void OnDestroy() {
		foreach (GalleryFolderPrefab element in defaultFolderPrefabsList) {
			if (element != null && element.gameObject != null) {
				Destroy(element.gameObject);
			}
		}
		defaultFolderPrefabsList.Clear();

		foreach (SimpleGalleryFolderPrefab element in simpleFolderPrefabsList) {
			if (element != null && element.gameObject != null) {
				Destroy(element.gameObject);
			}
		}
		simpleFolderPrefabsList.Clear();

		instance = null;
	}
}
