using UnityEngine;

namespace com.quaretra.project.app.view
{
    /// <summary>
    /// An Animation whose clips are picked by index, in the order they were added: SelectedIndex makes one the clip
    /// that Play plays.
    /// </summary>
    [RequireComponent(typeof(Animation))]
    public class AnimationClips : MonoBehaviour
    {
        private int selectedIndex;

        public Animation Ani
        {
            get { return this.GetComponent<Animation>(); }
        }

        public int SelectedIndex
        {
            get { return this.selectedIndex; }
            set
            {
                this.selectedIndex = value;

                int index = 0;
                foreach (AnimationState state in this.Ani)
                {
                    if (index++ == value)
                    {
                        this.Ani.clip = state.clip;
                    }
                }
            }
        }
    }
}
