/*
 * Shows one folder in the gallery. Its click, edit and remove buttons pass the folder's ID to the
 * FoldersManager singleton. The creation time is parsed from a string, appended to the name label,
 * and both labels are coloured by selection state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PicAnimate.ProjectGallery 
{
    public class SimpleGalleryFolderPrefab : GalleryElement
    {
        [SerializeField] private Text creationTime;

        public void SetCreationTime(string time)
        {
            // DateTime.Parse follows the current culture and throws FormatException on text it
            // cannot read.
            DateTime dt = DateTime.Parse(time);
            elementNameLabel.text = elementNameLabel.text + " - " + dt.ToString(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FullDateTimePattern);
            creationTime.gameObject.SetActive(false);
            creationTime.text = dt.ToString(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FullDateTimePattern);
        }

        public void SetCreationTimeSelectionState(bool state)
        {
            if (state)
            {
                elementNameLabel.color = new Color(0.28627452f, 0.49019608f, 1);
                creationTime.color = new Color(0.28627452f, 0.49019608f, 1);
            }
            else
            {
                elementNameLabel.color = Color.white;
                creationTime.color = Color.white;
            }
        }

        public override void OnElementButtonClick()
        {
            FoldersManager.Instance.OpenFolder(elementID);   
        }

        public override void OnEditElementButtonClick()
        {
            // The folder is marked for editing before the name panel is shown.
            FoldersManager.Instance.EditFolder(elementID);
            FoldersManager.Instance.ShowFolderNamePanel();
        }

        public override void OnRemoveElementButtonClick()
        {
            FoldersManager.Instance.RemoveFolder(elementID);
        }
    }
}
