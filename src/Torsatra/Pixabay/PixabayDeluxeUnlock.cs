/*
 * Shows the Pixabay button group while the store reports one product as unexpired, listening from
 * each enable to the next disable; subscribing before Touch lets it catch any update that Touch
 * sets off.
 */
using Torsatra.AmemberProduct;
using UnityEngine;
using UniRx;

namespace Torsatra.Pixabay {
    public class PixabayDeluxeUnlock : MonoBehaviour {
        [SerializeField]
        private GameObject pixabayButtonGroup;

        private void OnEnable() {
            AmemberStore.Singleton.ProductAsObservable()
                .TakeUntilDisable(this)
                .Where(product => product.KeyString.Equals("446"))
                .Select(product => !product.IsExpired)
                .Subscribe(pixabayButtonGroup.SetActive);
            
            AmemberStore.Singleton.Touch("446");
        }
    }
}
