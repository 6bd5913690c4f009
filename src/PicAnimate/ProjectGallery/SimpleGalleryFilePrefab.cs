/*
 * Shows one project in the gallery and handles its buttons. In normal mode a click opens the
 * project, saves the gallery and loads the working scene. In move mode a click instead flips the
 * element's selection images and reports its ID to the folder and project managers. The creation
 * time is appended to the name label, and both labels turn blue when selected and white otherwise.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PicAnimate.ProjectGallery 
{
    public class SimpleGalleryFilePrefab : GalleryElement
    {
        [SerializeField] private Text creationTime;

        [SerializeField] private EventTrigger eventTrigger;

        [SerializeField] private Image backgroundImage;
        [SerializeField] private Image checkmarkImage;

        private bool moveMode;

        public void SetCreationTime(long ticks)
        {
            DateTime dt = new DateTime(ticks);
            // The date is appended to the name label in the current culture's full pattern; the
            // separate time text is filled too, but hidden.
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
            // In move mode a click toggles this project's selection and updates the shared move
            // list instead of opening the project.
            if (moveMode)
            {
                ChangeMoveState();
                FoldersManager.Instance.AddRemoveProjectIndex(elementID);
                ProjectsManager.Instance.UpdateDefaultPrefabsMoveState(elementID);
            }
            else
            {
                ProjectsManager.Instance.OpenProjectByID(elementID);
                ProjectsGalleryExplorer.Instance.Save();
                Loader.instance.LoadScene(Constants.WORKING_REGION);   
            }
        }

        /// <summary>
        /// Flips both images; SetMoveMode leaves them opposite, so they stay opposite, one showing
        /// the selected look and one the unselected look.
        /// </summary>
        public void ChangeMoveState()
        {
            backgroundImage.enabled = !backgroundImage.enabled;
            checkmarkImage.enabled = !checkmarkImage.enabled;
        }

        public override void OnEditElementButtonClick()
        {
            ProjectsGalleryExplorer.Instance.ShowRenameWindow(elementID, elementName);   
        }

        public override void OnRemoveElementButtonClick()
        {
            ProjectsManager.Instance.RemoveProject(elementID, true);
        }

        public void SetMoveMode(bool enabled, bool selected)
        {
            moveMode = enabled;
            // The event trigger is off while in move mode; leaving move mode hides both images
            // whatever selected says.
            eventTrigger.enabled = !enabled;

            if (enabled)
            {
                backgroundImage.enabled = !selected;
                checkmarkImage.enabled = selected;
            }
            else
            {
                backgroundImage.enabled = enabled;
                checkmarkImage.enabled = enabled;
            }
        }
    }
}
