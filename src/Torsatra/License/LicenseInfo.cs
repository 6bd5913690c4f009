/*
 * Static helpers that read and change the license record held by LicenseMigrationController, plus
 * a separate validation date kept in PlayerPrefs. SetLicense writes a server response into the
 * record and restarts the validation date. UpdateOfflineLicense and PassLicense adjust the record
 * without the server, and ClearLicenseInfo resets it. Each change is saved at once through
 * SaveLicenseData.
 */
using System;
using Torsatra.Utils;
using UnityEngine;

namespace Torsatra.License
{
	public static class LicenseInfo
	{
		private const int TICKS_IN_SECOND = 10000000;

		public static bool IsSevenDaysPassed
		{
			get
			{
				return DaysPassed >= 7;
			}
		}
		/// <summary>
		/// True when the clock reads no later than the stored LastCheck, for example after the
		/// system time is set back; with LastCheck 0 it is never true.
		/// </summary>
		public static bool TimeWasRewind
		{
			get
			{
				return DateTime.UtcNow.Ticks <= LicenseMigrationController.SingletonData().LastCheck;
			}
		}
		public static string LicenseKey
		{
			get
			{
				LicenseData data = LicenseMigrationController.SingletonData();
				return data.LicenseKey;
			}
		}
		private static DateTime DayOfValidation
		{
			get
			{
				return TimeUtils.UnixTimeStampToDateTime(Convert.ToInt64(PlayerPrefs.GetString("FVSL_DayOfValidation", "0")));
			}
		}
		private static long DaysPassed
		{
			get
			{
				// Truncates toward zero, so 6.9 days counts as 6 and IsSevenDaysPassed stays
				// false.
				return (long)DateTime.UtcNow.Subtract(DayOfValidation).TotalDays;
			}
		}

		public static void PassLicense()
		{
			LicenseData data = LicenseMigrationController.SingletonData();
			data.License = 0;
			data.LicenseKey = string.Empty;
			LicenseMigrationController.SaveLicenseData(data);
		}
		public static void UpdateOfflineLicense()
		{
			LicenseData data = LicenseMigrationController.SingletonData();
			data.License = 1;

			// Rounds the current time down to a whole second, then moves NextCheck by the whole
			// seconds elapsed since LastCheck: with LastCheck at 100 s and now at 160 s, 100 - 160
			// = -60, so NextCheck grows by 60.
			long currentTicks = DateTime.UtcNow.Ticks / TICKS_IN_SECOND * TICKS_IN_SECOND;
			data.NextCheck -= (data.LastCheck - currentTicks) / TICKS_IN_SECOND;
			data.LastCheck = currentTicks;

			LicenseMigrationController.SaveLicenseData(data);
		}
		public static bool IsLicenseValidAndActive()
		{
			LicenseData data = LicenseMigrationController.SingletonData();
			return data.License == 1;
		}

		public static void SetLicense(string licenseKey, LicenseResponse response)
		{
			LicenseData data = LicenseMigrationController.SingletonData();

			string uniqueId = LicenseManager.GetUniqueId();
			// Without a device identifier, the record is cleared instead of activated.
			if (String.IsNullOrEmpty(uniqueId))
			{
				ClearLicenseInfo();
				return;
			}

			data.License = 1;
			data.LicenseKey = licenseKey;
			data.HardwareId = uniqueId;
			data.ActivationCode = !string.IsNullOrEmpty(response.ActivationCode) ? response.ActivationCode : string.Empty;
			data.SchemeId = response.SchemeId;
			data.NextCheck = response.NextCheck;

			long currentTicks = DateTime.UtcNow.Ticks / TICKS_IN_SECOND * TICKS_IN_SECOND;
			data.LastCheck = currentTicks;
			data.ExpiresDate = response.LicenseExpires;

			LicenseMigrationController.SaveLicenseData(data);
			SaveNewDayOfValidation();
		}

		public static void ClearLicenseInfo()
		{
			Debug.Log("Clear license info!");
			LicenseMigrationController.SaveLicenseData(new LicenseData());
		}

		private static void SaveNewDayOfValidation()
		{
			PlayerPrefs.SetString("FVSL_DayOfValidation", TimeUtils.DateTimeToUnixTimestamp(DateTime.UtcNow).ToString());
		}
	}
}
