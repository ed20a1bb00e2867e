using UnityEngine;
using Ext.Unity3D;

namespace com.quaretra.project.app.view
{
    /// <summary>
    /// A GameObject set in the inspector, with the components its users read looked up on first
    /// use and kept. Rebuild points it at an object and looks them up again. It counts as true
    /// while the object lives.
    /// </summary>
    [System.Serializable]
    public class UICache
    {
        public GameObject gameObject;

        private Transform cachedTransform;
        private RectTransform cachedRectTransform;
        private Animation cachedAnimation;
        private AnimationState cachedAnimState;
        private UISprite cachedSprite;

        public Transform transform
        {
            get { return this.cachedTransform ? this.cachedTransform : (this.cachedTransform = this.gameObject.transform); }
        }

        /// <summary>The transform of a uGUI object.</summary>
        public RectTransform rectTransform
        {
            get { return this.cachedRectTransform ? this.cachedRectTransform : (this.cachedRectTransform = this.gameObject.GetComponent<RectTransform>()); }
        }

        public Animation animation
        {
            get { return this.cachedAnimation ? this.cachedAnimation : (this.cachedAnimation = this.gameObject.GetComponent<Animation>()); }
        }

        /// <summary>The state of the clip that AnimationPlayAndShow plays.</summary>
        public AnimationState defaultAnimState
        {
            get { return this.cachedAnimState ?? (this.cachedAnimState = this.animation[this.animation.clip.name]); }
        }

        public UISprite sprite
        {
            get { return this.cachedSprite ? this.cachedSprite : (this.cachedSprite = this.gameObject.GetComponent<UISprite>()); }
        }

        public static implicit operator bool(UICache cache)
        {
            return null != cache && cache.gameObject;
        }

        public void Rebuild(bool visible)
        {
            this.Rebuild(this.gameObject, visible);
        }

        public void Rebuild(GameObject gameObject, bool visible)
        {
            this.gameObject = gameObject;
            this.cachedTransform = null;
            this.cachedRectTransform = null;
            this.cachedAnimation = null;
            this.cachedAnimState = null;
            this.cachedSprite = null;
            if (gameObject)
            {
                gameObject.SetActive(visible);
            }
        }

        /// <summary>
        /// True shows the object and plays its clip from the start; false stops the clip and
        /// hides the object.
        /// </summary>
        public void AnimationPlayAndShow(bool play)
        {
            this.AnimationPlayAndShow(play, true);
        }

        /// <summary>
        /// The same, with the clip rewound (played from the start, stopped at the start) only when asked; else it
        /// plays on from, or stops at, where it stands.
        /// </summary>
        public void AnimationPlayAndShow(bool play, bool rewind)
        {
            if (play)
            {
                this.gameObject.SetActive(true);
                this.animation.ForcePlay(rewind);
            }
            else
            {
                this.animation.ForceStop(rewind);
                this.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Hides the object once its clip has ended.
        /// </summary>
        public void AnimationAutoHide()
        {
            if (this.gameObject.activeSelf && !this.animation.isPlaying)
            {
                this.gameObject.SetActive(false);
            }
        }

        public void ChangeAnimByClipAndState(AnimationClip clip, AnimationState state)
        {
            this.animation.clip = clip;
            this.cachedAnimState = state;
        }
    }
}
