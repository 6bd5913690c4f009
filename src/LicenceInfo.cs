using System;
using Torsatra.License;
using Torsatra.Utils;
using UnityEngine;

/// <summary>
/// Licence data of the legacy licence window, kept in PlayerPrefs under the
/// Constants.LICENCE_INFO_PP_* keys. Times are stored as Unix seconds (UTC).
/// </summary>
public static class LicenceInfo
{
    /// <summary>
    /// The time of the last start that checked the licence data; 1970 when there was none.
    /// </summary>
    public static DateTime GetLastValidationTime()
    {
        return GetTime(Constants.LICENCE_INFO_PP_DAY_OF_VALIDATION);
    }

    public static void SetLastValidationTime()
    {
        SetTime(Constants.LICENCE_INFO_PP_DAY_OF_VALIDATION, DateTime.UtcNow);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// NO_LICENCE when nothing is stored.
    /// </summary>
    public static LicenseState GetLicenceState()
    {
        return (LicenseState)PlayerPrefs.GetInt(Constants.LICENCE_INFO_PP_LICENCE_STATE, (int)LicenseState.NO_LICENCE);
    }

    public static void SetLicenceState(LicenseState state)
    {
        PlayerPrefs.SetInt(Constants.LICENCE_INFO_PP_LICENCE_STATE, (int)state);
        PlayerPrefs.Save();
    }

    public static string GetLicenceKey()
    {
        return PlayerPrefs.GetString(Constants.LICENCE_INFO_PP_LICENCE_KEY, string.Empty);
    }

    /// <summary>
    /// The time the server last accepted the licence; 1970 when it never did.
    /// </summary>
    public static DateTime GetLastCheckTime()
    {
        return GetTime(Constants.LICENCE_INFO_PP_LAST_CHECK);
    }

    /// <summary>
    /// Stores a licence the server has accepted: the key, the VALID state, this machine's id, the
    /// answer's activation data and the time of the check.
    /// </summary>
    public static void SetLicence(string licenceKey, LicenseResponse response)
    {
        PlayerPrefs.SetString(Constants.LICENCE_INFO_PP_LICENCE_KEY, licenceKey);
        PlayerPrefs.SetInt(Constants.LICENCE_INFO_PP_LICENCE_STATE, (int)LicenseState.VALID);
        PlayerPrefs.SetString(Constants.LICENCE_INFO_PP_HARDWARE_ID, LicenseManager.GetUniqueId());
        PlayerPrefs.SetString(Constants.LICENCE_INFO_PP_ACTIVATION_CODE, response.ActivationCode ?? string.Empty);
        PlayerPrefs.SetString(Constants.LICENCE_INFO_PP_SCHEME_ID, response.SchemeId ?? string.Empty);
        PlayerPrefs.SetString(Constants.LICENCE_INFO_PP_NEXT_CHECK, response.NextCheck.ToString());
        SetTime(Constants.LICENCE_INFO_PP_LAST_CHECK, DateTime.UtcNow);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Forgets the licence; the state reads NO_LICENCE again. The validation time is kept.
    /// </summary>
    public static void ClearLicenceInfo()
    {
        PlayerPrefs.DeleteKey(Constants.LICENCE_INFO_PP_LICENCE_KEY);
        PlayerPrefs.DeleteKey(Constants.LICENCE_INFO_PP_LICENCE_STATE);
        PlayerPrefs.DeleteKey(Constants.LICENCE_INFO_PP_HARDWARE_ID);
        PlayerPrefs.DeleteKey(Constants.LICENCE_INFO_PP_ACTIVATION_CODE);
        PlayerPrefs.DeleteKey(Constants.LICENCE_INFO_PP_SCHEME_ID);
        PlayerPrefs.DeleteKey(Constants.LICENCE_INFO_PP_NEXT_CHECK);
        PlayerPrefs.DeleteKey(Constants.LICENCE_INFO_PP_LAST_CHECK);
        PlayerPrefs.Save();
    }

    private static DateTime GetTime(string key)
    {
        return TimeUtils.UnixTimeStampToDateTime(Convert.ToInt64(PlayerPrefs.GetString(key, "0")));
    }

    private static void SetTime(string key, DateTime time)
    {
        PlayerPrefs.SetString(key, TimeUtils.DateTimeToUnixTimestamp(time).ToString());
    }
}
