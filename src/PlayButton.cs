/*
 * Swaps the play and pause icons of a toggle: pause shows while the toggle is on, play while it is
 * off.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayButton : MonoBehaviour
{
    [Header("Play Toggle")]
    [SerializeField]
    Image playIcon;
    [SerializeField]
    Image pauseIcon;

    public void OnPlayToggle (bool state)
    {
        playIcon.enabled = !state;
        pauseIcon.enabled = state;
    }
}
