/*
 * Holds the serializable list of gallery projects and picks each new project ID as the largest
 * existing ID plus one.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GalleryProjectsLists {
	public List<GalleryFile> galleryFilesList = new List<GalleryFile>();

	public void Initialize() {
		galleryFilesList = new List<GalleryFile>();
	}

	/// <summary>
	/// For example, IDs 2, 7, 4 give 8, and an empty list gives 0.
	/// </summary>
	public int GetIndexForNewProject() {
		int result = 0;

		if (galleryFilesList.Count == 0) {
			return result;
		}

		foreach (GalleryFile galleryFile in galleryFilesList) {
			result = galleryFile.projectID > result ? galleryFile.projectID : result;
		}

		return result + 1;
	}
}
