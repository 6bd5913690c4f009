using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[System.Serializable]
public class DefaultProjectEvent : UnityEvent<string, Texture2D>
{
}

public class DefaultGalleryProject : MonoBehaviour
{
    private const string UNFINISHED = "Unfinished_";

    [SerializeField] private string m_ProjectName;
    [SerializeField] private Texture2D m_ProjectTexture;
    [SerializeField] private ProjectType m_ProjectType;

    [SerializeField] private Toggle m_ProjectToggle;
    [SerializeField] private Image m_ProjectImage;

    [SerializeField] private DefaultProjectEvent OnProjectSelect;

    /// <summary>
    /// Builds the preview sprite from the whole texture with a centred pivot.
    /// </summary>
    public void OnEnable()
    {
        Sprite projectSprite = Sprite.Create(m_ProjectTexture, new Rect(0,0, m_ProjectTexture.width, m_ProjectTexture.height), new Vector2(0.5f, 0.5f), 100);
        m_ProjectImage.sprite = projectSprite;
    }

    /// <summary>
    /// Resets the toggle so the same entry can be chosen again the next time the gallery opens, and
    /// releases the preview sprite that OnEnable makes anew.
    /// </summary>
    public void OnDisable()
    {
        m_ProjectToggle.isOn = false;
        Destroy(m_ProjectImage.sprite);
    }

    public void OnSelectProjectToggleClick(bool state)
    {
        // Only the switch to on raises the event, so deselecting a toggle does nothing.
        if (state == false)
        {
            return;
        }
        // Entries of any type other than FINISHED get the Unfinished_ prefix on the name passed on.
        string projectName = (m_ProjectType == ProjectType.FINISHED ? string.Empty : UNFINISHED) + m_ProjectName;
        OnProjectSelect.Invoke(projectName, m_ProjectTexture);
    }
}
