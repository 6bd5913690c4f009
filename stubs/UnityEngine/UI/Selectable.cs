// Stand-in for UnityEngine.UI.Selectable and Button: interactable state, target graphic, selection; onClick.Invoke() is a click.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        private Graphic target;

        public bool interactable { get; set; } = true;

        /// <summary>The graphic the control tints; as a scene's UI objects have it, the Graphic on the same object unless set.</summary>
        public Graphic targetGraphic
        {
            get
            {
                if (target == null) target = GetComponent<Graphic>();
                return target;
            }
            set => target = value;
        }

        public Image image
        {
            get => targetGraphic as Image;
            set => targetGraphic = value;
        }

        /// <summary>Makes this object the EventSystem's selected object.</summary>
        public virtual void Select()
        {
            var system = EventSystem.current;
            if (system != null) system.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        private ButtonClickedEvent clicked = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => clicked ??= new ButtonClickedEvent();
            set => clicked = value;
        }
    }
}
