// Stand-in for UnityEngine.UI's Selectable (what a button is) and Toggle, whose change calls the listeners wired to
// it, as the handlers a prefab wires in the inspector.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        /// <summary>Whether it takes presses.</summary>
        public bool interactable { get; set; } = true;
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent
        {
            private readonly List<Action<bool>> listeners = new List<Action<bool>>();

            public void AddListener(Action<bool> call)
            {
                listeners.Add(call);
            }

            public void Invoke(bool value)
            {
                foreach (var call in listeners.ToArray())
                {
                    call(value);
                }
            }
        }

        private bool on;

        public ToggleEvent onValueChanged { get; } = new ToggleEvent();

        /// <summary>A change calls onValueChanged with the new value.</summary>
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on != value)
                {
                    on = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }
}
