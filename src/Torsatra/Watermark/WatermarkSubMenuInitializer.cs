/*
 * Invokes the inspector-configured onInit event once, in Start, after objects have run Awake.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Torsatra.Watermark
{
    public class WatermarkSubMenuInitializer : MonoBehaviour
    {
        public UnityEvent onInit;

        private void Start()
        {
            if (onInit != null)
            {
                onInit.Invoke();
            }
        }
    }
}
