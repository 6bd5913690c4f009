/*
 * Lists the project's audio clips and lets the user import, preview and pick one as the project's
 * soundtrack. Start connects AudioManager callbacks to this panel and then loads the saved audio,
 * so each clip that finishes loading becomes a MusicElement row. Each row reports selection back
 * through SetAudio, which stores the chosen clip's name in addAudioData and hands the clip to
 * AudioController. Undo and redo swap addAudioData and rerun Initialize, which reselects the row
 * whose name matches.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SFB;

public class AddAudioPanel : MonoBehaviour
{
    private const string TOGGLE_ON_TEXT = "ON";
    private const string TOGGLE_OFF_TEXT = "OFF";

    [Header("Add Audio")]
    [SerializeField]
    private Toggle addAudioToggle;
    [SerializeField]
    private GameObject addAudioPanel;

    [Header("Error message")]
    [SerializeField]
    private GameObject errorMessagePanel;
    [SerializeField]
    private Text errorMessageText;

    [Header("Audio List")]
    [SerializeField]
    private GameObject musicFilePrefab;
    [SerializeField]
    private Transform musicFilesScrollContentTransform;

    [Header("Toggle Groups")]
    [SerializeField]
    private ToggleGroup playAudioToggleGroup;
    [SerializeField]
    private ToggleGroup addAudioToProjectToggleGroup;

    [Header("Activity indicator")]
    [SerializeField]
    private GameObject loadingIndicator;

    private List<MusicElement> musicElementsList;

    /// <summary>
    /// The row currently chosen for the project, or null when none is chosen.
    /// </summary>
    private MusicElement addedAudio;

    private AddAudioData addAudioData;

    private AddAudioData addAudioDataUndo;
    private AddAudioData addAudioDataRedo;

    /// <summary>
    /// Set in Awake so MusicElement rows can reach the panel through SetAudio.
    /// </summary>
    public static AddAudioPanel Instance;

    /// <summary>
    /// Stays false until Start has finished, so SaveUISettings writes nothing back to project data
    /// before then.
    /// </summary>
    private bool initialized;

    public void Awake()
    {
        Instance = this;
        initialized = false;
    }

    public void Start()
    {
        ToggleController.Instance.RegisterToggleGroupPanel(addAudioPanel);

        musicElementsList = new List<MusicElement>();

        addAudioData = ProjectManager.Instance.Data.addAudioData;

        loadingIndicator.SetActive(false);
        // The callbacks are assigned before LoadAudioFromSave so that clips loaded from the save
        // also create rows. onStartLoading shows the loading indicator, and addAudio and
        // errorMessage hide it again.
        AudioManager.Instance.onStartLoading = () =>
        {
            loadingIndicator.SetActive(true);
        };

        AudioManager.Instance.addAudio = (AudioClip audioClip, string trackPath) =>
        {
            LoadAudioClip(audioClip, trackPath);
            loadingIndicator.SetActive(false);
        };
        AudioManager.Instance.deleteAudio = (string audioName) =>
        {
            RemoveAudioClip(audioName);
        };
        AudioManager.Instance.errorMessage = (string errorMessage) =>
        {
            ShowErrorMessage(errorMessage);
            loadingIndicator.SetActive(false);
        };

        AudioManager.Instance.LoadAudioFromSave(ProjectManager.Instance.GetProjectPath());
        
        initialized = true;
    }

    private void Initialize()
    {
        if (addedAudio)
        {
            // Deselecting clears the name in the data, so the name to select is kept across it.
            string audioName = addAudioData.audioName;
            addAudioToProjectToggleGroup.SetAllTogglesOff();
            addAudioData.audioName = audioName;
            addedAudio = null;
        }

        // Picks every row whose full clip name equals the stored name and marks it as added, which
        // also passes it back through SetAudio.
        if (musicElementsList.Count > 0)
        {
            foreach(MusicElement musicElement in musicElementsList)
            {
                if(string.Compare(musicElement.GetAudioName(), addAudioData.audioName) == 0)
                {
                    addedAudio = musicElement;
                    musicElement.AddAudio();
                }
            }
        }
    }

    private void Modifications()
    {
        // The lambdas read the undo and redo fields when they run, not when they are registered.
        UndoController.Instance.Add(
            undoFunction: () => Undo(addAudioDataUndo),
            redoFunction: () => Redo(addAudioDataRedo)
            );
    }

    private void Undo(AddAudioData data)
    {
        // The current data is kept as the redo target before the older state is restored.
        addAudioDataRedo = addAudioData;
        addAudioData = data;
        Initialize();
    }

    private void Redo(AddAudioData data)
    {
        addAudioData = addAudioDataRedo;
        Initialize();
    }

    public void ShowHidePanel(bool state)
    {
        ToggleController.Instance.SetToggleGroupState(addAudioPanel, state);
        errorMessagePanel.SetActive(false);
    }

    public void OnBrowseButton()
    {
        // Stays empty when passed to the file dialog, so no starting folder is given.
        string path = string.Empty;

        ExtensionFilter[] extensionList = new[]
        {
            new ExtensionFilter("Audio Files (.mp3, .wav, .ogg)", "mp3", "wav", "ogg")
        };

        string[] paths = StandaloneFileBrowser.OpenFilePanel("Load Audio", path, extensionList, false);

        if (paths != null && paths.Length > 0 && !string.IsNullOrEmpty(paths[0]))
        {
            path = paths[0].Replace("file://", string.Empty);
            PlayerPrefs.SetString("LastOpenedAudioPath", Path.GetDirectoryName(path));
        }

        else
        {
            return;
        }

        // A path that does not exist, or that does not contain ".mp3", ".wav" or ".ogg" in any
        // letter case, shows an error and stops here.
        if (!File.Exists(path))
        {
            errorMessagePanel.SetActive(true);
            errorMessageText.text = "Incorrect file path";
            return;
        }
        else if (!path.Contains(".mp3", StringComparison.OrdinalIgnoreCase) && !path.Contains(".wav", StringComparison.OrdinalIgnoreCase) && !path.Contains(".ogg", StringComparison.OrdinalIgnoreCase))
        {
            errorMessagePanel.SetActive(true);
            errorMessageText.text = "Selected file is not Audio";
            return;
        }

        string audioName = Path.GetFileNameWithoutExtension(path);
        string hash = UnityEngine.Random.value.ToString();
        Debug.Log(hash);
        // Names up to MAX_NAME_LENGTH (25) characters are kept as they are. A 30-character name
        // keeps its first 25 characters followed by an MD5 sum of the full name, the current time
        // and a random value, so two long names with the same start get different files.
        string newAudioName = audioName.Length <= MusicElement.MAX_NAME_LENGTH ? audioName : (audioName.Substring(0, MusicElement.MAX_NAME_LENGTH) + HashSum.Md5Sum(audioName + DateTime.Now.ToString() + hash));

        // The target always ends in ".ogg", whatever the source extension, and is placed in the
        // project's Audio folder.
        string newAudioPath = ProjectManager.Instance.GetProjectPath() + "/Audio/" + newAudioName + ".ogg";

        AudioManager.Instance.LoadAudioToProject(path, newAudioPath);

        errorMessagePanel.SetActive(false);
    }

    public void OnCloseAddAudionPanel()
    {
        addAudioToggle.isOn = false;
    }

    private void ShowErrorMessage(string errorMassage)
    {
        errorMessageText.text = errorMassage;
        errorMessagePanel.SetActive(true);
    }

    private void LoadAudioClip(AudioClip audioClip, string trackPath)
    {
        GameObject musicObject = Instantiate(musicFilePrefab);
        musicObject.transform.SetParent(musicFilesScrollContentTransform, false);

        // Moves the newest row to the top of the list.
        musicObject.transform.SetAsFirstSibling();

        MusicElement musicElement = musicObject.GetComponent<MusicElement>();
        if (musicElement)
        {
            musicElementsList.Add(musicElement);
            musicElement.SetAudioClip(audioClip);
            musicElement.SetAudioPath(trackPath);
            musicElement.SetToggleGroups(playAudioToggleGroup, addAudioToProjectToggleGroup);
            musicElement.UndoEvent.AddListener(AddUndoEvent);
        }

        // If the stored name matches this clip's name, the row is marked as added again, which
        // restores a saved selection while the saved audio loads.
        if(!string.IsNullOrEmpty(addAudioData.audioName) && string.Compare(addAudioData.audioName, audioClip.name) == 0)
        {
            musicElement.AddAudio();
            addedAudio = musicElement;
        }
    }

    private void RemoveAudioClip(string audioName)
    {
        foreach (MusicElement musicElement in musicElementsList)
        {
            string name = musicElement.GetAudioName();
            if (string.Compare(name, audioName) == 0)
            {
                // Clears the add state first, which calls SetAudio(null) and empties the stored
                // name. Destroy takes effect at the end of the frame, so the name can still be
                // read by RemoveAll below.
                musicElement.OnAddAudio(false);
                Destroy(musicElement.gameObject);
            }
        }
        musicElementsList.RemoveAll(musicElement => string.Compare(musicElement.GetAudioName(), audioName) == 0);
    }

    public void AddUndoEvent()
    {
        // Keeps the data as it was before the change, for the undo lambda.
        addAudioDataUndo = addAudioData;
        Modifications();
    }

    private void SaveUISettings()
    {
        if (initialized)
        {
            ProjectManager.Instance.Data.addAudioData = addAudioData;
        }
    }

    public MusicElement GetSelectedMusic()
    {
        return addedAudio;
    }

    public void SetAudio(MusicElement musicElement)
    {
        // A null element means nothing is selected and the stored name becomes empty.
        addedAudio = musicElement;
        if (musicElement)
        {
            AudioController.Instance.SetAudioClip(musicElement.GetAudioClip());
            addAudioData.audioName = musicElement.GetAudioName();
        }
        else
        {
            addAudioData.audioName = string.Empty;
        }

        SaveUISettings();
    }

    public void PlaySelectedAudio(bool state)
    {
        if (state)
        {
            // Turns off every row's play toggle before the selected clip plays.
            foreach (MusicElement musicElement in musicElementsList)
            {
                musicElement.StopAudio();
            }

            if (addedAudio)
            {
                AudioController.Instance.SetAudioClip(addedAudio.GetAudioClip());
                AudioController.Instance.PlayAudio();
            }
        }
        else
        {
            AudioController.Instance.StopAudio();
        }
    }

    private void OnDestroy()
    {
        // Removes the rows this panel created and clears the static reference, so nothing else
        // reaches a destroyed panel.
        foreach (MusicElement musicElement in musicElementsList)
        {
            Destroy(musicElement.gameObject);
        }
        musicElementsList.Clear();

        Instance = null;
    }
}
