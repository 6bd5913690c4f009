/*
 * Serializable record of one folder and its project IDs.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GalleryFolder {
	public int folderID;
	public string folderName;
	public List<int> filesIDs;
	public string createTime;
}
