/*
 * Dialog in which the user types a Pixabay API key. It sets the key link text on open, opens that
 * link on request, and hands the typed key to OnDefineButtonClickDelegate when the first button is
 * clicked. Hiding destroys the dialog's GameObject, so each instance is used once, and each button
 * clears its callback after running it.
 */
using System;
using JetBrains.Annotations;
using Torsatra.UI;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Torsatra.Pixabay {
	public class PixabayEnterKeyDialogWindow : MonoBehaviour, IDialogView, IWindowHidden, IEnterKeyDialogView, IDisposable {
		[SerializeField]
		private InputField apiKeyField;
		
		[SerializeField]
		private Text linkButtonText;

		#region Setter/getter
		public Action OnFirstButtonClickDelegate { get; set; }

		public Action OnSecondButtonClickDelegate { get; set; }
		#endregion

		public void ShowWindow() {
			linkButtonText.text = PixabayManager.API_KEY_LINK;
			gameObject.SetActive(true);
		}

		public void HideWindow() => Dispose();

		// Using Unity GUI method
		// ReSharper disable UnusedMember.Global
		[UsedImplicitly]
		public void OnFirstButtonClick() {
			OnDefineButtonClickDelegate?.Invoke(apiKeyField.text);
			HideWindow();
			// Unity destroys objects at the end of the frame, so this line still runs after
			// HideWindow.
			OnDefineButtonClickDelegate = null;
		}

		[UsedImplicitly]
		public void OnSecondButtonClick() {
			OnSecondButtonClickDelegate?.Invoke();
			HideWindow();
			OnSecondButtonClickDelegate = null;
		}

		[UsedImplicitly]
		public void OnApiKeyLinkClick() {
			Application.OpenURL(PixabayManager.API_KEY_LINK);
        }
		// ReSharper restore UnusedMember.Global

		public void Dispose() => Destroy(gameObject);

		/// <summary>
		/// The title, message and button setters do nothing, so those texts stay as they are in the
		/// scene.
		/// </summary>
		public void SetTitle(string titleText) {}

		public void SetMessage(string messageText) {}

		public void SetFirstButton(string buttonText) {}

		public void SetSecondButton(string buttonText) {}

		public Action<string> OnDefineButtonClickDelegate { get; set; }

		public void SetApiKey(string key) => apiKeyField.text = key;
	}
}
