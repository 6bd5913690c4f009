/*
 * Agreement step of the license window: the Next button is enabled only while the agreement toggle
 * is on, and Next, Cancel, Esc and Return are wired to delegates supplied by the caller. All three
 * delegates must be assigned before any click, because they are invoked without null checks.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Torsatra.License.LicenseWindow
{
	public class AgreementWnd : MonoBehaviour
	{
		[SerializeField]
		private Toggle agreeToggle;
		[SerializeField]
		private Button nextBtn;

		public Action OnLicenseAgreeDelegate
		{
			private get;
			set;
		}
		public Action OnNextDelegate
		{
			private get;
			set;
		}
		public Action OnCloseDelegate
		{
			private get;
			set;
		}

		[UsedImplicitly]
		public void OnToggle()
		{
			nextBtn.interactable = agreeToggle.isOn;
		}
		[UsedImplicitly]
		public void OnNextClick()
		{
			// Agreement is reported before the window hides and the next step opens.
			OnLicenseAgreeDelegate();
			HideWindow();
			OnNextDelegate();
		}
		[UsedImplicitly]
		public void OnCancelClick()
		{
			HideWindow();
			OnCloseDelegate();
		}
		[UsedImplicitly]
		public void HideObject()
		{
			HideWindow();
		}

		public void ShowWindow()
		{
			gameObject.SetActive(true);
		}
		public void HideWindow()
		{
			gameObject.SetActive(false);
		}
		public void OnEscKeyCode()
		{
			OnCancelClick();
		}
		public void OnReturnKeyCode()
		{
			if (agreeToggle.isOn)
			{
				OnNextClick();
			}
		}
	}
}
