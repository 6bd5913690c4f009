/*
 * Wraps one AudioSource behind a static Instance that is set in Awake and cleared in OnDestroy;
 * callers set a clip, then play or stop it, and both calls only log a message when no clip is set.
 */
using UnityEngine;

public class AudioController : MonoBehaviour
{
    [SerializeField] private AudioSource audioSource;

    private static AudioController instance;

    public static AudioController Instance
    {
        get
        {
            return instance;
        }
    }

    public void Awake()
    {
        instance = this;
    }

    public void SetAudioClip(AudioClip audioClip)
    {
        audioSource.clip = audioClip;
    }

    public void PlayAudio()
    {
        if (audioSource.clip == null)
        {
            Debug.Log("No Audio clip");
            return;
        }

        audioSource.Play();
    }

    public void StopAudio()
    {
        if (audioSource.clip == null)
        {
            Debug.Log("No Audio clip");
            return;
        }

        audioSource.Stop();
    }

    private void OnDestroy()
    {
        instance = null;
    }
}
