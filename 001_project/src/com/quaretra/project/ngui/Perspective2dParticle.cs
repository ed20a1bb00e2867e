using UnityEngine;

namespace com.quaretra.project.ngui
{
    /// <summary>
    /// Particles that fly out from the object towards the viewer, speeding up and growing as they
    /// come near and fading over their life, drawn as quads of the poly sprite beside it.
    /// </summary>
    [RequireComponent( typeof( UIBatchPolySprite ) )]
    public class Perspective2dParticle : MonoBehaviour
    {
        public int Count = 16;
        public float LifeTime = 1.0f;
        public float Size = 16.0f;
        public float ForceAlpha = 1.0f;

        Vector2[] ends = new Vector2[ 0 ];
        float[] offsets = new float[ 0 ];
        float[] rates = new float[ 0 ];
        float startTime;

        public UIBatchPolySprite PolySprite { get; private set; }

        void Awake()
        {
            this.PolySprite = this.GetComponent<UIBatchPolySprite>();
        }

        public void Clear()
        {
            this.ends = new Vector2[ 0 ];
            this.rates = new float[ 0 ];
        }

        /// <summary>
        /// Starts Count particles toward random points within width and height of the object,
        /// each at a random point of its life, so the field is full from the first frame.
        /// </summary>
        public void StartRandom( float time, float width, float height )
        {
            this.startTime = time;
            this.ends = new Vector2[ this.Count ];
            this.offsets = new float[ this.Count ];
            this.rates = new float[ this.Count ];
            for ( int loop = 0; loop < this.Count; ++loop )
            {
                this.ends[ loop ] = new Vector2( Random.Range( -width, width ), Random.Range( -height, height ) );
                this.offsets[ loop ] = Random.value * this.LifeTime;
            }
        }

        /// <summary>
        /// With loop, a particle that has ended starts again; without, it stays ended.
        /// </summary>
        public void UpdateParticles( float time, bool loop )
        {
            for ( int index = 0; index < this.rates.Length; ++index )
            {
                float age = ( time - this.startTime + this.offsets[ index ] ) / this.LifeTime;
                this.rates[ index ] = loop ? ( age % 1.0f ) : Mathf.Min( age, 1.0f );
            }
        }

        public void RenderParticles()
        {
            for ( int loop = 0; loop < this.rates.Length; ++loop )
            {
                float rate = this.rates[ loop ];
                if ( 1.0f <= rate )
                {
                    continue;
                }
                float accel = rate * rate;
                Vector2 center = this.ends[ loop ] * accel;
                float half = this.Size * accel * 0.5f;
                // Nearer particles sort later, so they are drawn in front.
                UIBatchPolySprite.PolyCache poly = ( UIBatchPolySprite.PolyCache )this.PolySprite.RenderSprite( ( int )( accel * 10000.0f ) );
                poly.pos[ 0 ] = new Vector3( center.x - half, center.y - half );
                poly.pos[ 1 ] = new Vector3( center.x - half, center.y + half );
                poly.pos[ 2 ] = new Vector3( center.x + half, center.y + half );
                poly.pos[ 3 ] = new Vector3( center.x + half, center.y - half );
                poly.uv[ 0 ] = new Vector2( 0.0f, 0.0f );
                poly.uv[ 1 ] = new Vector2( 0.0f, 1.0f );
                poly.uv[ 2 ] = new Vector2( 1.0f, 1.0f );
                poly.uv[ 3 ] = new Vector2( 1.0f, 0.0f );
                poly.start = 0;
                poly.count = 1;
                poly.color = new Color( 1.0f, 1.0f, 1.0f, this.ForceAlpha * ( 1.0f - rate ) );
            }
        }
    }
}
