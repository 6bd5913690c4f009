/*
 * Sends license requests to the licensing service as Unity coroutines and turns each reply into a
 * LicenseResponse. The four public methods differ only in endpoint: all post the key and this
 * device's identifier through DoRequest, so they need an active component to run the coroutine.
 */
using System.Collections;
using Torsatra.JsonApi;
using UnityEngine;
using UnityEngine.Events;

namespace Torsatra.License
{
	public class LicenseManager : MonoBehaviour
	{
		public static string GetUniqueId()
		{
			return SystemInfo.deviceUniqueIdentifier;
		}

		public void ActivateRequest(string key, UnityAction<LicenseResponse> callback)
		{
			StartCoroutine(DoRequest("https://license.example/in/softsale/api/activate", key, callback));
		}

		public void CheckActivationRequest(string key, UnityAction<LicenseResponse> callback)
		{
			StartCoroutine(DoRequest("https://license.example/in/softsale/api/check-activation", key, callback));
		}

		public void DeactivateRequest(string key, UnityAction<LicenseResponse> callback)
		{
			StartCoroutine(DoRequest("https://license.example/in/softsale/api/deactivate", key, callback));
		}

		public void CheckLicenseRequest(string key, UnityAction<LicenseResponse> callback)
		{
			StartCoroutine(DoRequest("https://license.example/in/softsale/api/check-license", key, callback));
		}

		internal static IEnumerator DoRequest(string url, string licenseKey, UnityAction<LicenseResponse> callback)
        {
			WWWForm form = new WWWForm();
			form.AddField("key", licenseKey);

			form.AddField("request[hardware-id]", GetUniqueId());

			WWW www = new WWW(url, form);
			yield return www;

			LicenseResponse resp = new LicenseResponse(licenseKey);
			// The callback always receives a response: a network failure becomes NETWORK_ERROR,
			// and any parsing failure, including a reply that is not a JSON object, becomes
			// UNKNOWN_FORMAT, each with the error text as Message.
			if (string.IsNullOrEmpty(www.error))
			{
				try
				{
					var data = (System.Collections.Generic.IDictionary<string, object>) MiniJSON.Json.Deserialize(www.text);
					// Top-level reply members are copied onto the response's matching properties;
					// members without a counterpart are ignored.
					JsonApi.JsonApi.ParseAttributes(data, resp, typeof(LicenseResponse));
				}
				catch (System.Exception exc)
				{
					resp = new LicenseResponse(licenseKey, LicenseResponseStatus.UNKNOWN_FORMAT, exc.Message);
				}
			}
			else
			{
				resp = new LicenseResponse(licenseKey, LicenseResponseStatus.NETWORK_ERROR, www.error);
			}

			if (callback != null)
			{
				callback(resp);
			}

			yield break;
		}
	}
}
