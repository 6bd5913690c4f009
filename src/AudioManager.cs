/*
 * Loads audio tracks into the project and reports each outcome through public delegates that other
 * code assigns. A new track's existing OGG target is removed first, then the source is converted
 * by AudioConverter, and on success the result is read back from disk by the LoadAudio coroutine.
 * A saved project instead has every file in its Audio folder loaded directly. Each load raises
 * onStartLoading once and later ends in addAudio or errorMessage. The delegates are invoked
 * without null checks, so they must be assigned before any load begins.
 */
using UnityEngine;
using UnityEngine.Events;
using FFMPEG;
using System.IO;
using System.Collections;

public class AudioManager : MonoBehaviour {

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null before the component wakes and after
    /// any instance is destroyed.
    /// </summary>
    private static AudioManager instance;
    public static AudioManager Instance {
        get {
            return instance;
        }
    }

    public UnityAction onStartLoading;
    /// <summary>
    /// Receives the loaded clip and the file path it came from; the clip's name is that file name
    /// without its extension.
    /// </summary>
    public UnityAction<AudioClip, string> addAudio;
    public UnityAction<string> deleteAudio;
    public UnityAction<string> errorMessage;

    private const string LOAD_ERROR_MESSAGE = "The audio file can't be loaded";

    public void Awake() {
        instance = this;
    }

    /// <summary>
    /// The old OGG is deleted and deleteAudio raised before conversion starts, so a failed
    /// conversion leaves the previous copy of that track gone.
    /// </summary>
    public void LoadAudioToProject(string originAudioFilePath, string oggAudioFilePath) {
        RemoveIfExists(oggAudioFilePath);
        onStartLoading.Invoke();
        LoadConvertAndSaveAudio(originAudioFilePath, oggAudioFilePath);
    }

    public void RemoveIfExists(string oggAudioFilePath) {
        if(File.Exists(oggAudioFilePath)) {
            // Only the extension is dropped, so "my.song.ogg" gives the track name "my.song".
            string trackName = Path.GetFileNameWithoutExtension(oggAudioFilePath);
            deleteAudio(trackName);
            File.Delete(oggAudioFilePath);
        }
    }

    private void LoadConvertAndSaveAudio(string originalAudioFilePath, string oggAudioFilePath) { 
        UnityAction<string> okAction = (string filePath) => { 
            ConvertComplete(filePath); 
        }; 
        UnityAction<string> errorAction = (string errorMessage) => {
            ConvertFailed(errorMessage); 
        }; 


        AudioConverter.Instance.ConvertMp3ToOgg(originalAudioFilePath, oggAudioFilePath, okAction, errorAction); 
    }

    private void ConvertComplete(string oggAudioFilePath) {
        Debug.Log("Succes");
        LoadConvertedAudio(oggAudioFilePath);
    }

    private void ConvertFailed(string errorMsg) {
        Debug.Log("Fail");
        errorMessage(errorMsg);
    }

    private void LoadConvertedAudio(string oggAudioFilePath) { 
        UnityAction<AudioClip, string> okAction = (AudioClip audioClip, string audioClipFilePath) => { 
            LoadSucces(audioClip, audioClipFilePath); 
        }; 
        UnityAction<string> errorAction = (string errorMessage) => { 
            LoadFailed(errorMessage); 
        }; 

        StartCoroutine(LoadAudio(oggAudioFilePath, okAction, errorAction)); 
    }

    public void LoadAudioFromSave(string projectPath) {
        string audioPath = projectPath + "/Audio";
        if(Directory.Exists(audioPath)) {
            string[] audioFilesPaths = Directory.GetFiles(audioPath);
            // Every file in the folder is read as OGG Vorbis whatever its extension; each gets its
            // own coroutine, so these loads run side by side and may finish in any order, each
            // reported on its own.
            foreach(string audioFilePath in audioFilesPaths) {
                onStartLoading.Invoke();
                UnityAction<AudioClip, string> okAction = (AudioClip audioClip, string trackPath) => {
                    LoadSucces(audioClip, trackPath);
                };
                UnityAction<string> errorAction = (string errorMessage) => {
                    LoadFailed(errorMessage);
                };

                StartCoroutine(LoadAudio(audioFilePath, okAction, errorAction));
            }
        }
    }

    private void LoadSucces(AudioClip audioFile, string audioPath) {
        addAudio(audioFile, audioPath);
    }

    private void LoadFailed(string message) {
        errorMessage(message);
    }

    private IEnumerator LoadAudio(string oggAudioFilePath, UnityAction<AudioClip, string> okAction, UnityAction<string> errorAction) {
        WWW www = new WWW("file:///" + oggAudioFilePath);
        while (!www.isDone) {
            yield return www;
        }

        if(!string.IsNullOrEmpty(www.error)) {
            errorAction(www.error);
            yield break;
        }

        // The two false arguments request a 2D clip that is fully loaded rather than streamed.
        AudioClip audioClip = www.GetAudioClip(false, false, AudioType.OGGVORBIS);
        // Waits for the clip's data to finish loading, not just for the download, before the clip
        // is handed out; data that can't be decoded ends the wait as failed.
        while(audioClip.loadState != AudioDataLoadState.Loaded && audioClip.loadState != AudioDataLoadState.Failed) {
            yield return www;
        }

        if (!string.IsNullOrEmpty(www.error) || audioClip.loadState == AudioDataLoadState.Failed) {
            errorAction(string.IsNullOrEmpty(www.error) ? LOAD_ERROR_MESSAGE : www.error);
            yield break;
        }

        // The clip name uses the same rule as RemoveIfExists, so both produce the same track name
        // for one file.
        audioClip.name = Path.GetFileNameWithoutExtension(oggAudioFilePath);

        okAction(audioClip, oggAudioFilePath);
    }

    public void GetAudioInfo(string audioTrack, AudioInformation audioInformation) {
        AudioInfo.Instance.GetAudioInfo(audioTrack, audioInformation);
    }

    private void OnDestroy() {
        instance = null;
    }
}
