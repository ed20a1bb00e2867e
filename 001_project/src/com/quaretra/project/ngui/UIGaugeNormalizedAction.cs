using UnityEngine;

namespace com.quaretra.project.ngui
{
    /// <summary>
    /// Moves a gauge value (0 to 1) to a new target over Duration seconds.
    /// </summary>
    public class UIGaugeNormalizedAction : MonoBehaviour
    {
        public enum ACTION_STATE
        {
            NONE,
            PLAY,
        }

        public float Duration = 0.3f;

        float from;
        float to;
        float startTime;

        public float Value { get; private set; }

        public ACTION_STATE State { get; private set; }

        public void Set( float value )
        {
            this.Value = this.to = value;
            this.State = ACTION_STATE.NONE;
        }

        /// <summary>
        /// Starts a move to value and tells whether one started: none does when value is already
        /// the target, and with no Duration the value is set at once.
        /// </summary>
        public bool Play( float value, float time )
        {
            if ( value == this.to )
            {
                return false;
            }
            if ( 0.0f >= this.Duration )
            {
                this.Set( value );
                return false;
            }
            this.from = this.Value;
            this.to = value;
            this.startTime = time;
            this.State = ACTION_STATE.PLAY;
            return true;
        }

        public void Update_( float time )
        {
            float rate = ( time - this.startTime ) / this.Duration;
            if ( 1.0f <= rate )
            {
                this.Set( this.to );
            }
            else
            {
                this.Value = Mathf.Lerp( this.from, this.to, rate );
            }
        }
    }
}
