// Stand-in for the Ext framework's Animation helpers.
using UnityEngine;

namespace Ext.Unity3D
{
    public static class AnimationExtension
    {
        /// <summary>Plays the default clip even while it plays; rewound first when asked.</summary>
        public static void ForcePlay(this Animation animation, bool rewind)
        {
            if (rewind)
            {
                animation.Rewind();
            }
            animation.Play();
        }

        /// <summary>Stops every clip: rewound when asked, else held where it is.</summary>
        public static void ForceStop(this Animation animation, bool rewind)
        {
            if (rewind)
            {
                animation.Stop();
                return;
            }
            foreach (AnimationState state in animation)
            {
                state.enabled = false;
            }
        }
    }
}
