using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Placeholder object of an input field: shown while the field is empty, hidden once it holds
/// text. Windows that prefill the field hide it themselves through HidePlaceholder.
/// </summary>
public class CustomPlaceholder : MonoBehaviour
{
    [SerializeField]
    private InputField inputField;

    /// <summary>
    /// The listener is added while the object is awake, so an emptied field brings the placeholder
    /// back even after it was hidden.
    /// </summary>
    private void Awake()
    {
        inputField.onValueChanged.AddListener(UpdatePlaceholder);
    }

    private void UpdatePlaceholder(string text)
    {
        gameObject.SetActive(string.IsNullOrEmpty(text));
    }

    public void HidePlaceholder()
    {
        gameObject.SetActive(false);
    }
}
