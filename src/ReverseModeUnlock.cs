/*
 * Ties the reverse-mode toggle to product key 446. While that product is expired, the toggle is
 * locked and switched off, and the event trigger is enabled in its place. OnEnable subscribes to
 * the store's product stream until the component is disabled, then calls Touch so the store
 * re-emits the current state of 446 to the new subscription.
 */
using Torsatra.AmemberProduct;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;

public class ReverseModeUnlock : MonoBehaviour
{
#pragma warning disable CS0649
    [SerializeField] private Toggle reverseModeToggle;
    [SerializeField] private EventTrigger reverseModeEventTrigger;
#pragma warning restore CS0649

    private void Awake()
    {
        // Keeps the trigger off until the first state for 446 arrives.
        reverseModeEventTrigger.enabled = false;
    }

    private void OnEnable()
    {
        AmemberStore.Singleton.ProductAsObservable()
                    .TakeUntilDisable(this)
                    .Where(product => product.KeyString.Equals("446"))
                    .Select(product => product.IsExpired)
                    .Subscribe(value =>
                               {
                                   reverseModeToggle.interactable = !value;
                                   if (value)
                                   {
                                       reverseModeToggle.isOn = false;
                                   }
                                   reverseModeEventTrigger.enabled = value;
                               });

        // The product stream does not replay earlier values, so without this call the subscription
        // above would wait for the next store update.
        AmemberStore.Singleton.Touch("446");
    }
}
