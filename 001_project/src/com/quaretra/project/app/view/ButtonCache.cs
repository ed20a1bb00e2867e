using UnityEngine.UI;

namespace com.quaretra.project.app.view
{
    /// <summary>
    /// A UICache for a button.
    /// </summary>
    [System.Serializable]
    public class ButtonCache : UICache
    {
        /// <summary>Whether the button takes presses.</summary>
        public bool Interactable
        {
            get { return this.gameObject.GetComponent<Selectable>().interactable; }
            set { this.gameObject.GetComponent<Selectable>().interactable = value; }
        }
    }
}
