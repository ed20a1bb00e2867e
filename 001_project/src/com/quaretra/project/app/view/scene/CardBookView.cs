/*
 * Card-book scene view: button handlers forward clicks through DoEvent as this view's EVENT values
 * or as the shared Back event. Show and Hide switch the same set of children on and off together.
 * Three setters fill the other-player, best-group and collection panels. Each setter writes its
 * text, forces the measured text's ContentSizeFitter to lay out, and then asks
 * CalculateCenterLeftRight for two x positions that place an element and its text side by side
 * with a serialized padding gap. A few children are exposed read-only through properties.
 */
using UnityEngine;
using UnityEngine.UI;
using Ext.Unity3D;
using Ext.Unity3D.UI;
using Ext.Unity3D.Cdn;
using com.quaretra.project.app.view.sub;

namespace com.quaretra.project.app.view.scene
{
    public class CardBookView : SceneView
    {
        #region Events
        public enum EVENT : int
        {
            Inventory,
            AllCard,
            BestCardBook,
        }

        /// <summary>
        /// Unlike the other handlers it takes no argument, so Inventory is raised with a null
        /// sender.
        /// </summary>
        public void OnInventory()
        {
            this.DoEvent<EVENT>(EVENT.Inventory, null);
        }

        public void OnClickAllCard(GameObject go)
        {
            this.DoEvent<EVENT>(EVENT.AllCard, go);
        }

        public void OnBack(GameObject go)
        {
            // Back is raised on the shared SYSTEM_EVENT enum rather than on this view's EVENT.
            this.DoEvent<com.quaretra.project.app.control.based.SYSTEM_EVENT>(com.quaretra.project.app.control.based.SYSTEM_EVENT.Back, go);
        }

        public void OnBestGroup(GameObject go)
        {
            this.DoEvent<EVENT>(EVENT.BestCardBook, go);
        }
        #endregion

        #region Views
        [SerializeField]
        private Animation anim;

        [SerializeField]
        private UICache othersBase;

        [SerializeField]
        private UICache othersProfileBase;

        [SerializeField]
        private Profile othersProfile;

        [SerializeField]
        private Text othersNickname;

        [SerializeField]
        private Text header;

        [SerializeField]
        private ButtonCache btnAllCard;

        [SerializeField]
        private ButtonCache btnBack;

        [SerializeField]
        private UICache bestBase;

        [SerializeField]
        private UICache bestStatusBase;

        [SerializeField]
        private CardBookStatusView bestStatus;

        [SerializeField]
        private Text bestHeader;

        [SerializeField]
        private Text bestGroupName;

        [SerializeField]
        private UICache collectionBase;

        [SerializeField]
        private Text collectionHeader;

        [SerializeField]
        private Image collectionIcon;

        [SerializeField]
        private Text collectionCount;

        [SerializeField]
        private ButtonCache btnInventory;

        [SerializeField]
        private CardBookGroupView groupView;
        #endregion

        #region Views - Shadow
        [SerializeField]
        private UICache shadow;
        #endregion

        #region Vars
        /// <summary>
        /// Each padding value is the gap passed to CalculateCenterLeftRight: othersPaddingWidth in
        /// SetOthers, bestPaddingWidth in SetBest and collectionPaddingWidth in SetCollection.
        /// </summary>
        [SerializeField]
        private float othersPaddingWidth = 10f;

        [SerializeField]
        private float bestPaddingWidth = 36f;

        [SerializeField]
        private float collectionPaddingWidth = 15f;
        #endregion

        #region Properties
        public Animation Anim { get { return anim; } }
        public UICache OthersBase { get { return othersBase; } }
        public Text Header { get { return header; } }
        public ButtonCache BtnAllCard { get { return btnAllCard; } }
        public ButtonCache BtnInventory { get { return btnInventory; } }

        public CardBookGroupView GroupView { get { return groupView; } }
        #endregion

        /// <summary>
        /// The panels and header go through HideTransform, while the shadow and the two buttons are
        /// deactivated and groupView hides itself; Show undoes each of these with its counterpart,
        /// so a member added here needs a matching line there.
        /// </summary>
        public override void Hide()
        {
            base.Hide();

            this.bestBase.transform.HideTransform();
            this.collectionBase.transform.HideTransform();
            this.btnInventory.transform.HideTransform();
            this.othersBase.transform.HideTransform();
            this.header.transform.HideTransform();

            this.groupView.Hide();

            this.shadow.gameObject.SetActive(false);
            this.btnAllCard.gameObject.SetActive(false);
            this.btnBack.gameObject.SetActive(false);
        }

