using UnityEngine;

namespace com.quaretra.project.ngui
{
    /// <summary>
    /// A batch whose sprites are free quads: each cache holds the corners of up to three quads
    /// and draws count of them from start.
    /// </summary>
    public class UIBatchPolySprite : UIBatchSprite
    {
        public const int QuadMax = 3;

        public class PolyCache : IBatchSpritable
        {
            public Vector3[] pos = new Vector3[ QuadMax * 4 ];
            public Vector2[] uv = new Vector2[ QuadMax * 4 ];
            public int start;
            public int count;
            public Color color = Color.white;

            public PolyCache( UIBatchSprite batch )
            {
                this.Batch = batch;
            }

            public UIBatchSprite Batch { get; private set; }

            public int SortOrder { get; set; }

            public void Fill( BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color> cols )
            {
                for ( int loop = this.start * 4, max = ( this.start + this.count ) * 4; loop < max; ++loop )
                {
                    verts.Add( this.pos[ loop ] );
                    uvs.Add( this.uv[ loop ] );
                    cols.Add( this.color );
                }
            }
        }

        protected override IBatchSpritable NewCache()
        {
            return new PolyCache( this );
        }
    }
}
