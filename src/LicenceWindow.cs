/*
 * Runs the licence check once per application session and drives the licence dialogs from its
 * result. Start launches a connectivity probe; when it finishes, a missing licence opens the info
 * window, and accepting it re-enters the same checks that run for a stored licence. Stored data is
 * screened by CheckLicenceData, then CheckLicencse routes by the saved state either to the
 * key-entry window or to a server recheck, with a seven-day offline fallback. Server calls are
 * LicenceManager coroutines run on this behaviour, and they report back through
 * LicenseKeyActivated or LicenseKeyActivationError, which also handles deactivation failures.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Window for using licence tasks.
/// </summary>
public class LicenceWindow : MonoBehaviour
{
    /// <summary>
    /// Show licence only once
    /// </summary>
    private static bool showOnce = false;

    /// <summary>
    /// Licence manager for checking licences.
    /// </summary>
    [Header("Licence Manager")]
    [SerializeField]
    private LicenceManager licenceManager;

    /// <summary>
    /// Window for entering a new licence
    /// </summary>
    [Header("Licence Window")]
    [SerializeField]
    private GameObject licenceWindow;

    /// <summary>
    /// Window for showing info before buying a licence
    /// </summary>
    [Header("Licence Info Window")]
    [SerializeField]
    private GameObject licenceInfoWindow;

    /// <summary>
    /// Window for showing progress during checking licence
    /// </summary>
    [Header("Licence Progress Panel")]
    [SerializeField]
    private GameObject licenceProgressWindow;

    /// <summary>
    /// Message with requested licence key or info about state.
    /// </summary>
    [Header("Licence Message")]
    [SerializeField]
    private Text licenceMessageText;

    /// <summary>
    /// Input filed for entering licence key.
    /// </summary>
    [Header("Input Filed")]
    [SerializeField]
    private InputField licenceInputField;

    /// <summary>
    /// Error message text.
    /// </summary>
    [Header("Error Message")]
    [SerializeField]
    private Text messageText;

    /// <summary>
    /// Ok button to close Licence Window.
    /// </summary>
    [Header("Buttons group")]
    [SerializeField]
    private GameObject okButton;

    /// <summary>
    /// Entering licence key button.
    /// </summary>
    [SerializeField]
    private GameObject checkButton;

    /// <summary>
    /// Deactivate licence button.
    /// </summary>
    [SerializeField]
    private GameObject deactivateButton;

    /// <summary>
    /// Exit from application.
    /// </summary>
    [SerializeField]
    private GameObject closeButton;

    /// <summary>
    /// Set only by CheckInternetConnection and false until it finishes; every online decision also
    /// requires Application.internetReachability to be reachable, so either signal failing counts
    /// as offline.
    /// </summary>
    private bool hasInternetConnection;

    public void Start()
    {
        // showOnce is static, so it survives scene loads and any later instance of this window
        // skips the whole check.
        if (showOnce)
        {
            return;
        }
        showOnce = true;

        // Everything else waits for this coroutine, so hasInternetConnection is set before any
        // code reads it.
        StartCoroutine(CheckInternetConnection());
    }

    //--------------------------------------------------
    #region ICheckLicence

    private void CheckLicenceData()
    {
        System.DateTime lastValidationTime = LicenceInfo.GetLastValidationTime();
        // A stored validation time later than the current UTC clock is treated as broken data;
        // marking the licence INVALID makes CheckLicencse open the key-entry window.
        if (lastValidationTime > System.DateTime.UtcNow)
        {
            LicenceInfo.SetLicenceState(LicenseState.INVALID);
            messageText.text = "License data is broken. Please reactivate licende";
            messageText.gameObject.SetActive(true);
        }

        // Runs in every case, so the next session compares against now; an INVALID state set above
        // is kept either way.
        LicenceInfo.SetLastValidationTime();
    }

    /// <summary>
    /// Displays the licence.
    /// Default licence is from licence file or NO_Licence.
    /// </summary>
    private void CheckLicencse()
    {
        LicenseState state = LicenceInfo.GetLicenceState();

        // Both callers run CheckLicenceData first, so a failed time check already arrives here as
        // INVALID. States not listed do nothing.
        switch (state)
        {
            case LicenseState.NO_LICENCE:
                ShowLicenceWindow();
                break;
            case LicenseState.INVALID:
                ShowLicenceWindow();
                break;
            // Only a stored VALID state leads to a server recheck or to the offline grace period.
            case LicenseState.VALID:
                IsLicenceValid();
                break;
        }
    }

    #endregion

    /// <summary>
    /// Shows default window if debug, licence window if inernet connection is available,
    /// or no ionternet connection window.
    /// </summary>
    private void ShowLicenceWindow()
    {
        // True in the editor and in development builds, which skip key entry and get an OK-only
        // window.
        if (Debug.isDebugBuild)
        {
            ShowDebugLicenceWindow();
        }
        else
        {
            // Offline, the user still gets the input field and check button; only the message
            // differs from the default layout.
            if(!hasInternetConnection || Application.internetReachability == NetworkReachability.NotReachable)
            {
                ShowNoInternetConnectionWindow();
                
            }else
            {
                ShowDefaultLicenceWindow();
            }
        }

        // The branches above only set up controls inside licenceWindow; this makes it visible in
        // all three cases.
        licenceWindow.SetActive(true);
    }

    /// <summary>
    /// Check licence serial key
    /// </summary>
    private void ValidateLicence()
    {
        // An empty field keeps the window open with a prompt and sends no request.
        if (string.IsNullOrEmpty(licenceInputField.text))
        {
            messageText.text = "Enter license key";
            messageText.gameObject.SetActive(true);
        }
        else
        {
            // Progress replaces the window until one of the LicenceManager callbacks hides it
            // again.
            licenceProgressWindow.SetActive(true);
            licenceWindow.SetActive(false);
            CheckLicenceSerialCode(licenceInputField.text);
        }
    }

    /// <summary>
    /// Activate requested license key.
    /// </summary>
    /// <param name="licenceCode">License key.</param>
    private void CheckLicenceSerialCode(string licenceCode)
    {
        LicenceManager.Action onActivated = new LicenceManager.Action(LicenseKeyActivated);
        LicenceManager.MessageAction onActivationError = new LicenceManager.MessageAction(LicenseKeyActivationError);
        // The coroutine runs on this MonoBehaviour, so it stops if this GameObject is deactivated
        // or destroyed before the request completes.
        StartCoroutine(licenceManager.ActivateRequest(licenceCode, onActivated, onActivationError));
    }

    /// <summary>
    /// Deactivates the licence, clear all and request new licence.
    /// </summary>
    private void DeactivateLicence()
    {
        // Success callback of DeactivateRequest: stored data is cleared, and the info window
        // reopens so that accepting it starts the flow again through AcceptLicence.
        LicenceInfo.ClearLicenceInfo();

        licenceWindow.SetActive(false);
        licenceInfoWindow.SetActive(true);
    }

    /// <summary>
    /// Licence key was activated successfully, 
    /// Close window.
    /// </summary>
    private void LicenseKeyActivated()
    {
        licenceProgressWindow.SetActive(false);
        // The LicenceManager's GameObject is switched off after any success, including the offline
        // grace path; ShowDeactiveLicence reactivates it before showing controls.
        licenceManager.gameObject.SetActive(false);
    }

    /// <summary>
    /// License key is NOT valid
    /// Show licence window with error message.
    /// </summary>
    /// <param name="message"></param>
    private void LicenseKeyActivationError(string message)
    {
        licenceProgressWindow.SetActive(false);
        licenceWindow.SetActive(true);

        // Shared failure handler for activation, recheck and deactivation; saving INVALID sends
        // the next CheckLicencse to the key-entry window instead of a server recheck.
        LicenceInfo.SetLicenceState(LicenseState.INVALID);

        messageText.text = message;
        messageText.gameObject.SetActive(true);
    }

    /// <summary>
    /// Checks if the licence is still valid and connect to server for this.
    /// </summary>
    private void IsLicenceValid()
    {
        // Progress stays up until LicenseKeyActivated, LicenseKeyActivationError or
        // CheckLicenceTime hides it.
        licenceProgressWindow.SetActive(true);

        if (!hasInternetConnection || Application.internetReachability == NetworkReachability.NotReachable)
        {
            CheckLicenceTime();
        }
        else
        {
            LicenceManager.Action onActivated = new LicenceManager.Action(LicenseKeyActivated);
            LicenceManager.MessageAction onActivationError = new LicenceManager.MessageAction(LicenseKeyActivationError);
            // Rechecks the stored key; a server rejection ends in LicenseKeyActivationError and an
            // INVALID state.
            StartCoroutine(licenceManager.CheckRequest(LicenceInfo.GetLicenceKey(), onActivated, onActivationError));
        }
    }

    /// <summary>
    /// Offline fallback for a VALID licence, measured from LicenceInfo's last check time rather
    /// than from the validation time stamped by CheckLicenceData.
    /// </summary>
    private void CheckLicenceTime()
    {
        System.TimeSpan timeSpent = System.DateTime.UtcNow.Subtract(LicenceInfo.GetLastCheckTime());
        // Example: a last check 8.5 days ago gives TotalDays 8.5, so stored data is cleared and
        // the info window reopens; at 6.9 days the licence is accepted offline.
        if (timeSpent.TotalDays >= 7)
        {
            licenceProgressWindow.SetActive(false);
            licenceInfoWindow.SetActive(true);
            LicenceInfo.ClearLicenceInfo();
            messageText.text = "Cannot connect to the Internet. Please check your Internet connection and try again to activate the application.";
            messageText.gameObject.SetActive(true);
        }
        else
        {
            // The delay coroutine ends in LicenseKeyActivated, the same outcome as a successful
            // online check.
            StartCoroutine(ShowLicenceProgressWithDalay());
        }
    }

    /// <summary>
    /// Close licence progress window with some delay(just for demonstration purpose)
    /// </summary>
    /// <returns></returns>
    private IEnumerator ShowLicenceProgressWithDalay()
    {
        yield return new WaitForSeconds(1.0f);

        licenceProgressWindow.SetActive(false);
        // LicenseKeyActivated hides the progress window again and also switches off the
        // LicenceManager object.
        LicenseKeyActivated();
    }

    /// <summary>
    /// Only OK is offered; no key is read and the stored state is left as it was.
    /// </summary>
    private void ShowDebugLicenceWindow()
    {
        licenceMessageText.text = "Debug build. License was not checked";
        licenceInputField.gameObject.SetActive(false);
        okButton.gameObject.SetActive(true);
        checkButton.gameObject.SetActive(false);
        deactivateButton.gameObject.SetActive(false);
        closeButton.gameObject.SetActive(false);
        messageText.gameObject.SetActive(false);

        licenceManager.gameObject.SetActive(true);
    }

    private void ShowNoInternetConnectionWindow()
    {
        licenceMessageText.text = "Cannot connect to the Internet. Please check your Internet connection and try again to activate the application.";
        licenceInputField.gameObject.SetActive(true);
        okButton.gameObject.SetActive(false);
        checkButton.gameObject.SetActive(true);
        deactivateButton.gameObject.SetActive(false);
        closeButton.gameObject.SetActive(true);
        messageText.gameObject.SetActive(false);

        // Reactivated here because LicenseKeyActivated switches this object off.
        licenceManager.gameObject.SetActive(true);
    }

    private void ShowDefaultLicenceWindow()
    {
        // Unlike the other layouts this activates licenceWindow itself, since AcceptLicence calls
        // it directly without ShowLicenceWindow.
        licenceWindow.SetActive(true);
        licenceMessageText.text = "Enter license key";
        licenceInputField.gameObject.SetActive(true);
        okButton.gameObject.SetActive(false);
        checkButton.gameObject.SetActive(true);
        deactivateButton.gameObject.SetActive(false);
        closeButton.gameObject.SetActive(true);
        messageText.gameObject.SetActive(false);

        licenceManager.gameObject.SetActive(true);
    }

    /// <summary>
    /// Layout for an active licence: no input, only OK and Deactivate; ShowDeactiveLicence is the
    /// public way in.
    /// </summary>
    private void ShowDeactivateLicenceWindow()
    {
        licenceWindow.SetActive(true);

        licenceInputField.gameObject.SetActive(false);
        messageText.gameObject.SetActive(false);
        licenceMessageText.text = "License Active";
        okButton.gameObject.SetActive(true);
        checkButton.gameObject.SetActive(false);
        deactivateButton.gameObject.SetActive(true);
        closeButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Button for checking license key.
    /// </summary>
    public void OnCheckButton()
    {
        ValidateLicence();
    }

    /// <summary>
    /// Close app if cancel Button clicked.
    /// </summary>
    public void OnCancelButton()
    {
        // Application.Quit has no effect in the editor, only in a built player.
        Application.Quit();
    }

    /// <summary>
    /// Deactivate current licence key if deactivate button was clicked.
    /// </summary>
    public void OnDeactivateButton()
    {
        LicenceManager.Action onActivated = new LicenceManager.Action(DeactivateLicence);
        LicenceManager.MessageAction onActivationError = new LicenceManager.MessageAction(LicenseKeyActivationError);
        // Success clears stored data through DeactivateLicence; a server error goes to
        // LicenseKeyActivationError, which also saves INVALID.
        StartCoroutine(licenceManager.DeactivateRequest(LicenceInfo.GetLicenceKey(), onActivated, onActivationError));
    }

    //--------------------------------------------------

    public void ShowDeactiveLicence()
    {
        // Reactivation comes first because a successful check leaves the LicenceManager object
        // switched off.
        licenceManager.gameObject.SetActive(true);
        ShowDeactivateLicenceWindow();
    }

    public void AcceptLicence()
    {
        licenceInfoWindow.SetActive(false);
        // The default layout is shown and then all buttons and the message are hidden, leaving
        // only the prompt until CheckLicencse picks the next layout.
        ShowDefaultLicenceWindow();

        messageText.gameObject.SetActive(false);
        okButton.gameObject.SetActive(false);
        checkButton.gameObject.SetActive(false);
        deactivateButton.gameObject.SetActive(false);
        closeButton.gameObject.SetActive(false);

        // Same order as in CheckInternetConnection: screen the stored time first, then route by
        // state.
        CheckLicenceData();
        CheckLicencse();
    }

    public void DeclineLicence()
    {
        licenceInfoWindow.SetActive(false);
        // Declining the info text quits the application.
        OnCancelButton();
    }

    /// <summary>
    /// Checks internet connection.
    /// If there is a connection, the licence is checked online.
    /// </summary>
    /// <returns></returns>
    private IEnumerator CheckInternetConnection()
    {
        // A request to a fixed web address serves only as a connectivity probe: the body is
        // ignored and any non-null error counts as offline.
        WWW www = new WWW("http://google.com");
        yield return www;
        if (www.error != null)
        {
            hasInternetConnection = false;
        }
        else
        {
            hasInternetConnection = true;
        }        
        
        licenceManager.gameObject.SetActive(true);
        // Without a licence the info window comes first; AcceptLicence then runs the same two
        // checks as the else branch.
        if (LicenceInfo.GetLicenceState() == LicenseState.NO_LICENCE)
        {
            licenceInfoWindow.SetActive(true);
        }
        else
        {
            CheckLicenceData();
            CheckLicencse();
        }
    }
}
