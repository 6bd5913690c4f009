// Stand-in for UnityEngine.EventSystems.EventSystem: the current event system, its selection and input module.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();
        private GameObject selected;

        /// <summary>The first enabled EventSystem, or null when the scene has none.</summary>
        public static EventSystem current
        {
            get
            {
                systems.RemoveAll(s => s == null);
                return systems.Count > 0 ? systems[0] : null;
            }
        }

        public GameObject currentSelectedGameObject => selected;

        public void SetSelectedGameObject(GameObject selected) => this.selected = selected;

        /// <summary>The input module on the same object (one is added if the scene gave none).</summary>
        public BaseInputModule currentInputModule
        {
            get
            {
                var module = GetComponent<BaseInputModule>();
                return module != null ? module : gameObject.AddComponent<BaseInputModule>();
            }
        }

        protected virtual void OnEnable()
        {
            if (!systems.Contains(this)) systems.Add(this);
        }

        protected virtual void OnDisable() => systems.Remove(this);
    }

    /// <summary>The module that turns device input into UI events; src reads its input.</summary>
    public class BaseInputModule : UIBehaviour
    {
        private readonly BaseInput baseInput = new BaseInput();
        public BaseInput input => baseInput;
    }

    /// <summary>Reads the pointer from UnityEngine.Input (state the host or a test sets).</summary>
    public class BaseInput
    {
        public Vector2 mousePosition => Input.mousePosition;
        public bool GetMouseButtonDown(int button) => Input.GetMouseButtonDown(button);
    }
}
