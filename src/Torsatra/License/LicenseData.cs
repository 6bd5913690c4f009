/*
 * Serializable record of the stored license state. The constructor sets every string to empty and
 * every number to zero; ClearLicenseInfo saves exactly that as the cleared state, where License 0
 * means inactive.
 */
using System;

namespace Torsatra.License
{
	[Serializable]
	public class LicenseData
	{
		public string ActivationCode;
		public string ExpiresDate;
		public string HardwareId;
		public long LastCheck;
		public int License;
		public string LicenseKey;
		public long NextCheck;
		public string SchemeId;

		public LicenseData()
		{
			ActivationCode = string.Empty;
			HardwareId = string.Empty;
			LastCheck = 0;
			License = 0;
			LicenseKey = string.Empty;
			NextCheck = 0;
			SchemeId = string.Empty;
			ExpiresDate = string.Empty;
		}
	}
}
