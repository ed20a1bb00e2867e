/*
 * Shared top bar showing the player's profile, league, currencies and headphone count, reached
 * through the static Instance that Awake sets. Each static Refresh method returns quietly when no
 * bar is open, so callers can update it without checking first. TouchLockEnable toggles a
 * touch-lock overlay the same way. PlayConsumeTicket plays two clips of headphoneAnim in turn,
 * polling each through Wait, and swaps in the new count between them. It runs the callback after
 * the second clip, or at once when no bar is open. Button handlers forward clicks as EVENT values,
 * and IsDone reports readiness from the emblem's enabled state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Ext.String;
using Ext.Unity3D;
using Ext.Unity3D.Cdn;
using Ext.Unity3D.UI;

namespace com.quaretra.project.app.view.sub
{
    public class TopView : View, IWaitable
    {
        public static TopView Instance { get; private set; }

        /// <summary>
        /// Uses UnityEngine.Object's equality, so a destroyed bar also reads as not opened.
        /// </summary>
        public static bool IsOpened { get { return Instance != null; } }

        /// <summary>
        /// With no bar open, reading gives false and setting does nothing.
        /// </summary>
        public static bool TouchLockEnable
        {
            get { return IsOpened ? Instance.touchLock.gameObject.activeSelf : false; }
            set { if (IsOpened) Instance.touchLock.gameObject.SetActive(value); }
        }

        ////////////////////////////////////////////////////////////
        #region Event
        public enum EVENT : int
        {
            Info,
            Diamond,
            RhythmPoint,
            Headphone
        }
        #endregion
        ////////////////////////////////////////////////////////////

        [SerializeField]
        private Profile profile;
        [SerializeField]
        private Text nickname;
        [SerializeField]
        private SpritesComponent trophySprites;
        [SerializeField]
        private Image trophy;
        [SerializeField]
        private Text className;
        [SerializeField]
        private Emblem emblem;
        [SerializeField]
        private Text diamond;
        [SerializeField]
        private Text rhythmPoint;
        [SerializeField]
        private AnimationClips headphoneAnim;
        [SerializeField]
        private Text headphone;

        [SerializeField]
        private UICache effectBase;

        [SerializeField]
        private UICache minusBase;

        [SerializeField]
        private UICache remainingTimeBase;
        [SerializeField]
        private Text remainingTime;

        [SerializeField]
        private UICache touchLock;

        ////////////////////////////////////////////////////////////
        #region Constants
        private const int ANIM_COUNT = 0;
        /// <summary>
        /// Clip indices for headphoneAnim: PlayConsumeTicket plays ANIM_COUNT (0) first and
        /// ANIM_MINUS (1) second.
        /// </summary>
        private const int ANIM_MINUS = 1;
        #endregion
        ////////////////////////////////////////////////////////////

        private void Awake()
        {
            TopView.Instance = this;

            this.AddView("Profile", this.profile);
        }

        private void Start()
        {
            // The effect and minus overlays and the touch lock all start hidden.
            effectBase.gameObject.SetActive(false);
            minusBase.gameObject.SetActive(false);
            touchLock.gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            // Instance is cleared only if it still refers to this bar, so destroying an older bar
            // does not drop a newer one that woke later.
            if (TopView.Instance == this)
                TopView.Instance = null;
        }

        ////////////////////////////////////////////////////////////
        #region Interface
        public static void Show()
        {
            // Unlike the Refresh methods, Show and Hide do not check IsOpened, so they need a live
            // bar.
            TopView.Instance.Active();
        }

        public static void Hide()
        {
            TopView.Instance.Inactive();
        }

        public static void RefreshProfile(WWWFile.DownloadPath path)
        {
            if (!TopView.IsOpened) return;

            TopView.Instance.profile.UpdateFace(path);
        }

        public static void RefreshNickname(string nickname)
        {
            if (!TopView.IsOpened) return;

            TopView.Instance.nickname.text = nickname;
        }

        public static void RefreshLeague(int index, string name)
        {
            if (!TopView.IsOpened) return;

            TopView topView = TopView.Instance;

            topView.trophy.sprite = topView.trophySprites.GetSprite(index);
            topView.trophy.SetNativeSize();
            topView.className.text = name;
        }

        public static void RefreshEmblem(WWWFile.DownloadPath path)
        {
            if (!TopView.IsOpened) return;

            TopView topView = TopView.Instance;

            topView.emblem.UpdateEmblem(path, Emblem.DIRECTION.Right);
        }

        public static void RefreshDiamond(int value, int maxValue)
        {
            if (!TopView.IsOpened) return;

            // Clamped before formatting: 12000 with a max of 9999 shows 9999, as formatted by
            // ToCommaSeparatedStringI.
            if (value > maxValue) value = maxValue;

            TopView.Instance.diamond.text = value.ToCommaSeparatedStringI();
        }

        public static void RefreshRhythmPoint(int value, int maxValue)
        {
            if (!TopView.IsOpened) return;

            if (value > maxValue) value = maxValue;

            TopView.Instance.rhythmPoint.text = value.ToCommaSeparatedStringI();
        }

        public static void RefreshHeadphone(int value, int maxValue, bool isRemaining)
        {
            if (!TopView.IsOpened) return;

            if (value > maxValue) value = maxValue;

            TopView.Instance.headphone.text = value.ToCommaSeparatedStringI();

            // The remaining-time panel is visible only while isRemaining is true;
            // RefreshRemainingTime fills its text.
            TopView.Instance.remainingTimeBase.gameObject.SetActive(isRemaining);
        }

        public static void RefreshRemainingTime(DateTime dateTime)
        {
            if (!TopView.IsOpened) return;

            // Only minutes and seconds are shown, each padded to two digits, so 1:02:05 displays
            // as 02:05.
            TopView.Instance.remainingTime.text = string.Format("{0:D2}:{1:D2}", dateTime.Minute, dateTime.Second);
        }

        /// <summary>
        /// headphone is the count to display, written between the two clips.
        /// </summary>
        public static void PlayConsumeTicket(int headphone, Action callback)
        {
            if (!TopView.IsOpened)
            {
                if (callback != null)
                    callback();

                return;
            }

            TopView topView = TopView.Instance;

            topView.headphoneAnim.SelectedIndex = ANIM_COUNT;

            topView.headphoneAnim.Ani.ForcePlay(true);

            // Each time this callback runs, it returns while the clip is still playing and stops
            // its own wait once the clip has ended.
            Wait.ActiveWithProgress(100000000f, true, delegate(Wait.Data countWait)
            {
                if (topView.headphoneAnim.Ani.isPlaying)
                    return;

                Wait.Stop(countWait);

                // The count changes only after the first clip has ended, so the second clip plays
                // over the new number.
                topView.headphone.text = headphone.ToCommaSeparatedStringI();

                topView.headphoneAnim.SelectedIndex = ANIM_MINUS;

                topView.headphoneAnim.Ani.ForcePlay(true);

                Wait.ActiveWithProgress(100000000f, true, delegate(Wait.Data minusWait)
                {
                    if (topView.headphoneAnim.Ani.isPlaying)
                        return;

                    Wait.Stop(minusWait);

                    if (callback != null)
                        callback();
                });
            });
        }
        #endregion
        ////////////////////////////////////////////////////////////

        public void OnInfo(GameObject go)
        {
            this.DoEvent<EVENT>(EVENT.Info, go);
        }

        public void OnDiamond(GameObject go)
        {
            this.DoEvent<EVENT>(EVENT.Diamond, go);
        }

        public void OnRhythmPoint(GameObject go)
        {
            this.DoEvent<EVENT>(EVENT.RhythmPoint, go);
        }

        public void OnHeadphone(GameObject go)
        {
            this.DoEvent<EVENT>(EVENT.Headphone, go);
        }

        public bool IsDone
        {
            get
            {
                // Reports not done only while the bar exists, is active and has its emblem
                // component disabled; a destroyed or inactive bar counts as done.
                if (this && this.gameObject && this.gameObject.activeSelf && !this.emblem.enabled)
                    return false;

                return true;
            }
        }
    }
}
