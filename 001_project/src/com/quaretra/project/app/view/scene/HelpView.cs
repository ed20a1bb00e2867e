/*
 * Help screen with a tab row of toggles and an EnhancedScroller that pages through textures, one
 * HelpItemView per cell. SetData copies the textures into dataList and reloads, after which the
 * scroller calls back through the IEnhancedScrollerDelegate methods for the cell count, a fixed
 * cell size and each cell view. pageIndex holds the current page. The left and right buttons move
 * it through JumpToDataIndex, the scroller's own page jumps move it through the handler set in
 * Awake, and both paths can report a new page through PageJumpComplete. Tabs raise Select and the
 * back button raises the shared Back event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using com.quaretra.project.app.view.sub;

namespace com.quaretra.project.app.view.scene
{
    public class HelpView : SceneView, IEnhancedScrollerDelegate
    {
        #region Events
        public enum EVENT : int
        {
            Select
        }
        #endregion

        #region Delegates
        public delegate void PageJumpDelegate(int pageIndex);

        public PageJumpDelegate PageJumpComplete;
        #endregion

        #region Views
        [SerializeField]
        private List<Toggle> toggles;

        [SerializeField]
        private Text[] tabMenuStateTexts;

        [SerializeField]
        private EnhancedScroller scroller;

        [SerializeField]
        private EnhancedScrollerCellView cellViewPrefab;

        [SerializeField]
        private float itemSize;
        #endregion

        #region Vars
        private SmallList<Texture2D> dataList;

        /// <summary>
        /// Stays false until Start has turned on the first toggle, so that start-up change does not
        /// raise Select.
        /// </summary>
        private bool isInit = false;

        private int pageIndex = 0;
        #endregion

        public Text[] TabMenuStateTexts { get { return tabMenuStateTexts; } }

        #region for Android
        private void Awake()
        {
            this.dataList = new SmallList<Texture2D>();

            this.scroller.Delegate = this;

            // Jumps reported by the scroller, a swipe's snap among them, move pageIndex, and raise
            // PageJumpComplete only when they land on a page other than pageIndex.
            this.scroller.pageJumpComplete = delegate(EnhancedScroller scroller, int cellIndex, int dataIndex)
            {
                if (this.pageIndex == dataIndex)
                {
                    return;
                }

                this.pageIndex = dataIndex;

                if (this.PageJumpComplete != null)
                {
                    PageJumpComplete(dataIndex);
                }
            };
        }

        private void Start()
        {
            // toggles[0] is read without a count check, so at least one toggle must be assigned.
            Toggle first = this.toggles[0];

            if (first != null)
            {
                first.isOn = true;
            }

            this.isInit = true;
        }
        #endregion

        public void SetData(List<Texture2D> textures)
        {
            // A null or empty list leaves the current pages and pageIndex as they were.
            if (textures == null || textures.Count <= 0)
            {
                return;
            }

            this.dataList.Clear();

            for (int i = 0; i < textures.Count; i++)
            {
                this.dataList.Add(textures[i]);
            }

            // pageIndex goes back to 0 without a jump, then ReloadData asks the delegate methods
            // below for the new cells.
            this.pageIndex = 0;

            this.scroller.ReloadData();
        }

        #region Scroller - Interface
        private void JumpToDataIndex(int dataIndex, bool isTween)
        {
            // Out-of-range indices wrap around. With 5 cells, -1 becomes 4, 5 becomes 0, and 3
            // stays 3.
            dataIndex = dataIndex < 0 ? this.scroller.NumberOfCells - 1 : (dataIndex < this.scroller.NumberOfCells ? dataIndex : 0);

            float jumpToOffset = this.scroller.pageJumpToOffset;
            float pageCellCenterOffset = this.scroller.pageCellCenterOffset;
            EnhancedScroller.TweenType tweenType = this.scroller.snapTweenType;
            float time = (isTween ? this.scroller.pageTime : 0);

            this.scroller.JumpToDataIndex(dataIndex, jumpToOffset, pageCellCenterOffset, true, tweenType, time,
                delegate()
                {
                    // The completion stores the landed page first; only tweened jumps then notify
                    // PageJumpComplete.
                    this.pageIndex = dataIndex;
                    if (isTween && this.PageJumpComplete != null)
                    {
                        PageJumpComplete(dataIndex);
                    }
                });
        }

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return this.dataList.Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            return itemSize;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            // If the pooled view is not a HelpItemView, null goes back to the scroller.
            HelpItemView item = this.scroller.GetCellView(this.cellViewPrefab) as HelpItemView;

            if (item != null)
            {
                item.name = dataIndex.ToString();

                item.SetItem(this.dataList[dataIndex]);
            }

            return item;
        }
        #endregion

        #region Tab - Event
        public void OnValueChanged(Toggle toggle)
        {
            // Only the toggle being switched on raises Select; one switched off is ignored.
            if (toggle.isOn && this.isInit)
            {
                this.DoEvent<EVENT>(EVENT.Select, toggle.gameObject);
            }
        }
        #endregion

        #region Page - Event
        public void OnLeft(GameObject go)
        {
            // From page 0 this asks for -1, which JumpToDataIndex wraps to the last page.
            this.JumpToDataIndex(pageIndex - 1, true);
        }

        public void OnRight(GameObject go)
        {
            this.JumpToDataIndex(pageIndex + 1, true);
        }
        #endregion

        #region System - Event
        public void OnBack(GameObject go)
        {
            this.DoEvent<com.quaretra.project.app.control.based.SYSTEM_EVENT>(com.quaretra.project.app.control.based.SYSTEM_EVENT.Back, go);
        }
        #endregion
    }
}
