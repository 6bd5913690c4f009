/*
 * Displays one audio clip as a row, with its shortened name, its length, a play toggle and an add
 * toggle. AddAudioPanel creates each row and calls SetAudioClip, SetAudioPath and SetToggleGroups
 * on it. After that the row reports play, add and remove actions to AudioController, AudioManager
 * and AddAudioPanel.Instance. The full clip name from GetAudioName is what the panel matches
 * selections on.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MusicElement : MonoBehaviour 
{
    /// <summary>
    /// Shared with AddAudioPanel, which also uses it to shorten imported file names.
    /// </summary>
    public const int MAX_NAME_LENGTH = 25;

    [Header("Music info")]
    [SerializeField]
    private Text musicName;
    [SerializeField]
    private Text musicTime;

    [Header("Play and Pause")]
    [SerializeField]
    private Toggle playToggle;
    [SerializeField]
    private Image playIcon;

    [Header("Add Button")]
    [SerializeField]
    private Toggle addAudioToProjectToggle;
    [SerializeField]
    private Text addAudioToProjectText;

    private AudioClip musicTrack;
    private string audioPath;
    private AudioInformation audioInformation;

    private bool isAdded;

    /// <summary>
    /// AddAudioPanel listens to this event to record an undo step.
    /// </summary>
    private UnityEvent undoEvent = new UnityEvent();

    public UnityEvent UndoEvent
    {
        get
        {
            return undoEvent;
        }
    }

    public bool IsAdded
    {
        get
        {
            return isAdded;
        }
    }

    public string PathToFile
    {
        get
        {
            return audioPath;
        }
    }

    public AudioInformation Information
    {
        get
        {
            return audioInformation;
        }
    }

    public void OnAddAudio(bool state)
    {
        isAdded = state;

        if (state)
        {
            // The button text flips to "Remove" while the clip is added and back to "Add" when it
            // is not.
            addAudioToProjectText.text = "Remove";
            AddAudioPanel.Instance.SetAudio(this);
        }
        else
        {
            addAudioToProjectText.text = "Add";
            AddAudioPanel.Instance.SetAudio(null);
        }
    }

    public void AddUndoEvent()
    {
        undoEvent.Invoke();
    }

    public void StopAudio()
    {
        playToggle.isOn = false;
    }

    public void OnPlay(bool state)
    {
        // The play icon is hidden while the clip plays.
        playIcon.enabled = !state;

        if (state)
        {
            AudioController.Instance.SetAudioClip(musicTrack);
            AudioController.Instance.PlayAudio();
        }
        else
        {
            AudioController.Instance.StopAudio();
        }
    }
    
    public void SetAudioClip(AudioClip audioClip)
    {
        musicTrack = audioClip;

        string audioName = musicTrack.name;

        // Only the shown name is shortened. For a 30-character name, the first 25 characters are
        // shown followed by "...". GetAudioName still returns the full name.
        if (audioName.Length > MAX_NAME_LENGTH)
        {
            audioName = audioName.Substring(0, MAX_NAME_LENGTH) + "...";
        }

        musicName.text = audioName;
        // Shows the length with one decimal, for example 12.34 becomes "12.3 sec".
        musicTime.text = audioClip.length.ToString("F1") + " sec";
    }

    public void SetAudioPath(string audioPath)
    {
        this.audioPath = audioPath;
        // A new AudioInformation object is created for each path and filled in by AudioManager.
        audioInformation = new AudioInformation();
        AudioManager.Instance.GetAudioInfo(audioPath, audioInformation);
    }

    public void SetToggleGroups(ToggleGroup playAudioToggleGroup, ToggleGroup addAudioToProjectToggleGroup)
    {
        playToggle.group = playAudioToggleGroup;
        addAudioToProjectToggle.group = addAudioToProjectToggleGroup;
    }

    public void AddAudio()
    {
        addAudioToProjectToggle.isOn = true;
        AddAudioPanel.Instance.SetAudio(this);
    }

    public void RemoveAudio()
    {
        // Deletes the clip's file through AudioManager before clearing the selection.
        AudioManager.Instance.RemoveIfExists(PathToFile);

        addAudioToProjectToggle.isOn = false;
        AddAudioPanel.Instance.SetAudio(null);
    }

    public string GetAudioName()
    {
        return musicTrack.name;
    }

    public AudioClip GetAudioClip()
    {
        return musicTrack;
    }
}
