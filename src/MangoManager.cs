using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[System.Serializable]
public class VidelloProjectItem
{
    public string id;
    public string name;
}

[System.Serializable]
public class VidelloProjectList
{
    public VidelloProjectItem[] videlloProjectItems;
}

/// <summary>
/// Raised with the parsed project list.
/// </summary>
[System.Serializable]
public class VidelloRequestResult : UnityEvent<VidelloProjectList>
{
}

/// <summary>
/// Raised with the error text of a failed request.
/// </summary>
[System.Serializable]
public class VidelloErrorResult : UnityEvent<string>
{
}

/// <summary>
/// Answer of the file host: the link to the uploaded file.
/// </summary>
[System.Serializable]
public class UploadVideoResult
{
    public string link;
}

/// <summary>
/// Error answer of the video platform, e.g. {"metadata":{"error":"..."}}.
/// </summary>
[System.Serializable]
public class VidelloError
{
    [System.Serializable]
    public class Metadata
    {
        public string error;
    }

    public Metadata metadata;
}

/// <summary>
/// Talks to the video platform's project API with form posts. Results and errors reach callers only
/// through the three events below, never as return values.
/// </summary>
public class VidelloManager : MonoBehaviour
{
    private const string FILE_HOSTING_URL = "https://file.io";
    private const string SECRET_KEY = "YOUR_VIDELLO_SECRET_KEY";

    private const string PROJECTS_LIST_REQUEST_URL = "https://api.vidello.com/v1/integrations/projects";
    private const string VIDEO_EXPORT_REQUEST_URL = "https://api.vidello.com/v1/integrations/import-video";

    private string apiKey = string.Empty;

    [HideInInspector]
    public VidelloRequestResult OnApiResult = new VidelloRequestResult();

    [HideInInspector]
    public VidelloErrorResult OnApiError = new VidelloErrorResult();

    [HideInInspector]
    public UnityEvent OnUplodeComplete = new UnityEvent();

    /// <summary>
    /// The key is kept so the later export request can reuse it. It is saved to player prefs only
    /// after the list request succeeds.
    /// </summary>
    public void RequestVidelloProjectsList(string apiKey)
    {
        this.apiKey = apiKey;

        WWWForm form = new WWWForm();
        form.AddField("secret", SECRET_KEY);
        form.AddField("apikey", apiKey);

        StartCoroutine(SendVidelloProjectListRequest(PROJECTS_LIST_REQUEST_URL, form));
    }

    private IEnumerator SendVidelloProjectListRequest(string url, WWWForm form)
    {
        WWW www = new WWW(url, form);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            ParseProjectsListResponse(www.text);
            // The key is stored after parsing, so a key that gets an error response is never
            // saved.
            PlayerPrefs.SetString(Constants.VIDELLO_APIKEY, apiKey);
        }
        else
        {
            ParseErrorCode(www.text, www.error);
        }
        www.Dispose();
    }

    private void ParseProjectsListResponse(string json)
    {
        // JsonUtility cannot parse a top-level JSON array, so the response is wrapped in an object
        // whose one field matches VidelloProjectList. For example, "[{...}]" becomes
        // {"videlloProjectItems":[{...}]}.
        VidelloProjectList list = JsonUtility.FromJson<VidelloProjectList>("{\"videlloProjectItems\":" + json + "}");
        OnApiResult.Invoke(list);
    }

    /// <summary>
    /// This takes two steps. The video goes to a file host first, and the returned link becomes the
    /// "url" field of the import request. If the host upload fails, the callback never runs,
    /// urlPath stays null and no import request is sent.
    /// </summary>
    public IEnumerator UploadVideoToVidello(string videoPath, string projectId, string videoName)
    {
        string urlPath = null;

        yield return StartCoroutine(UploadVideoToNetworkHost(videoPath, (value) =>
        {
            urlPath = value;
        }));
        if (urlPath == null)
        {
            yield break;
        }

        yield return new WaitForSeconds(1f);

        WWWForm form = new WWWForm();
        form.AddField("secret", SECRET_KEY);
        form.AddField("apikey", apiKey);
        form.AddField("url", urlPath);
        form.AddField("project_id", projectId);
        form.AddField("name", videoName);

        yield return SendVidelloExportVideoRequest(VIDEO_EXPORT_REQUEST_URL, form);
    }

    private IEnumerator UploadVideoToNetworkHost(string videoPath, System.Action<string> result)
    {
        // The whole video is read into memory before it is posted.
        byte[] bytes = File.ReadAllBytes(videoPath);
        WWWForm form = new WWWForm();
        form.AddBinaryData("file", bytes);

        WWW www = new WWW(FILE_HOSTING_URL, form);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            UploadVideoResult videoResult = JsonUtility.FromJson<UploadVideoResult>(www.text);
            result(videoResult.link);
        }
        else
        {
            Debug.Log(www.error);
            Debug.Log(www.text);
            ParseErrorCode(www.text, www.error);
        }
        www.Dispose();
    }

    private IEnumerator SendVidelloExportVideoRequest(string url, WWWForm form)
    {
        WWW www = new WWW(url, form);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            OnUplodeComplete.Invoke();
        }
        else
        {
            ParseErrorCode(www.text, www.error);
        }
        www.Dispose();
    }

    /// <summary>
    /// A body that is empty or has no error of the API's form (a network failure, the file host's
    /// answer) gives the request's own error text.
    /// </summary>
    private void ParseErrorCode(string json, string error)
    {
        VidelloError videlloError = null;
        try
        {
            videlloError = JsonUtility.FromJson<VidelloError>(json);
        }
        catch (System.ArgumentException)
        {
        }
        bool hasError = videlloError != null && videlloError.metadata != null && !string.IsNullOrEmpty(videlloError.metadata.error);
        OnApiError.Invoke(hasError ? videlloError.metadata.error : error);
    }
}
