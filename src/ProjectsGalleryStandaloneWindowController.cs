/*
 * A component that keeps serialized references to the folder and file grid layout groups; its
 * Start and Update do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProjectsGalleryStandaloneWindowController : MonoBehaviour
{
    [SerializeField] private GridLayoutGroup m_FoldersGridLayoutGroup;
    [SerializeField] private GridLayoutGroup m_FilesGridLayoutGroup;
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
    }
}
