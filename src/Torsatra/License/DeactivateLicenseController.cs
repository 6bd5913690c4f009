/*
 * Asks the user to confirm license deactivation, sends the stored key through LicenseManager and
 * reacts to the server's answer. A confirmed request is sent only when a key is stored. The reply
 * handler either wipes the local license data and reloads the current scene, or shows a failure
 * popup. The manager reference comes from the serialized field and must be assigned in the scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Torsatra.UI;
using JetBrains.Annotations;

namespace Torsatra.License
{
	public class DeactivateLicenseController : MonoBehaviour
	{
		[SerializeField]
		private LicenseManager manager;

		public void ShowDeactivateRequest()
		{
			PopupMessageDialog.ConstructTwoButtonDialogWindow()
			.SetButtonData(0, "Deactivate", DeactivateLicense)
			.SetButtonData(1, "Cancel", null)
			.SetTitle("Deactivate license")
			.SetMessage("Do you want to deactivate?")
			.Show();
		}
		private void DeactivateLicense()
		{
			LicenseData data = LicenseMigrationController.SingletonData();
			if (string.IsNullOrEmpty(data.LicenseKey))
			{
				return;
			}

			StartDeactivate();
		}

		private void StartDeactivate()
		{
			LicenseData data = LicenseMigrationController.SingletonData();
			if (!string.IsNullOrEmpty(data.LicenseKey))
			{
				manager.DeactivateRequest(data.LicenseKey, OnDeactivationHandler);
			}
		}
		private void OnDeactivationHandler([NotNull] LicenseResponse resp)
		{
			switch (resp.Code)
			{
				// Every status in this group is handled the same as OK: local data is cleared and
				// the active scene reloads from that cleared state.
				case LicenseResponseStatus.OK:
				case LicenseResponseStatus.LICENSE_EMPTY:
				case LicenseResponseStatus.LICENSE_NOT_FOUND:
				case LicenseResponseStatus.LICENSE_DISABLED:
				case LicenseResponseStatus.LICENSE_EXPIRED:
				case LicenseResponseStatus.NO_ACTIVATION_FOUND:
					OnDeactivationSuccessful();
					break;
				case LicenseResponseStatus.NO_SPARE_ACTIVATIONS:
				case LicenseResponseStatus.NO_REACTIVATION_ALLOWED:
					Debug.Log("Deactivation response error " + resp.Message);
					PopupMessageDialog.ConstructOneButtonDialogWindow()
						.SetTitle("Deactivation Failed")
						.SetMessage(resp.Message)
						.Show();
					break;
				// Any other status, including network and format errors, shows a generic retry
				// message instead of the server's text.
				default:
					Debug.Log("Deactivation response error " + resp.Message);
					PopupMessageDialog.ConstructOneButtonDialogWindow()
						.SetTitle("Deactivation Failed")
						.SetMessage("Please repeat the operation later.")
						.Show();
					break;
			}
		}
		private void OnDeactivationSuccessful()
		{
			LicenseInfo.ClearLicenseInfo();
			SceneManager.LoadScene(SceneManager.GetActiveScene().name);
		}
	}
}
