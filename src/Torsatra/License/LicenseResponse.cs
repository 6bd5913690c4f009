/*
 * Result of one license request, filled either by JsonApi.ParseAttributes from the reply or by the
 * three-argument constructor for local failures. Each mapped name must match with exact case, and
 * LicenseExpires accepts either license_expires or expires. LicenseKey and Code carry no mapping,
 * so the reply can reach them only through name-based matching.
 */
using System;
using Torsatra.JsonApi.Attributes;

namespace Torsatra.License
{
	public class LicenseResponse
	{
		public LicenseResponse(string licenseKey)
		{
			LicenseKey = licenseKey;
		}
		public LicenseResponse(string licenseKey, LicenseResponseStatus statusCode, string message)
		{
			LicenseKey = licenseKey;
			Code = statusCode;
			Message = message;
		}

		public string LicenseKey { get; private set; }
		public LicenseResponseStatus Code { get; private set; }
        [JsonApiAttribute("message", StringComparison.Ordinal)]
        public string Message { get; set; }
		[JsonApiAttribute("activation_code", StringComparison.Ordinal)]
		public string ActivationCode { get; private set; }
		[JsonApiAttribute("scheme_id", StringComparison.Ordinal)]
		public string SchemeId { get; private set; }
		[JsonApiAttribute("scheme_title", StringComparison.Ordinal)]
		public string SchemeTitle { get; private set; }
		[JsonApiAttribute("license_expires", StringComparison.Ordinal)]
		[JsonApiAttribute("expires", StringComparison.Ordinal)]
		public string LicenseExpires { get; private set; }
		[JsonApiAttribute("next_check", StringComparison.Ordinal)]
		public int NextCheck { get; private set; }
	}
}
