using UnityEngine;
using UnityEngine.UI;

namespace com.quaretra.project.app.view.sub
{
    /// <summary>
    /// How much of a card book group is collected, in the Text on its object.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class CardBookStatusView : View
    {
        public class Param
        {
            public int count;
            public int maxCount;
        }

        /// <summary>
        /// Shows "count/maxCount". For example, 12 of 80 shows "12/80".
        /// </summary>
        public void Refresh(Param p)
        {
            this.GetComponent<Text>().text = string.Format("{0}/{1}", p.count, p.maxCount);
        }
    }
}
