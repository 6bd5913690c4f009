/*
 * Caps the target frame rate at 12 frames per second on Awake.
 */
using UnityEngine;

public class QualityManager : MonoBehaviour
{
    void Awake()
    {
        Application.targetFrameRate = 12;
    }

}
