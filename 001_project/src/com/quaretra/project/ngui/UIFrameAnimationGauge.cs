using UnityEngine;

namespace com.quaretra.project.ngui
{
    /// <summary>
    /// A gauge filled to Value (0 to 1) whose shine runs as a frame animation while it plays.
    /// </summary>
    public class UIFrameAnimationGauge : MonoBehaviour
    {
        public int FrameCount = 1;
        public float FrameRate = 30.0f;
        public float Value;

        float playTime;
        int playFrame;

        public int Frame { get; private set; }

        public bool IsPlaying { get; private set; }

        public void Play( int frame )
        {
            this.IsPlaying = true;
            this.playTime = Time.time;
            this.playFrame = this.Frame = frame;
        }

        public void Stop()
        {
            this.IsPlaying = false;
        }

        /// <summary>
        /// Steps the animation to the frame of the time that has passed since Play.
        /// </summary>
        public void Animate()
        {
            if ( this.IsPlaying )
            {
                this.Frame = ( this.playFrame + ( int )( ( Time.time - this.playTime ) * this.FrameRate ) ) % this.FrameCount;
            }
        }
    }
}
