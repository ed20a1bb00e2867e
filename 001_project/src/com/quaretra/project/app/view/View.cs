using System;
using UnityEngine;

namespace com.quaretra.project.app.view
{
    /// <summary>
    /// Base of the uGUI views. A view raises its events to its listener, which the controller that shows it sets. A
    /// view added to another with AddView raises them to that view's listener while it has none of its own.
    /// </summary>
    public class View : MonoBehaviour
    {
        public delegate void EventDelegate(View view, int eventId, GameObject go);

        public EventDelegate Listener;

        private View parent;

        ////////////////////////////////////////////////////////////
        #region Interface
        public void Active()
        {
            this.gameObject.SetActive(true);
        }

        public void Inactive()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Restores what Hide hid. Here nothing: a view that hides parts of itself while another covers it
        /// overrides both, and stays active.
        /// </summary>
        public virtual void Show()
        {
        }

        public virtual void Hide()
        {
        }
        #endregion
        ////////////////////////////////////////////////////////////

        protected void AddView(string name, View view)
        {
            view.parent = this;
        }

        /// <summary>
        /// Calls the listener with the event as an int, so a view's EVENT and SYSTEM_EVENT reach it alike.
        /// </summary>
        protected void DoEvent<T>(T eventId, GameObject go) where T : struct, IConvertible
        {
            for (View view = this; view != null; view = view.parent)
            {
                if (view.Listener != null)
                {
                    view.Listener(this, Convert.ToInt32(eventId), go);
                    return;
                }
            }
        }
    }
}
