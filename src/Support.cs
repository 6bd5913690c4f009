/*
 * Opens a fixed support page through Application.OpenURL.
 */
using UnityEngine;

public class Support : MonoBehaviour
{
    public void OpenSupportLink()
    {
        Application.OpenURL("https://support.example/support/solutions/13000002313");
    }
}
