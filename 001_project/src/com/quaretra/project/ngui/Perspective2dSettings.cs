using UnityEngine;

namespace com.quaretra.project.ngui
{
    /// <summary>
    /// The lines of a 2D perspective: each runs from TopPos, where they meet far away, to its
    /// point in Bottoms. A lane lies between two neighbouring lines.
    /// </summary>
    public class Perspective2dSettings : MonoBehaviour
    {
        public Vector2 TopPos;
        public Vector2[] Bottoms = new Vector2[ 0 ];
        /// <summary>
        /// How many times further the top is than the bottom.
        /// </summary>
        public float Depth = 4.0f;

        /// <summary>
        /// From an even 0 (top) to 1 (bottom) along the ground to the share of the drawn line:
        /// far parts are drawn short, so a note speeds up as it comes near. 1 stays 1.
        /// </summary>
        public float ToAcceleration( float pos01 )
        {
            return pos01 / ( this.Depth - ( this.Depth - 1.0f ) * pos01 );
        }

        public Vector2 SampleTopToBottom( int line, float accel01 )
        {
            return this.TopPos + ( this.Bottoms[ line ] - this.TopPos ) * accel01;
        }

        /// <summary>
        /// The centre of lane, between lines lane and lane + 1.
        /// </summary>
        public Vector2 SampleTopToBottomCen( int lane, float accel01 )
        {
            return ( this.SampleTopToBottom( lane, accel01 ) + this.SampleTopToBottom( lane + 1, accel01 ) ) * 0.5f;
        }
    }
}
