// Stand-in for UnityEngine.UI.Toggle and ToggleGroup: isOn fires onValueChanged on change; a group keeps at most one on (exactly one unless allowSwitchOff).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        private ToggleEvent changed = new ToggleEvent();
        private ToggleGroup toggleGroup;
        private bool on;

        public ToggleEvent onValueChanged
        {
            get => changed ??= new ToggleEvent();
            set => changed = value;
        }

        /// <summary>
        /// Setting a new value fires onValueChanged. In an active group that does not allow all off,
        /// turning off the only toggle that is on leaves it on (and fires onValueChanged(true), as Unity
        /// does); turning one on turns the group's others off, each firing its own event.
        /// </summary>
        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (toggleGroup != null && toggleGroup.isActiveAndEnabled && isActiveAndEnabled)
                {
                    if (on || (!toggleGroup.AnyTogglesOn() && !toggleGroup.allowSwitchOff))
                    {
                        on = true;
                        toggleGroup.NotifyToggleOn(this);
                    }
                }
                onValueChanged.Invoke(on);
            }
        }

        public ToggleGroup group
        {
            get => toggleGroup;
            set
            {
                if (toggleGroup != null) toggleGroup.UnregisterToggle(this);
                toggleGroup = value;
                if (isActiveAndEnabled) JoinGroup();
            }
        }

        private void JoinGroup()
        {
            if (toggleGroup == null) return;
            toggleGroup.RegisterToggle(this);
            if (on && toggleGroup.isActiveAndEnabled) toggleGroup.NotifyToggleOn(this);
        }

        protected virtual void OnEnable() => JoinGroup();

        protected virtual void OnDisable()
        {
            if (toggleGroup != null) toggleGroup.UnregisterToggle(this);
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [NonSerialized] private List<Toggle> toggles = new List<Toggle>();
        private List<Toggle> Members => toggles ??= new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        internal void RegisterToggle(Toggle toggle)
        {
            if (!Members.Contains(toggle)) Members.Add(toggle);
        }

        internal void UnregisterToggle(Toggle toggle) => Members.Remove(toggle);

        // Turns every other member off (each fires its onValueChanged(false)).
        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (var other in Members.ToArray())
                if (other != toggle) other.isOn = false;
        }

        internal bool AnyTogglesOn() => Members.Any(t => t.isOn);

        public IEnumerable<Toggle> ActiveToggles() => Members.Where(t => t.isOn).ToArray();

        public void SetAllTogglesOff()
        {
            bool keep = allowSwitchOff;
            allowSwitchOff = true;
            foreach (var toggle in Members.ToArray()) toggle.isOn = false;
            allowSwitchOff = keep;
        }

        // Without allowSwitchOff the first member is turned on if none is; of several on, the first stays on.
        private void EnsureValidState()
        {
            if (!allowSwitchOff && Members.Count > 0 && !AnyTogglesOn()) Members[0].isOn = true;
            var first = Members.FirstOrDefault(t => t.isOn);
            if (first != null) NotifyToggleOn(first);
        }

        protected virtual void OnEnable() => EnsureValidState();

        protected override void Start()
        {
            EnsureValidState();
            base.Start();
        }
    }
}