        public override void Show()
        {
            base.Show();

            this.bestBase.transform.ShowTransform();
            this.collectionBase.transform.ShowTransform();
            this.btnInventory.transform.ShowTransform();
            this.othersBase.transform.ShowTransform();
            this.header.transform.ShowTransform();

            this.groupView.Show();

            this.shadow.gameObject.SetActive(true);
            this.btnAllCard.gameObject.SetActive(true);
            this.btnBack.gameObject.SetActive(true);
        }

        /// <summary>
        /// Used for another player's book: the inventory button is made non-interactive, and text
        /// is a format string that receives nickname as {0}.
        /// </summary>
        public void SetOthers(WWWFile.DownloadPath path, string text, string nickname)
        {
            this.btnInventory.Interactable = false;

            this.othersProfile.UpdateFace(path);
            this.othersNickname.text = string.Format(text, nickname);

            // If either reference is missing, the nickname text is still set but nothing is
            // repositioned.
            if (this.othersProfileBase && this.othersNickname)
            {
                // Forcing the fitter to lay out now resizes the nickname's rect to its new text
                // before that rect is measured for centering.
                ContentSizeFitter csf = this.othersNickname.GetComponent<ContentSizeFitter>();

                if (csf)
                {
                    csf.SetLayoutHorizontal();
                    csf.SetLayoutVertical();
                }

                // posA goes to the profile picture's base and posB to the nickname.
                UIExtension.CenterPositionAB positions = this.othersProfileBase.rectTransform.CalculateCenterLeftRight(this.othersNickname.rectTransform, this.othersPaddingWidth);

                this.othersProfileBase.transform.SetLocalPositionX(positions.posA);
                this.othersNickname.transform.SetLocalPositionX(positions.posB);
            }
        }

        public void SetBest(string header, string groupName, CardBookStatusView.Param p)
        {
            this.bestHeader.text = header;
            this.bestGroupName.text = groupName;
            this.bestStatus.Refresh(p);

            if (this.bestStatusBase && this.bestHeader && this.bestGroupName)
            {
                // Only the wider label is fitted and measured, and both labels then get the same
                // posB, so they line up at one x. Example: a header 120 wide and a group name 180
                // wide picks the group name; on a tie the header is used.
                float headerSize = this.bestHeader.preferredWidth;
                float groupNameSize = this.bestGroupName.preferredWidth;
                RectTransform rt = headerSize < groupNameSize ? this.bestGroupName.rectTransform : this.bestHeader.rectTransform;

                ContentSizeFitter csf = rt.GetComponent<ContentSizeFitter>();

                if (csf)
                {
                    csf.SetLayoutHorizontal();
                    csf.SetLayoutVertical();
                }

                UIExtension.CenterPositionAB positions = this.bestStatusBase.rectTransform.CalculateCenterLeftRight(rt, this.bestPaddingWidth);

                this.bestStatusBase.transform.SetLocalPositionX(positions.posA);
                this.bestHeader.transform.SetLocalPositionX(positions.posB);
                this.bestGroupName.transform.SetLocalPositionX(positions.posB);
            }
        }

        public void SetCollection(string header, string text, int count, int maxCount)
        {
            this.collectionHeader.text = header;

            // text takes count as {0} and maxCount as {1}; with "{0}/{1}", 12 and 40 it shows
            // "12/40".
            this.collectionCount.text = string.Format(text, count, maxCount);

            // The header is set even when the icon or count is missing; only the repositioning is
            // skipped.
            if (this.collectionIcon && this.collectionCount)
            {
                ContentSizeFitter csf = this.collectionCount.GetComponent<ContentSizeFitter>();

                if (csf)
                {
                    csf.SetLayoutHorizontal();
                    csf.SetLayoutVertical();
                }

                UIExtension.CenterPositionAB positions = this.collectionIcon.rectTransform.CalculateCenterLeftRight(this.collectionCount.rectTransform, this.collectionPaddingWidth);

                this.collectionIcon.transform.SetLocalPositionX(positions.posA);
                this.collectionCount.transform.SetLocalPositionX(positions.posB);
            }
        }
    }
}
