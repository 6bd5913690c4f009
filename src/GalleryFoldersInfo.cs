/*
 * Serializable list of folders, with helpers for new IDs and in-place replacement.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GalleryFoldersInfo {
	public List<GalleryFolder> galleryFolderList = new List<GalleryFolder> ();

	/// <summary>
	/// Returns the largest ID plus one: IDs 0, 3, 1 give 4, and an empty list gives 0.
	/// </summary>
	public int GetIndexForNewFolder() {
		int result = 0;

		if (galleryFolderList.Count == 0) {
			return result;
		}

		foreach (GalleryFolder galleryFolder in galleryFolderList) {
			result = galleryFolder.folderID > result ? galleryFolder.folderID : result;
		}

		return result + 1;
	}

	/// <summary>
	/// Replaces the entry at the same index, keeping the list order that ApplySort relies on.
	/// </summary>
	public void UpdateFolderInfo(GalleryFolder galleryFolder) {
		int galleryFolderIndex = galleryFolderList.FindIndex(x => x.folderID == galleryFolder.folderID);
		galleryFolderList.RemoveAt(galleryFolderIndex);
		galleryFolderList.Insert(galleryFolderIndex, galleryFolder);
	}
}
