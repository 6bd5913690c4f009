/*
 * License key entry window: Next and Return pass the typed text unchanged to
 * OnActivateKeyDelegate, and Cancel or Esc hides the window and quits the application.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Torsatra.License.LicenseWindow
{
	public class InputKeyWnd : MonoBehaviour
	{
		[SerializeField]
		private InputField keyText;

		private Action onEndHideWindowAnimationDelegate;

		public Action OnHideWindowDelegate
		{
			private get;
			set;
		}
		public Action<string> OnActivateKeyDelegate
		{
			private get;
			set;
		}

		[UsedImplicitly]
		public void OnNextClick()
		{
			OnActivateKeyDelegate(keyText.text);
		}
		[UsedImplicitly]
		public void OnCancelClick()
		{
			// The hide callback is parked and the public one is cleared, so it runs once, and only
			// when HideObject is called later, not from HideWindow.
			onEndHideWindowAnimationDelegate = OnHideWindowDelegate;
			HideWindow();
			OnHideWindowDelegate = null;
			// Quit has no effect inside the Unity editor.
			Application.Quit();
		}

		[UsedImplicitly]
		public void ShowObject()
		{
			keyText.ActivateInputField();
		}
		[UsedImplicitly]
		public void HideObject()
		{
			gameObject.SetActive(false);

			if (onEndHideWindowAnimationDelegate != null)
			{
				onEndHideWindowAnimationDelegate();
				onEndHideWindowAnimationDelegate = null;
			}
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
			OnNextClick();
		}
	}
}
