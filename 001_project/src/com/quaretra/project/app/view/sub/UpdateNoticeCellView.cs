/*
 * Cell view for an update-notice list: SetItem takes a Params bundle, loads its image from the
 * download path into the RawImage through SetCdnTexture, and copies the header and description
 * into the two text fields.
 */
using UnityEngine;
using UnityEngine.UI;
using Ext.Unity3D.Cdn;
using Ext.Unity3D.UI;
using EnhancedUI.EnhancedScroller;

namespace com.quaretra.project.app.view.sub
{
    public class UpdateNoticeCellView : EnhancedScrollerCellView
    {
        public class Params
        {
            public WWWFile.DownloadPath imagePath;
            public string header;
            public string description;
        }

        #region Views
        [SerializeField]
        private RawImage image;

        [SerializeField]
        private Text header;

        [SerializeField]
        private Text description;
        #endregion

        #region Vars
        /// <summary>
        /// Reset to false in Awake whatever value was serialized, and set to true by the first
        /// SetItem call; later calls return before reaching that line.
        /// </summary>
        [SerializeField]
        private bool isInstantiate = false;
        #endregion

        #region for Android
        private void Awake()
        {
            this.isInstantiate = false;
        }
        #endregion

        #region Interface
        public void SetItem(Params p)
        {
            this.image.SetCdnTexture(p.imagePath);
            this.header.text = p.header;
            this.description.text = p.description;

            if (this.isInstantiate)
            {
                return;
            }

            this.isInstantiate = true;
        }
        #endregion
    }
}
