// Stand-in for UnityEngine.EventSystems.UIBehaviour: the MonoBehaviour base of the UI components.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        // Found by the frame loop by reflection; src's UI subclasses override it.
        protected virtual void Start() { }
    }
}
