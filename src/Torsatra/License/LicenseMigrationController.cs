/*
 * Keeps one cached LicenseData for the process and mirrors it to PlayerPrefs. SingletonData loads
 * the record from PlayerPrefs on first use and returns the same instance afterwards, so edits to
 * it are visible everywhere even before they are saved. SaveLicenseData replaces the cache and
 * writes every key.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Torsatra.License
{
	public static class LicenseMigrationController
	{
		private static LicenseData licenseData;

		[NotNull]
		public static LicenseData SingletonData()
		{
			LicenseData data = licenseData;
			if (data == null)
			{
				data = new LicenseData()
				{
					ActivationCode = PlayerPrefs.GetString("Torsatra_ActivationCode", string.Empty),
					HardwareId = PlayerPrefs.GetString("Torsatra_HardwareId", string.Empty),
					LastCheck = System.Convert.ToInt64(PlayerPrefs.GetString("Torsatra_LastCheck", "0")),
					License = PlayerPrefs.GetInt("Torsatra_License", 0),
					LicenseKey = PlayerPrefs.GetString("Torsatra_LicenseKey", string.Empty),
					NextCheck = System.Convert.ToInt64(PlayerPrefs.GetString("Torsatra_NextCheck", "0")),
					SchemeId = PlayerPrefs.GetString("Torsatra_SchemeId", string.Empty),
					ExpiresDate = PlayerPrefs.GetString("Torsatra_Expires", string.Empty),
				};

				licenseData = data;
			}

			return data;
		}

		public static void SaveLicenseData([NotNull] LicenseData data)
		{
			licenseData = data;
			if (licenseData == null)
			{
				return;
			}

			PlayerPrefs.SetString("Torsatra_ActivationCode", licenseData.ActivationCode);
			PlayerPrefs.SetString("Torsatra_HardwareId", licenseData.HardwareId);
			PlayerPrefs.SetString("Torsatra_LastCheck", licenseData.LastCheck.ToString());
			PlayerPrefs.SetInt("Torsatra_License", licenseData.License);
			PlayerPrefs.SetString("Torsatra_LicenseKey", licenseData.LicenseKey);
			PlayerPrefs.SetString("Torsatra_NextCheck", licenseData.NextCheck.ToString());
			PlayerPrefs.SetString("Torsatra_SchemeId", licenseData.SchemeId);
			PlayerPrefs.SetString("Torsatra_Expires", licenseData.ExpiresDate);

			// Writes the preferences to disk now instead of waiting for the application to quit.
			PlayerPrefs.Save();
		}
	}
}
