using System;
using UnityEngine;

namespace com.quaretra.project.app.view.popup
{
    /// <summary>
    /// A popup made from the prefab of its skin. Its buttons, numbered from 0 in the order of their
    /// texts, close it and hand the pressed button's result to the callback.
    /// </summary>
    public class Popup : MonoBehaviour
    {
        public class Params
        {
            public string icon;
            public string title;
            public string message;
            public string btnOkText;
        }

        protected Params param;
        private Action<Popup, object> callback;

        /// <summary>
        /// The popup's view follows its params: a RewardPopup for RewardPopup.Params, a CardGetPopup
        /// for CardGetPopup.Params, else a plain Popup.
        /// </summary>
        public static void Open(string skin, Params param, Action<Popup, object> callback)
        {
            Popup popup = param is CardGetPopup.Params ? Prefab.Instantiate<CardGetPopup>()
                : param is RewardPopup.Params ? Prefab.Instantiate<RewardPopup>()
                : Prefab.Instantiate<Popup>();
            popup.gameObject.name = skin;
            popup.param = param;
            popup.callback = callback;
        }

        public void OnClickButton(int index)
        {
            Destroy(gameObject);
            if (callback != null)
            {
                callback(this, ResultOf(index));
            }
        }

        protected virtual object ResultOf(int index)
        {
            return index;
        }
    }
}
