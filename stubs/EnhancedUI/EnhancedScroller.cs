// Stand-in for EnhancedUI's EnhancedScroller, EnhancedScrollerCellView and IEnhancedScrollerDelegate, with the paging
// members of the game's copy. The scroller lays the cells its delegate sizes and makes in a row, left to right; a jump
// to a cell reaches it over the tween time, then calls back and reports the page it landed on.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);

        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);

        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public class EnhancedScrollerCellView : MonoBehaviour
    {
    }

    [RequireComponent(typeof(RectTransform))]
    public class EnhancedScroller : MonoBehaviour
    {
        public enum TweenType
        {
            immediate,
            linear,
        }

        public delegate void PageJumpCompleteDelegate(EnhancedScroller scroller, int cellIndex, int dataIndex);

        public float spacing;

        /// <summary>Where in the scroller a page lands: 0 its left edge, 1 its right edge.</summary>
        public float pageJumpToOffset = 0.5f;

        /// <summary>Which point of a page lands there: 0 its left edge, 1 its right edge.</summary>
        public float pageCellCenterOffset = 0.5f;

        public float pageTime = 0.3f;

        public TweenType snapTweenType = TweenType.linear;

        /// <summary>Called with the page a jump lands on.</summary>
        public PageJumpCompleteDelegate pageJumpComplete;

        private readonly List<EnhancedScrollerCellView> cells = new List<EnhancedScrollerCellView>();
        private readonly List<EnhancedScrollerCellView> recycled = new List<EnhancedScrollerCellView>();
        private float tweenFrom;
        private float tweenTo;
        private float tweenTime;
        private float tweenElapsed;
        private int jumpDataIndex;
        private Action jumpComplete;
        private bool isTweening;

        public IEnhancedScrollerDelegate Delegate { get; set; }

        public int NumberOfCells
        {
            get { return Delegate == null ? 0 : Delegate.GetNumberOfCells(this); }
        }

        /// <summary>How far the row has scrolled: the x of the scroller's left edge on the row.</summary>
        public float ScrollPosition { get; private set; }

        /// <summary>Recycles the cells, makes one through the delegate for each data index and scrolls to the start.</summary>
        public void ReloadData()
        {
            foreach (var cell in cells)
            {
                cell.gameObject.SetActive(false);
                recycled.Add(cell);
            }
            cells.Clear();
            for (int i = 0; i < NumberOfCells; i++)
            {
                var cell = Delegate.GetCellView(this, i, i);
                cell.transform.SetParent(transform);
                cell.gameObject.SetActive(true);
                cells.Add(cell);
            }
            isTweening = false;
            ScrollPosition = 0f;
            Layout();
        }

        /// <summary>A recycled cell of the prefab's kind, else a new instance of the prefab.</summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            var cell = recycled.Find(c => c && c.GetType() == cellPrefab.GetType());
            if (cell == null)
            {
                return (EnhancedScrollerCellView)Prefab.Instantiate(cellPrefab.GetType());
            }
            recycled.Remove(cell);
            return cell;
        }

        /// <summary>
        /// Scrolls so that the point <paramref name="cellOffset"/> of the cell (its size taking the spacing when
        /// <paramref name="useSpacing"/>) sits at the point <paramref name="scrollerOffset"/> of the scroller; over
        /// <paramref name="tweenTime"/> unless immediate.
        /// </summary>
        public void JumpToDataIndex(int dataIndex, float scrollerOffset, float cellOffset, bool useSpacing, TweenType tweenType, float tweenTime, Action jumpComplete)
        {
            float cellSize = Delegate.GetCellViewSize(this, dataIndex) + (useSpacing ? spacing : 0f);
            tweenFrom = ScrollPosition;
            tweenTo = CellStart(dataIndex) + cellOffset * cellSize - scrollerOffset * ((RectTransform)transform).rect.width;
            this.tweenTime = tweenType == TweenType.immediate ? 0f : tweenTime;
            tweenElapsed = 0f;
            jumpDataIndex = dataIndex;
            this.jumpComplete = jumpComplete;
            isTweening = true;
            Tween();
        }

        private void Update()
        {
            if (isTweening)
            {
                tweenElapsed += Time.deltaTime;
                Tween();
            }
        }

        private void Tween()
        {
            float t = tweenTime > 0f ? Mathf.Clamp01(tweenElapsed / tweenTime) : 1f;
            ScrollPosition = Mathf.Lerp(tweenFrom, tweenTo, t);
            Layout();
            if (t >= 1f)
            {
                isTweening = false;
                if (jumpComplete != null)
                {
                    jumpComplete();
                }
                if (pageJumpComplete != null)
                {
                    pageJumpComplete(this, jumpDataIndex, jumpDataIndex);
                }
            }
        }

        private float CellStart(int dataIndex)
        {
            float x = 0f;
            for (int i = 0; i < dataIndex; i++)
            {
                x += Delegate.GetCellViewSize(this, i) + spacing;
            }
            return x;
        }

        private void Layout()
        {
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].transform.localPosition = new Vector3(CellStart(i) - ScrollPosition, 0f, 0f);
            }
        }
    }
}
