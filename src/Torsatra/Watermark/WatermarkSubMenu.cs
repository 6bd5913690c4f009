/*
 * Menu for adding, removing and configuring the watermark. InitWatermarkSubmenuSubscription tracks
 * one store product's expiry: only when it is reported unexpired is loading allowed, and an
 * expired report clears the watermark. Loading opens a native file dialog and decodes the chosen
 * PNG or JPG into a Texture2D. It hands the texture to WatermarkManager, enables the remove and
 * configure buttons, and triggers the configure button.
 */
using System.IO;
using JetBrains.Annotations;
using Torsatra.UI;
using SFB;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Torsatra.Watermark
{
    public class WatermarkSubMenu : MonoBehaviour
    {
        [SerializeField]
        private Button addReplaceButton;

        [SerializeField]
        private Button removeButton;

        [SerializeField]
        private Button configureButton;

        private bool isAgencySubscriptionActive;


        /// <summary>
        /// isAgencySubscriptionActive is false until this product's state arrives, so loading is
        /// refused before then.
        /// </summary>
        public void InitWatermarkSubmenuSubscription()
        {
            AmemberProduct.AmemberStore.Singleton.ProductAsObservable()
                .TakeUntilDestroy(this)
                .Where(product => product.KeyString.Equals("447"))
                .Select(product => product.IsExpired)
                .Subscribe(value=>
                {
                    isAgencySubscriptionActive = !value;
                    if (value)
                    {
                        OnRemoveWatermark();
                    }
                }
                );
            AmemberProduct.AmemberStore.Singleton.Touch("447");
        }

        /// <summary>
        /// Button state is read from the saved project data each time the menu becomes enabled.
        /// </summary>
        private void OnEnable()
        {
            removeButton.interactable = ProjectManager.Instance.Data.watermarkData.WatermarkTexture != null;
            configureButton.interactable = ProjectManager.Instance.Data.watermarkData.WatermarkTexture != null;
        }

        [UsedImplicitly]
        public void ShowLoadWatermarkImageDialog()
        {
            if (!isAgencySubscriptionActive)
            {
                PopupMessageDialog.ConstructOneButtonDialogWindow()
                    .SetTitle("Feature Is Disabled")
                    .SetMessage("This feature is required Agency subscription.")
                    .Show();
                return;
            }   
            
            TryLoadWatermarkImage();
        }

        private void TryLoadWatermarkImage()
        {
            var extensions = new[]
            {
                new ExtensionFilter("Image Files (.png, .jpg)", new[] {"png", "jpg"})
            };
            var paths = StandaloneFileBrowser.OpenFilePanel("Open Image", string.Empty, extensions, false);
            // A cancelled dialog can give null, an empty array or an empty first path; each case
            // returns without a message.
            if (paths == null || paths.Length <= 0 || string.IsNullOrEmpty(paths[0]))
            {
                return;
            }

            var filepath = paths[0].Replace("file://", string.Empty);

            var loadedTexture2D = LoadTexture2DFromDisk(filepath);
            if (!loadedTexture2D)
            {
                return;
            }

            WatermarkManager.Singleton.SetWatermark(loadedTexture2D);
            removeButton.interactable = true;
            configureButton.interactable = true;
            // Invoking onClick runs the configure button's own handlers, as a user click would.
            configureButton.onClick.Invoke();
        }


        /// <summary>
        /// The 2x2 size is only a starting point that LoadImage replaces with the decoded size. On
        /// undecodable data LoadImage returns false, and the texture is destroyed, null is returned
        /// and an error popup is shown.
        /// </summary>
        private Texture2D LoadTexture2DFromDisk(string filepath)
        {
            var data = File.ReadAllBytes(filepath);
            var texture = new Texture2D(2, 2);
            var isValid = texture.LoadImage(data);
            if (!isValid || texture == null)
            {
                Destroy(texture);
                texture = null;
                PopupMessageDialog.ConstructOneButtonDialogWindow().SetTitle("Error")
                    .SetMessage("Image can't be loaded").Show();
            }

            return texture;
        }


        [UsedImplicitly]
        public void ShowRemoveWatermarkConfirmationDialog()
        {
            PopupMessageDialog.ConstructTwoButtonDialogWindow()
                .SetButtonData(0, "Yes", OnRemoveWatermark)
                .SetButtonData(1, "No")
                .SetTitle("Remove Watermark")
                .SetMessage("Would you like to remove the watermark?")
                .Show();
        }

        /// <summary>
        /// The buttons are disabled even when ClearWatermark finds no texture and does nothing.
        /// </summary>
        private void OnRemoveWatermark()
        {
            WatermarkManager.Singleton.ClearWatermark();
            removeButton.interactable = false;
            configureButton.interactable = false;
        }
    }
}
