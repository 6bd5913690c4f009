/*
 * Serializable record of one gallery project and its texture location.
 */
using System;
using UnityEngine;

[Serializable]
public class GalleryFile {
	public int projectID;
	public string projectName;
	public long createTime;
	public string texturePath;
	public string textureName;

	public Texture2D projectTexture;
}
