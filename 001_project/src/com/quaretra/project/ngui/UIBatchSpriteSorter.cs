using UnityEngine;

namespace com.quaretra.project.ngui
{
    /// <summary>
    /// Puts the sprites of the batches that share it in one order.
    /// </summary>
    public class UIBatchSpriteSorter : MonoBehaviour
    {
        readonly BetterList<UIBatchSprite.IBatchSpritable> list = new BetterList<UIBatchSprite.IBatchSpritable>();
        bool isSorted;

        public void BeginUpdate()
        {
            this.list.Clear();
        }

        public void Add( UIBatchSprite.IBatchSpritable sprite )
        {
            this.list.Add( sprite );
            this.isSorted = false;
        }

        /// <summary>
        /// The sprites entered so far, lowest sort order first: the first is drawn at the back.
        /// </summary>
        public BetterList<UIBatchSprite.IBatchSpritable> UpdateRenderingOrder()
        {
            if ( !this.isSorted )
            {
                this.list.Sort( ( a, b ) => a.SortOrder.CompareTo( b.SortOrder ) );
                this.isSorted = true;
            }
            return this.list;
        }

        public void EndUpdate()
        {
            this.list.Clear();
        }
    }
}
