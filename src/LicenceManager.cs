using System.Collections;
using Torsatra.License;
using UnityEngine;

/// <summary>
/// Legacy licence requests for LicenceWindow, sent to the Constants.LICENCE_MANAGER_*_URL
/// addresses. Each request is a coroutine that ends in exactly one of its two callbacks: ok only
/// for an accepted answer, error for a refusal, an unknown answer or a failed connection.
/// </summary>
public class LicenceManager : MonoBehaviour
{
    public delegate void Action();
    public delegate void MessageAction(string message);

    /// <summary>
    /// Activates the key on this machine and stores the licence when the server accepts it.
    /// </summary>
    public IEnumerator ActivateRequest(string key, Action ok, MessageAction error)
    {
        return SendRequest(Constants.LICENCE_MANAGER_ACTIVATE_URL, key, true, ok, error);
    }

    /// <summary>
    /// Checks a stored key again; an accepted answer renews the stored licence and its check time.
    /// </summary>
    public IEnumerator CheckRequest(string key, Action ok, MessageAction error)
    {
        return SendRequest(Constants.LICENCE_MANAGER_CHECK_URL, key, true, ok, error);
    }

    /// <summary>
    /// Frees the key's activation on this machine. Clearing the stored licence is left to ok.
    /// </summary>
    public IEnumerator DeactivateRequest(string key, Action ok, MessageAction error)
    {
        return SendRequest(Constants.LICENCE_MANAGER_DEACTIVATE_URL, key, false, ok, error);
    }

    /// <summary>
    /// Sends the request as LicenseManager does. A licence answer counts only with code OK and this
    /// product's scheme id.
    /// </summary>
    private IEnumerator SendRequest(string url, string key, bool isLicenceAnswer, Action ok, MessageAction error)
    {
        LicenseResponse response = null;
        yield return LicenseManager.DoRequest(url, key, answer => response = answer);

        if (response.Code == LicenseResponseStatus.NETWORK_ERROR)
        {
            Debug.Log("Licence request error: " + response.Message);
            error(Constants.LICENCE_WINDOW_ERROR_NO_INTERNET_CONNECTION);
            yield break;
        }

        bool accepted = response.Code == LicenseResponseStatus.OK
            && (!isLicenceAnswer || Constants.LICENCE_MANAGER_SCHEME_ID.Equals(response.SchemeId));

        if (!accepted)
        {
            Debug.Log("Licence refused: " + response.Code + " " + response.Message);
            error(string.IsNullOrEmpty(response.Message) || response.Code == LicenseResponseStatus.OK
                ? Constants.LICENCE_WINDOW_ERROR_INVALID_LICENCE_CODE
                : response.Message);
            yield break;
        }

        if (isLicenceAnswer)
        {
            LicenceInfo.SetLicence(key, response);
        }

        ok();
    }
}
