/*
 * Shows a loading overlay with a percentage while a scene loads asynchronously, and survives scene
 * changes through a static instance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Loading between 2 screens
/// </summary>
public class Loader : MonoBehaviour
{
    private AsyncOperation mOperation;

    [SerializeField]
    private GameObject loader;

    [SerializeField]
    private Text percentLabel;

    public static Loader instance;

    private void Awake()
    {
        instance = this;
        DontDestroyOnLoad(this);
    }

    private void Update()
    {
        if(mOperation != null)
        {
            // Example: progress 0.423 gives Ceil(42.3) = 43, shown as "43 %".
            percentLabel.text = Mathf.Ceil(mOperation.progress * 100).ToString() + " %";

            if (mOperation.isDone)
            {
                loader.SetActive(false);
                // Disabling stops Update until LoadScene re-enables it, and triggers OnDisable,
                // which unloads unused assets after every finished load.
                enabled = false;

                percentLabel.text = 0 + " %";
            }
        }
    }

    public void LoadScene(object name)
    {
        enabled = true;
        loader.SetActive(true);
        mOperation = SceneManager.LoadSceneAsync(name.ToString());
    }

    private void OnDisable()
    {
        Resources.UnloadUnusedAssets();
    }
}
