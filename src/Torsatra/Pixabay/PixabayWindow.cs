/*
 * Shows or hides this window along with its list view, which is told first; if the list view lacks
 * an IWindowHidden component, the window's own state doesn't change.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Torsatra.Pixabay {
	public class PixabayWindow : MonoBehaviour, IWindowHidden {

		[SerializeField]
		private GameObject listView;

		#region IWindowHidden
		public void ShowWindow() {
			IWindowHidden windowHidden = listView.GetComponent<IWindowHidden>();
			
			if (windowHidden == null) {
				return;
			}
			
			windowHidden.ShowWindow();
			gameObject.SetActive(true);
		}

		public void HideWindow() {
			IWindowHidden windowHidden = listView.GetComponent<IWindowHidden>();
			if (windowHidden == null) {
				return;
			}
			
			windowHidden.HideWindow();
			gameObject.SetActive(false);
		}
		#endregion
	}
}
