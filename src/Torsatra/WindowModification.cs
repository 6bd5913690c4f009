/*
 * Switches the app to windowed mode when the object wakes.
 */
using UnityEngine;

namespace Torsatra
{
    public class WindowModification : MonoBehaviour
    {
        private void Awake()
        {
            Screen.fullScreen = false;
        }
    }
}
