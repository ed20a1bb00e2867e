/*
 * Caches survive between updates: used counts those handed out since BeginUpdate, and the rest
 * wait to be reused, so a frame's sprite count sets how many caches exist only when it exceeds
 * every earlier count. NewCache lets a subclass give its own cache kind, as UIBatchPolySprite
 * does. ChangeSpriteNames, run from Start, must come before any UpdateUV, which reads UVSets. One
 * sorter list can mix caches of several batches, and each batch keeps only its own when it fills.
 */
using UnityEngine;

namespace com.quaretra.project.ngui
{
    /// <summary>
    /// Draws many sprites of one atlas as one widget. Between BeginUpdate and EndUpdate each
    /// RenderSprite hands out a cache for one sprite and enters it in Sorter, which several
    /// batches can share; EndUpdate builds the geometry from the sorter's list, so sprites are
    /// drawn in sort order.
    /// </summary>
    public class UIBatchSprite : UISprite
    {
        /// <summary>
        /// In both caches shown, Fill adds one uv and one colour for each vertex, four of each per
        /// quad, so the three lists stay the same length.
        /// </summary>
        public interface IBatchSpritable
        {
            UIBatchSprite Batch { get; }
            int SortOrder { get; set; }
            void Fill( BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color> cols );
        }

        public class UVSet
        {
            public Rect UV;
        }

        public class DefaultSpriteCache : IBatchSpritable
        {
            /// <summary>
            /// -1 until UpdateUV has picked a sprite.
            /// </summary>
            public int sprIdx = -1;
            public Color color = Color.white;
            Rect rect;
            Rect uv;

            public DefaultSpriteCache( UIBatchSprite batch )
            {
                this.Batch = batch;
            }

            public UIBatchSprite Batch { get; private set; }

            public int SortOrder { get; set; }

            /// <summary>
            /// Places the sprite so that the pivot (0 to 1 of its size) sits at pos.
            /// </summary>
            public void UpdatePosition( Vector2 pos, Vector2 size, Vector2 pivot )
            {
                // For example, pos (100, 50), size (20, 10) and pivot (0.5, 0.5) give a rect from
                // (90, 45), 20 wide and 10 high.
                this.rect = new Rect( pos.x - size.x * pivot.x, pos.y - size.y * pivot.y, size.x, size.y );
            }

            public void UpdateUV( UIBatchSprite batch, int index )
            {
                this.sprIdx = index;
                // index must lie within SpriteNames, whose order UVSets follows.
                this.uv = batch.UVSets[ index ].UV;
            }

            public void Fill( BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color> cols )
            {
                AddQuad( verts, uvs, cols, this.rect, this.uv, this.color );
            }
        }

        public UIBatchSpriteSorter Sorter;
        public string[] SpriteNames = new string[ 0 ];
        public Vector2 SpriteDefaultPivot = new Vector2( 0.5f, 0.5f );

        public UVSet[] UVSets { get; private set; }

        public BetterList<Vector3> verts = new BetterList<Vector3>();
        public BetterList<Vector2> uvs = new BetterList<Vector2>();
        public BetterList<Color> cols = new BetterList<Color>();

        readonly BetterList<IBatchSpritable> caches = new BetterList<IBatchSpritable>();
        /// <summary>
        /// Caches from index used onward are kept for reuse, not dropped.
        /// </summary>
        int used;

        void Start()
        {
            this.ChangeSpriteNames();
        }

        /// <summary>
        /// Looks the sprites of SpriteNames up again, after the names have changed.
        /// </summary>
        public void ChangeSpriteNames()
        {
            this.UVSets = new UVSet[ this.SpriteNames.Length ];
            for ( int loop = 0; loop < this.SpriteNames.Length; ++loop )
            {
                // The atlas measures outer from the texture's top, while UV v counts from the
                // bottom, hence 1 - yMax / height. For example, on a texture 256 high, an outer at
                // y 0 and 32 high gives v 0.875 and height 0.125.
                Rect outer = this.atlas.GetSprite( this.SpriteNames[ loop ] ).outer;
                Texture texture = this.atlas.texture;
                this.UVSets[ loop ] = new UVSet
                {
                    UV = new Rect( outer.x / texture.width, 1.0f - outer.yMax / texture.height, outer.width / texture.width, outer.height / texture.height )
                };
            }
        }

        public void BeginUpdate()
        {
            this.used = 0;
        }

        public IBatchSpritable RenderSprite( int sortOrder )
        {
            // A reused cache keeps whatever the caller set on it in an earlier frame until it is
            // set again.
            if ( this.used == this.caches.size )
            {
                this.caches.Add( this.NewCache() );
            }
            IBatchSpritable cache = this.caches[ this.used++ ];
            cache.SortOrder = sortOrder;
            // Each handed-out cache goes into the shared sorter at once, so Sorter must be set
            // before the first RenderSprite.
            this.Sorter.Add( cache );
            return cache;
        }

        protected virtual IBatchSpritable NewCache()
        {
            return new DefaultSpriteCache( this );
        }

        /// <summary>
        /// Builds the geometry of this batch's sprites in the order of the sorted list.
        /// </summary>
        public void EndUpdate( BetterList<IBatchSpritable> sortedList )
        {
            this.verts.Clear();
            this.uvs.Clear();
            this.cols.Clear();
            for ( int loop = 0; loop < sortedList.size; ++loop )
            {
                IBatchSpritable cache = sortedList[ loop ];
                // The sorted list can hold other batches' caches; this check keeps them out, while
                // their place in the order still sets how this batch's sprites sort.
                if ( cache.Batch == this )
                {
                    cache.Fill( this.verts, this.uvs, this.cols );
                }
            }
            this.isChanged = true;
        }

        static void AddQuad( BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color> cols, Rect rect, Rect uv, Color color )
        {
            // Corners run bottom-left, top-left, top-right, bottom-right, and the uvs follow the
            // same order; PolyCache corners use this order too.
            verts.Add( new Vector3( rect.xMin, rect.yMin ) );
            verts.Add( new Vector3( rect.xMin, rect.yMax ) );
            verts.Add( new Vector3( rect.xMax, rect.yMax ) );
            verts.Add( new Vector3( rect.xMax, rect.yMin ) );
            uvs.Add( new Vector2( uv.xMin, uv.yMin ) );
            uvs.Add( new Vector2( uv.xMin, uv.yMax ) );
            uvs.Add( new Vector2( uv.xMax, uv.yMax ) );
            uvs.Add( new Vector2( uv.xMax, uv.yMin ) );
            for ( int loop = 0; loop < 4; ++loop )
            {
                cols.Add( color );
            }
        }
    }
}
