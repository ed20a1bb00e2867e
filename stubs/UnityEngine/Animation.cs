// Stand-in for UnityEngine.Animation, AnimationState and AnimationClip. A clip animates nothing (art is a blank
// placeholder) but has a length: a state plays over Time at its speed and stops once its time passes the length.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class AnimationState
    {
        private float anchorTime;
        private float anchorValue;
        private float stateSpeed = 1f;
        private bool playing;

        internal AnimationState(AnimationClip clip)
        {
            this.clip = clip;
        }

        public AnimationClip clip { get; private set; }

        public float length { get { return clip.length; } }

        /// <summary>True while the state plays: from Play until its time passes the clip's length, where it stops and rewinds.</summary>
        public bool enabled
        {
            get { return playing && !Ended; }
            set
            {
                anchorValue = time;
                anchorTime = Time.time;
                playing = value;
            }
        }

        public float time
        {
            get { return Ended ? 0f : (playing ? Raw : anchorValue); }
            set
            {
                playing = enabled;
                anchorValue = value;
                anchorTime = Time.time;
            }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        public float speed
        {
            get { return stateSpeed; }
            set
            {
                time = time;
                stateSpeed = value;
            }
        }

        private float Raw { get { return anchorValue + (Time.time - anchorTime) * stateSpeed; } }

        private bool Ended { get { return playing && (stateSpeed >= 0f ? Raw >= length : Raw <= 0f); } }
    }

    public class Animation : Behaviour, IEnumerable
    {
        private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        /// <summary>The default clip, which Play plays; it must have been added.</summary>
        public AnimationClip clip { get; set; }

        public AnimationState this[string name]
        {
            get { return states.TryGetValue(name, out var state) ? state : null; }
        }

        public bool isPlaying
        {
            get
            {
                foreach (var state in states.Values)
                {
                    if (state.enabled)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            states[newName] = new AnimationState(clip);
        }

        /// <summary>Plays the default clip from where it stands (a clip that has ended starts again) and stops the others.</summary>
        public bool Play()
        {
            var state = clip == null ? null : this[clip.name];
            if (state == null)
            {
                return false;
            }
            foreach (var other in states.Values)
            {
                if (other != state)
                {
                    other.enabled = false;
                    other.time = 0f;
                }
            }
            if (!state.enabled)
            {
                state.enabled = true;
            }
            return true;
        }

        /// <summary>Stops every state and rewinds it.</summary>
        public void Stop()
        {
            foreach (var state in states.Values)
            {
                state.enabled = false;
                state.time = 0f;
            }
        }

        public void Rewind()
        {
            foreach (var state in states.Values)
            {
                state.time = 0f;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return states.Values.GetEnumerator();
        }
    }
}
