using Ext.Unity3D.UI;

namespace com.quaretra.project.app.view.sub
{
    /// <summary>
    /// The card book's group list. It hides by scale and stays active, like the parts of the card book around it.
    /// </summary>
    public class CardBookGroupView : View
    {
        public override void Show()
        {
            this.transform.ShowTransform();
        }

        public override void Hide()
        {
            this.transform.HideTransform();
        }
    }
}
