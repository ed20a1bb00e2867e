/*
 * Drives the start-up splash as two stages whose only state is which logo object is active, plus
 * the isDoneFenmevan flag. Assigning Play starts the sequence. Each frame, Update reads the two
 * active flags to decide which stage is running. When that stage's clip stops, Update raises its
 * EVENT through the inherited DoEvent and then switches the logos. Listeners learn of progress
 * only through those two events, and reading Play tells whether either stage is still showing.
 */
using UnityEngine;
using UnityEngine.UI;
using Ext.Unity3D.UI;

namespace com.quaretra.project.app.view.main
{
    /// <summary>
    /// Start-up splash. The fenmevan logo plays first, then partner. Update polls each clip and
    /// raises an event when it ends.
    /// </summary>
    public class EntryView : SceneView
    {
        ////////////////////////////////////////////////////////////
        #region Event
        public enum EVENT : int
        {
            DoneFenmevan,
            DonePartner
        }
        #endregion
        ////////////////////////////////////////////////////////////

        [SerializeField]
        private Image background;

        public Image Background
        {
            get { return background; }
        }

        [SerializeField]
        private UICache fenmevan;

        [SerializeField]
        private UICache partner;

        private bool isDoneFenmevan = false;

        //////////////////////////////////////////////////////////
        #region Constructor
        //////////////////////////////////////////////////////////
        #region for Android
        private void Awake()
        {
            // Both caches are rebuilt once when the component wakes, before Play or Update uses
            // them.
            this.fenmevan.Rebuild(false);
            this.partner.Rebuild(false);
        }
        #endregion
        ////////////////////////////////////////////////////////////
        #endregion
        //////////////////////////////////////////////////////////

        //////////////////////////////////////////////////////////
        #region Interface
        //////////////////////////////////////////////////////////
        #region for Android
        private void Update()
        {
            // The branches are exclusive, so partner's clip is only checked once the fenmevan
            // object is no longer active.
            if (this.fenmevan.gameObject.activeSelf)
            {
                // isDoneFenmevan is never reset here, so DoneFenmevan fires at most once per
                // instance.
                if(!this.fenmevan.animation.isPlaying && !this.isDoneFenmevan)
                {
                    // The event is raised before the logos are switched, so a listener still sees
                    // the first logo in place.
                    this.DoEvent<EVENT>(EVENT.DoneFenmevan, null);
                    this.isDoneFenmevan = true;

                    this.fenmevan.AnimationPlayAndShow(false, true);
                    this.partner.AnimationPlayAndShow(true, true);
                }
            }
            else if (this.partner.gameObject.activeSelf)
            {
                if (!this.partner.animation.isPlaying)
                {
                    this.DoEvent<EVENT>(EVENT.DonePartner, null);

                    this.partner.AnimationPlayAndShow(false, true);
                }
            }
        }
        #endregion
        
        public bool Play
        {
            // Reads false only when both logo objects are inactive, which is the state the splash
            // is left in after the second stage reports.
            get { return this.fenmevan.gameObject.activeSelf || this.partner.gameObject.activeSelf; }

            set
            {
                // Both logos are always stopped first. True then starts only fenmevan, and partner
                // starts when fenmevan's clip ends.
                this.fenmevan.AnimationPlayAndShow(false, true);
                this.partner.AnimationPlayAndShow(false, true);

                if (value) this.fenmevan.AnimationPlayAndShow(true, true);
            }
        }
        ////////////////////////////////////////////////////////////
        #endregion
        //////////////////////////////////////////////////////////
    }
}
