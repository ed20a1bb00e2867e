using UnityEngine;
using com.quaretra.project.app.control.contents;

namespace com.quaretra.project.app.view.sub
{
    /// <summary>
    /// One card shown large, as a card reveal shows it.
    /// </summary>
    public class CardLargeView : MonoBehaviour
    {
        public class Params
        {
            public InventoryControl.CardItem item;
        }
    }
}
