using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

namespace com.quaretra.project.app.view.sub
{
    /// <summary>
    /// One help page in the scroller: its texture, in the RawImage on its object.
    /// </summary>
    [RequireComponent(typeof(RawImage))]
    public class HelpItemView : EnhancedScrollerCellView
    {
        public void SetItem(Texture2D texture)
        {
            this.GetComponent<RawImage>().texture = texture;
        }
    }
}
