/*
 * Opens the image search window from a UI button by calling ShowWindow on its IWindowHidden
 * component. When no window is assigned or it has no such component, the click does nothing.
 */
using JetBrains.Annotations;
using Torsatra.Utils;
using UnityEngine;

namespace Torsatra.Pixabay {
	public class PixabaySettingsPanelView : MonoBehaviour {
		[SerializeField]
		private GameObject searchImageWindow;
		
		// Using Unity GUI method
        // ReSharper disable UnusedMember.Global
        [UsedImplicitly]
		public void DownloadImage() {
			if (searchImageWindow == null) {
				return;
			}
			
			IWindowHidden windowHidden = searchImageWindow.GetComponent<IWindowHidden>();
			if (windowHidden == null) {
				return;
			}
			
			windowHidden.ShowWindow();
		}
        // ReSharper restore UnusedMember.Global
	}
}
