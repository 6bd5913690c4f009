/*
 * Gates the application behind a stored agreement flag and a license key, keeping modalImage
 * enabled while a step is pending. Without the flag, Start shows the agreement. With the flag, a
 * stored key is rechecked through CheckActivationRequest; with no stored key, the key window
 * opens. An entered key goes through CheckLicenseRequest and then ActivateRequest, and
 * OnActivationHandler stores the result. Failures show PopupMessageDialog windows whose buttons
 * lead back to OpenInputKeyWindow or to CloseApplication. A failed recheck falls back to the
 * offline checks in OnLicenseCheckFailedByConnection.
 */
using JetBrains.Annotations;
using Torsatra.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Torsatra.License.LicenseWindow
{
    public class LicenseController : MonoBehaviour
    {
        private const int CURRENT_AGREEMENT_VERSION_NUMBER = 1;

        [SerializeField] private AgreementWnd agreementWindow;
        [SerializeField] private InputKeyWnd inputKeyWindow;
        [SerializeField] private Image modalImage;
        [SerializeField] private LicenseManager licenseManager;
        [SerializeField] private GameObject checkingLicensePanel;

        private void Start()
        {
            // Blocks the interface from the start. Only OnCheckActivationHandler,
            // OnSuccessActivation, OnCloseInputKeyWindow or the offline pass in
            // OnLicenseCheckFailedByConnection disable it again.
            modalImage.enabled = true;

            // AgreementAccepted stores 1 under this key. A missing key reads as the default 0, so
            // a first run shows the agreement.
            bool hasAgreement = 1 == PlayerPrefs.GetInt("NegotioationStatus", 0);
            if (false == hasAgreement)
            {
                // Accept stores the flag, Next moves to key entry and Close quits. The stored-key
                // check below is skipped here and runs only on a later Start.
                agreementWindow.OnLicenseAgreeDelegate = AgreementAccepted;
                agreementWindow.OnNextDelegate = OpenInputKeyWindow;
                agreementWindow.OnCloseDelegate = CloseApplication;
                agreementWindow.ShowWindow();
                return;
            }

            // A key kept from an earlier run is verified online. The panel stays up until
            // OnCheckActivationHandler hides it.
            if (!string.IsNullOrEmpty(LicenseInfo.LicenseKey))
            {
                // Проверяем действительность лицензии.
                checkingLicensePanel.SetActive(true);
                licenseManager.CheckActivationRequest(LicenseInfo.LicenseKey, OnCheckActivationHandler);
            }
            else
            {
                OpenInputKeyWindow();
            }
        }

        /// <summary>
        /// Not called in this class; UsedImplicitly tells code analysis that it is reached by other
        /// means. It only asks for confirmation, and StartDeactivate sends the request.
        /// </summary>
        [UsedImplicitly]
        public void DeactivateLicenseButtonClick()
        {
            // The key is read from LicenseMigrationController.SingletonData rather than
            // LicenseInfo. With no key, no dialog appears.
            var licenseInfo = LicenseMigrationController.SingletonData();
            if (string.IsNullOrEmpty(licenseInfo.LicenseKey))
            {
                return;
            }

            PopupMessageDialog
                .ConstructOneButtonDialogWindow()
                .SetButtonData("Ok", StartDeactivate)
                .SetTitle("Deactivate license")
                .SetMessage("Start deactivate license")
                .Show();
        }

        private void StartDeactivate()
        {
            // The key is read again when Ok is pressed, and an empty key sends nothing.
            var licenseInfo = LicenseMigrationController.SingletonData();
            if (!string.IsNullOrEmpty(licenseInfo.LicenseKey))
            {
                licenseManager.DeactivateRequest(licenseInfo.LicenseKey, OnDeactivationHandler);
            }
        }

        /// <summary>
        /// Last step of key entry: OnCheckLicenseHandler passes this as the ActivateRequest
        /// callback. Only an OK response with scheme id "50" stores the license and unblocks the
        /// interface. Every other outcome ends in a Try Again / Quit dialog.
        /// </summary>
        private void OnActivationHandler([NotNull] LicenseResponse resp)
        {
            string errTitle = "Activation Failed";
            switch (resp.Code)
            {
                case LicenseResponseStatus.OK:
                    if ("50".Equals(resp.SchemeId))
                    {
                        LicenseInfo.SetLicense(resp.LicenseKey, resp);
                        OnSuccessActivation();
                        return;
                    }

                    // An OK response for any other scheme is turned into an error by replacing the
                    // server message.
                    Debug.Log("Error on activation: Your license doesn't fit to this application. Please enter a valid Torsatra license.");
                    resp.Message = "Your license doesn't fit to this application. Please enter a valid Torsatra license.";
                    break;
                case LicenseResponseStatus.UNKNOWN_FORMAT:
                    Debug.Log($"Activation response error {resp.Message}");

                    errTitle = "Internal Server Error";
                    resp.Message = $"Please connect with the application technical support team or try again later.\n{resp.Message}";
                    break;
                case LicenseResponseStatus.NETWORK_ERROR:
                    Debug.Log($"WWW license Error {resp.Message}");

                    errTitle = "Connection Error";
                    resp.Message = $"{resp.Message}\nPlease check your internet connection and try again.";
                    break;
                // Other codes keep the server message and the initial "Activation Failed" title.
                default:
                    Debug.Log($"Error on activation {resp.Message}");
                    break;
            }

            PopupMessageDialog
                .ConstructTwoButtonDialogWindow()
                .SetButtonData(0, "Try Again", OpenInputKeyWindow)
                .SetButtonData(1, "Quit", CloseApplication)
                .SetTitle(errTitle).SetMessage(resp.Message)
                .Show();
        }

        /// <summary>
        /// First step after a key is typed, reached through ActivateKey. A scheme "50" license
        /// moves on to activation. Unlike OnActivationHandler, NETWORK_ERROR has no case of its own
        /// here, so it lands in default under the title "License".
        /// </summary>
        private void OnCheckLicenseHandler([NotNull] LicenseResponse resp)
        {
            string errTitle = "License";
            switch (resp.Code)
            {
                case LicenseResponseStatus.OK:
                    if ("50".Equals(resp.SchemeId))
                    {
                        // Activation uses the key returned in the response, not the typed string.
                        licenseManager.ActivateRequest(resp.LicenseKey, OnActivationHandler);
                        return;
                    }

                    Debug.Log("Error on license check: Your license doesn't fit to this application. Please enter a valid Torsatra license.");
                    resp.Message = "Your license doesn't fit to this application. Please enter a valid Torsatra license.";
                    break;
                case LicenseResponseStatus.UNKNOWN_FORMAT:
                    Debug.Log($"Activation response error {resp.Message}");

                    errTitle = "Internal Server Error";
                    resp.Message = $"Please connect with the application technical support team or try again late.\n{resp.Message}";
                    break;
                default:
                    Debug.Log($"Error on license check {resp.Message}");
                    break;
            }

            PopupMessageDialog
                .ConstructTwoButtonDialogWindow()
                .SetButtonData(0, "Try Again", OpenInputKeyWindow)
                .SetButtonData(1, "Quit", CloseApplication)
                .SetTitle(errTitle)
                .SetMessage(resp.Message)
                .Show();
        }

        /// <summary>
        /// Result of rechecking the stored key at startup. The checking panel is hidden first,
        /// whatever the outcome.
        /// </summary>
        private void OnCheckActivationHandler([NotNull] LicenseResponse resp)
        {
            checkingLicensePanel.SetActive(false);
            switch (resp.Code)
            {
                case LicenseResponseStatus.OK:
                    // OK refreshes the stored license from the response and unblocks the interface
                    // without a dialog.
                    LicenseInfo.SetLicense(resp.LicenseKey, resp);
                    modalImage.enabled = false;
                    break;
                // For these five statuses, the local license is cleared before the dialog appears.
                case LicenseResponseStatus.LICENSE_EMPTY:
                case LicenseResponseStatus.LICENSE_NOT_FOUND:
                case LicenseResponseStatus.LICENSE_DISABLED:
                case LicenseResponseStatus.LICENSE_EXPIRED:
                case LicenseResponseStatus.NO_ACTIVATION_FOUND:
                    Debug.Log($"Error on license check {resp.Message}");
                    LicenseInfo.ClearLicenseInfo();

                    // Если лицензия сгорела пользователь может выбрать ввод ключа либо выйти из программы.
                    PopupMessageDialog
                        .ConstructTwoButtonDialogWindow()
                        .SetButtonData(0, "Try Again", OpenInputKeyWindow)
                        .SetButtonData(1, "Quit", CloseApplication)
                        .SetTitle("License").SetMessage(resp.Message).Show();
                    break;
                // Every other status, network errors included, is handled as a failed connection,
                // which leads to the offline checks.
                default:
                    Debug.Log($"WWW license Error {resp.Message}");
                    OnLicenseCheckFailedByConnection();
                    break;
            }
        }

        /// <summary>
        /// OK and the five no-license statuses are all treated as done: the local license is
        /// cleared and key entry opens. NO_SPARE_ACTIVATIONS and NO_REACTIVATION_ALLOWED show the
        /// server message; anything else shows a generic retry text. In those cases the local
        /// license is kept.
        /// </summary>
        private void OnDeactivationHandler([NotNull] LicenseResponse resp)
        {
            switch (resp.Code)
            {
                case LicenseResponseStatus.OK:
                case LicenseResponseStatus.LICENSE_EMPTY:
                case LicenseResponseStatus.LICENSE_NOT_FOUND:
                case LicenseResponseStatus.LICENSE_DISABLED:
                case LicenseResponseStatus.LICENSE_EXPIRED:
                case LicenseResponseStatus.NO_ACTIVATION_FOUND:
                    LicenseInfo.ClearLicenseInfo();
                    OpenInputKeyWindow();
                    break;
                case LicenseResponseStatus.NO_SPARE_ACTIVATIONS:
                case LicenseResponseStatus.NO_REACTIVATION_ALLOWED:
                    Debug.Log($"Deactivation response error {resp.Message}");
                    PopupMessageDialog.ConstructOneButtonDialogWindow().SetTitle("Deactivation Failed").SetMessage(resp.Message).Show();
                    break;
                default:
                    Debug.Log($"Deactivation response error {resp.Message}");
                    PopupMessageDialog.ConstructOneButtonDialogWindow().SetTitle("Deactivation Failed").SetMessage("Please repeat the operation later.").Show();
                    break;
            }
        }

        private static void CloseApplication()
        {
            Application.Quit();
        }

        /// <summary>
        /// Both delegates are reassigned on every call, replacing any set by an earlier call. The
        /// method then shows the window and blocks the interface behind it.
        /// </summary>
        private void OpenInputKeyWindow()
        {
            inputKeyWindow.OnHideWindowDelegate = OnCloseInputKeyWindow;
            inputKeyWindow.OnActivateKeyDelegate = key =>
            {
                inputKeyWindow.HideWindow();
                ActivateKey(key);
            };
            inputKeyWindow.ShowWindow();

            modalImage.enabled = true;
        }

        private void ActivateKey(string key)
        {
            licenseManager.CheckLicenseRequest(key, OnCheckLicenseHandler);
        }

        private void OnSuccessActivation()
        {
            inputKeyWindow.HideObject();
            modalImage.enabled = false;
        }

        private void OnCloseInputKeyWindow()
        {
            if (!LicenseInfo.IsLicenseValidAndActive())
            {
                CloseApplication();
            }

            modalImage.enabled = false;
        }

        /// <summary>
        /// Writes the flag that Start reads. Save writes PlayerPrefs to disk now rather than at
        /// quit, so a crash does not lose the acceptance.
        /// </summary>
        private static void AgreementAccepted()
        {
            PlayerPrefs.SetInt("NegotioationStatus", 1);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Runs in order: TimeWasRewind ends the session, and an expired or unreadable expiry date
        /// asks for a new key. Otherwise the offline license is updated, and the interface is
        /// unblocked unless IsSevenDaysPassed demands an online check.
        /// </summary>
        private void OnLicenseCheckFailedByConnection()
        {
            if (LicenseInfo.TimeWasRewind)
            {
                PopupMessageDialog
                    .ConstructOneButtonDialogWindow()
                    .SetButtonData("Exit", CloseApplication)
                    .SetTitle("Warning")
                    .SetMessage("Detected hacking attempt.\nThe application will be closed.")
                    .Show();

                return;
            }

            var licInfo = LicenseMigrationController.SingletonData();
            try
            {
                // The expiry must match "yyyy-MM-dd HH:mm:ss" exactly under en-US rules.
                // AssumeUniversal reads it as UTC, and ParseExact returns it converted to local
                // time, so it compares directly with DateTime.Now. Any other layout, or a null
                // value, throws and reaches the catch.
                var dateFormats = new[] { "yyyy-MM-dd HH:mm:ss" };
                var expiresDate = System.DateTime.ParseExact(licInfo.ExpiresDate, dateFormats, new System.Globalization.CultureInfo("en-US"), System.Globalization.DateTimeStyles.AssumeUniversal);
                if (System.DateTime.Now > expiresDate)
                {
                    LicenseInfo.ClearLicenseInfo();
                    PopupMessageDialog
                        .ConstructTwoButtonDialogWindow()
                        .SetButtonData(0, "Enter", OpenInputKeyWindow)
                        .SetButtonData(1, "Quit", CloseApplication)
                        .SetTitle("Your License Has Expired")
                        .SetMessage("To continue using the application, please enter a valid license.")
                        .Show();
                    return;
                }
            }
            catch (System.Exception ex)
            {
                // A parse failure is logged and treated as corrupted data. Unlike the expired
                // case, the stored license is not cleared here.
                Debug.LogException(ex);
                Debug.LogFormat("Expire date: {0}", licInfo.ExpiresDate);

                PopupMessageDialog
                    .ConstructTwoButtonDialogWindow()
                    .SetButtonData(0, "Enter", OpenInputKeyWindow)
                    .SetButtonData(1, "Quit", CloseApplication)
                    .SetTitle("License")
                    .SetMessage("An information about the license was corrupted, please enter a new valid license.")
                    .Show();
                return;
            }

            LicenseInfo.UpdateOfflineLicense();
            if (LicenseInfo.IsSevenDaysPassed)
            {
                // Proceed reruns Start, which repeats the agreement and online checks. Until then,
                // modalImage stays enabled.
                PopupMessageDialog
                .ConstructTwoButtonDialogWindow()
                .SetButtonData(0, "Proceed", Start)
                .SetButtonData(1, "Quit", CloseApplication)
                .SetTitle("License Checking")
                .SetMessage("The application needs to check your license. Please make sure your computer is connected to Internet.")
                .Show();
            }
            else
            {
                modalImage.enabled = false;
            }
        }
    }
}
