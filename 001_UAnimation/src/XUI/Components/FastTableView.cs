/*
 * Lays out a scrolling grid where data items fill lines of _itemCountPerLine cells and lines stack
 * along the flex direction. Any item can override its size along that direction, and its line then
 * takes the largest override it holds. The layout math works in a space where x runs across a line
 * and y runs along the lines starting at the bottom padding; CalculateItemPosition converts
 * results to content space. OverrideItemSize records sizes and marks lines dirty, and line heights
 * are rebuilt lazily into a sorted map that visibility, content size and progress all walk in line
 * order. RefreshItem, override changes and data resets set position dirty flags that
 * OnLayoutVisibleItems consumes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
namespace XUI.Components
{
    /// <summary>
    /// Runs in edit mode so OnLayoutForEditor and OnValidate can position placeholder children in
    /// the editor.
    /// </summary>
    [ExecuteInEditMode]
    public class FastTableView : AbsFastTableView
    {
        /// <summary>
        /// Data indexes refreshed since the last layout pass, whose items need repositioning.
        /// </summary>
        private HashSet<int> _positionDirtyItems = new HashSet<int>();

        /// <summary>
        /// Set when every line may have moved, e.g. after a size override or a data reset; it
        /// forces all visible items to be repositioned.
        /// </summary>
        private bool _allItemPositionDirty;
        [SerializeField]
        private Vector2 _interval;
        private Vector2 _layoutInterval;
        /// <summary>
        /// Reused buffer for DeterminVisibleRangeIndex, so no new list is allocated on each
        /// visibility pass.
        /// </summary>
        private List<int> _tempList = new List<int>();
        /// <summary>
        /// Line index to overridden line height. It is sorted so that walks visit override lines in
        /// increasing order, and it holds only lines whose largest override is positive.
        /// </summary>
        private SortedList<int, float> _overrideLineHeight = new SortedList<int, float>();
        private HashSet<int> _overrideLineDirty = new HashSet<int>();
        /// <summary>
        /// Data index to overridden main-axis size.
        /// </summary>
        private Dictionary<int, float> _overrideItemHeight = new Dictionary<int, float>();
        private int _itemCountPerLine = 1;

        protected override LayoutParams JudgeLayoutParams()
        {
            var result = base.JudgeLayoutParams();
            float visibleWidth = 0f;
            if (flexDirection == FlexDirection.LeftToRight || flexDirection == FlexDirection.RightToLeft)
            {
                visibleWidth = contentNode.rect.height;
                _layoutInterval = new Vector2(_interval.y, _interval.x);
            }
            else
            {
                visibleWidth = contentNode.rect.width;
                _layoutInterval = _interval;
            }
            // Example: a cross size of 500, padding 10 on each side, cell width 100 and spacing 10
            // give floor((500 - 20 + 10) / 110) = 4. Four cells need 430 of the 480 available,
            // while five would need 540. Adding one spacing accounts for the line having one gap
            // fewer than cells.
            _itemCountPerLine = Mathf.FloorToInt((visibleWidth - result.paddingLeft - result.paddingRight + _layoutInterval.x) / (result.itemSize.x + _layoutInterval.x));
            if (_itemCountPerLine <= 0)
            {
                _itemCountPerLine = 1;
            }
            return result;
        }

        protected override void DeterminVisibleItemIndexes(Rect pixelVisibleRect, List<int> indexes)
        {
            var rowRange = DeterminVisibleRangeIndex(pixelVisibleRect);
            var columnCount = _itemCountPerLine;
            for (int ri = (int)rowRange.yMin; ri < (int)rowRange.yMax; ri++)
            {
                for (int ci = (int)rowRange.xMin; ci < (int)rowRange.xMax; ci++)
                {
                    // Converts the grid cell to a data index; cells past dataCount in the last,
                    // partly filled line are dropped.
                    var dataIndex = ri * columnCount + ci;
                    if (dataIndex >= 0 && dataIndex <= this.dataCount - 1)
                    {
                        indexes.Add(dataIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a grid rect in layout space: x is the first column, width the column count, y
        /// the first line and height the line count. Rows come from walking the lines in order, so
        /// lines with override heights are handled correctly.
        /// </summary>
        private Rect DeterminVisibleRangeIndex(Rect pixelVisibleRect)
        {
            var visibleRect = pixelVisibleRect;

            var itemSize = this._layoutParams.itemSize;
            var interval = this._layoutInterval;
            var paddingLeft = this._layoutParams.paddingLeft;

            // Example: with padding 10, cell width 100 and spacing 10, a visible x of 0 gives
            // floor(0 / 110) = column 0.
            int startColumn = Mathf.FloorToInt((visibleRect.position.x - paddingLeft + interval.x) / (itemSize.x + interval.x));
            if (startColumn < 0)
            {
                startColumn = 0;
            }
            // This divides the width remaining after the end of the start column's stride by the
            // stride, rounds up, and adds one for the start column. Example: a width of 300 from x
            // 0 gives ceil(180 / 110) + 1 = 3, which covers cells at 10-110, 120-220 and 230-330.
            // The result is then clamped to the columns that actually exist.
            var visibleColumnCount = Mathf.CeilToInt((visibleRect.width - (paddingLeft + (startColumn + 1) * (itemSize.x + interval.x) - visibleRect.position.x)) / (itemSize.x + interval.x)) + 1;
            visibleColumnCount = Mathf.Min(_itemCountPerLine - startColumn, visibleColumnCount);

            int lineCount = Mathf.CeilToInt(dataCount * 1.0f / _itemCountPerLine);

            RecalculateLineHeightIfDirty();
            var overrideLines = _tempList;
            overrideLines.Clear();
            overrideLines.AddRange(_overrideLineHeight.Keys);
            // Appends the last line as a final stop when it is not already an override line, so
            // the walk covers the run of default-height lines after the last override.
            if (overrideLines.Count == 0 || overrideLines[overrideLines.Count - 1] < lineCount - 1)
            {
                overrideLines.Add(lineCount - 1);
            }

            float currentY = this.paddingBottom;
            int lastOverrideLine = -1;
            float beginY = currentY;
            int startRow = -1;
            int endRow = -1;
            bool startDetermined = false;
            bool endDetermined = false;

            foreach (var currentOverrideLine in overrideLines)
            {
                // Adds the run of default-height lines, each a cell height plus spacing, that lies
                // between the previous stop and this one.
                currentY += (currentOverrideLine - 1 - lastOverrideLine) * (itemSize.y + interval.y);
                if (!startDetermined && currentY > visibleRect.position.y)
                {
                    startDetermined = true;
                    int visibleRowCount = Mathf.FloorToInt((visibleRect.position.y - beginY) / (itemSize.y + interval.y));
                    if (visibleRowCount * (itemSize.y + interval.y) + itemSize.y < visibleRect.position.y - beginY)
                    {
                        visibleRowCount += 1;
                    }
                    startRow = lastOverrideLine + 1 + visibleRowCount;
                }
                if (!endDetermined && currentY >= visibleRect.yMax)
                {
                    endDetermined = true;
                    int visibleRowCount = Mathf.FloorToInt((visibleRect.yMax - beginY) / (itemSize.y + interval.y));
                    endRow = lastOverrideLine + 1 + visibleRowCount;
                    break;
                }
                // The stop line itself takes its override height, or the default height for the
                // appended last line.
                currentY += GetLineHeight(currentOverrideLine);
                if (!startDetermined && currentY > visibleRect.position.y)
                {
                    startDetermined = true;
                    startRow = currentOverrideLine;
                }
                currentY += interval.y;
                if (!startDetermined && currentY > visibleRect.position.y)
                {
                    startDetermined = true;
                    // The top falls in the gap after this line, so visibility starts at the next
                    // line.
                    startRow = currentOverrideLine + 1;
                }
                if (!endDetermined && currentY >= visibleRect.yMax)
                {
                    endDetermined = true;
                    endRow = currentOverrideLine;
                    break;
                }
                lastOverrideLine = currentOverrideLine;
                beginY = currentY;
            }
            // Falls back to the first line and the last line when the walk ends without finding a
            // boundary.
            if (startRow < 0)
            {
                startRow = 0;
            }
            if (endRow < 0)
            {
                endRow = lineCount - 1;
            }
            // endRow is inclusive, hence the + 1.
            return new Rect(startColumn, startRow, visibleColumnCount, endRow + 1 - startRow);
        }

        /// <summary>
        /// Keeps only the size along the flex direction. Setting an unchanged value returns without
        /// marking anything dirty. Otherwise all positions are marked dirty, because every line
        /// after this one may shift. The line is taken from the current per-line count.
        /// </summary>
        public void OverrideItemSize(int index, Vector2 size)
        {
            int lineIndex = index / _itemCountPerLine;
            float height = 0f;
            if (flexDirection == FlexDirection.TopToBottom || flexDirection == FlexDirection.BottomToTop)
            {
                height = size.y;
            }
            else
            {
                height = size.x;
            }

            float currentHeight = 0f;
            if (_overrideItemHeight.TryGetValue(index, out currentHeight))
            {
                if (currentHeight == height)
                {
                    return;
                }
                else
                {
                    _overrideItemHeight[index] = height;
                }
            }
            else
            {
                _overrideItemHeight.Add(index, height);
            }

            _overrideLineDirty.Add(lineIndex);
            this.MarkContentSizeDirty();
            this.MarkVisibleRectDirty();
            this._allItemPositionDirty = true;
        }

        private void RecalculateLineHeightIfDirty(int lineIndex)
        {
            if (_overrideLineDirty.Contains(lineIndex))
            {
                _overrideLineDirty.Remove(lineIndex);
                // Only the items in this line that have an override count toward its height; items
                // without one add nothing. So a line whose only override is 40 gets a height of
                // 40, even when the default cell height is 100.
                int beginIndex = _itemCountPerLine * lineIndex;
                int endIndex = beginIndex + _itemCountPerLine - 1;
                float maximumHeight = 0f;
                for (int i = beginIndex; i <= endIndex; i++)
                {
                    float currentHeight = 0f;
                    if (_overrideItemHeight.TryGetValue(i, out currentHeight))
                    {
                        maximumHeight = Mathf.Max(maximumHeight, currentHeight);
                    }
                }
                if (_overrideLineHeight.ContainsKey(lineIndex))
                {
                    // A largest override of zero or less drops the line's entry, so GetLineHeight
                    // falls back to the default cell height.
                    if (maximumHeight > 0)
                    {
                        _overrideLineHeight[lineIndex] = maximumHeight;
                    }
                    else
                    {
                        _overrideLineHeight.Remove(lineIndex);
                    }
                }
                else
                {
                    if (maximumHeight > 0)
                    {
                        _overrideLineHeight.Add(lineIndex, maximumHeight);
                    }
                }
            }
        }

        private void RecalculateLineHeightIfDirty()
        {
            if (_overrideLineDirty.Count > 0)
            {
                // Copies the set first, because the per-line overload removes entries from
                // _overrideLineDirty, and a HashSet cannot be changed while it is being
                // enumerated.
                var lineDirty = _overrideLineDirty.ToList();
                foreach (var line in lineDirty)
                {
                    RecalculateLineHeightIfDirty(line);
                }
            }
        }

        /// <summary>
        /// Cleans the line first if it is dirty, so callers can ask for any line without running
        /// the full recalculation.
        /// </summary>
        private float GetLineHeight(int lineIndex)
        {
            RecalculateLineHeightIfDirty(lineIndex);
            if (_overrideLineHeight.ContainsKey(lineIndex))
            {
                return _overrideLineHeight[lineIndex];
            }
            return _layoutParams.itemSize.y;
        }

        private Vector2 CalculateItemPosition(int index)
        {
            var layoutParams = this._layoutParams;
            var itemSize = layoutParams.itemSize;
            int lineIndex = index / _itemCountPerLine;
            int currentColumn = index % _itemCountPerLine;
            // x is the column's center; y is the bottom padding plus every earlier line and its
            // spacing, plus half of this line's height. Each call therefore costs one step per
            // preceding line.
            float x = layoutParams.paddingLeft + currentColumn * (itemSize.x + _layoutInterval.x) + itemSize.x / 2;
            float y = layoutParams.paddingBottom;

            for (int i = 0; i < lineIndex; i++)
            {
                y += GetLineHeight(i);
                y += _layoutInterval.y;
            }
            y += GetLineHeight(lineIndex) / 2;
            return layoutParams.convertToContentSpace(new Vector2(x, y));
        }

        protected override Vector2 CalculateContentSize()
        {
            RecalculateLineHeightIfDirty();
            var currentOverrideLines = _overrideLineHeight.Keys;
            var layoutParams = this._layoutParams;
            var itemSize = layoutParams.itemSize;
            int lineCount = Mathf.CeilToInt(this.dataCount * 1.0f / _itemCountPerLine);
            float calculatedHeight = 0f;

            int lastOverrideLine = -1;
            foreach (var currentOverrideLine in currentOverrideLines)
            {
                calculatedHeight += (currentOverrideLine - 1 - lastOverrideLine) * itemSize.y;
                calculatedHeight += GetLineHeight(currentOverrideLine);
                lastOverrideLine = currentOverrideLine;
            }
            if (lastOverrideLine < lineCount - 1)
            {
                calculatedHeight += (lineCount - 1 - lastOverrideLine) * itemSize.y;
            }
            calculatedHeight += layoutParams.paddingTop + layoutParams.paddingBottom + (lineCount - 1) * _layoutInterval.y;

            Vector2 contentSize = contentNode.sizeDelta;
            if (this.flexDirection == FlexDirection.LeftToRight || this.flexDirection == FlexDirection.RightToLeft)
            {
                contentSize.x = calculatedHeight;
            }
            else
            {
                contentSize.y = calculatedHeight;
            }
            return contentSize;
        }

        protected override void RefreshItem(int index, object data, GameObject item)
        {
            // Queues the refreshed index for repositioning, because its line may have moved since
            // it was last placed.
            base.RefreshItem(index, data, item);
            _positionDirtyItems.Add(index);
        }

        protected override void OnLayoutVisibleItems(Dictionary<int, GameObject> visibleItems)
        {
            if (_allItemPositionDirty)
            {
                foreach (var pair in visibleItems)
                {
                    int index = pair.Key;
                    var rectTrans = pair.Value.transform as RectTransform;
                    rectTrans.anchoredPosition = CalculateItemPosition(index);
                }
            }

            if (!_allItemPositionDirty)
            {
                foreach (var item in _positionDirtyItems)
                {
                    // Every queued index must be a key of visibleItems here, or the dictionary
                    // lookup throws.
                    var rectTrans = visibleItems[item].transform as RectTransform;
                    rectTrans.anchoredPosition = CalculateItemPosition(item);
                }
            }
            // Both the queue and the flag are cleared after each pass, so each dirty mark leads to
            // exactly one repositioning.
            _positionDirtyItems.Clear();
            _allItemPositionDirty = false;
        }

        protected override void OnLayoutForEditor()
        {
            // In the editor, each child's order stands in for its data index.
            for (int i = 0; i < contentNode.childCount; i++)
            {
                var item = contentNode.GetChild(i) as RectTransform;
                ConfigItem(item);
                item.anchoredPosition = CalculateItemPosition(index: i);
            }
        }

        protected override float CalculateContentProgress(int index)
        {
            RecalculateLineHeightIfDirty();
            var currentOverrideLines = _overrideLineHeight.Keys;
            var layoutParams = this._layoutParams;
            var itemSize = layoutParams.itemSize;
            int lineIndex = index / _itemCountPerLine;

            float calculatedHeight = 0f;

            int lastOverrideLine = -1;
            foreach (var currentOverrideLine in currentOverrideLines)
            {
                // Only lines before the target line count toward the offset.
                if (currentOverrideLine >= lineIndex)
                {
                    break;
                }
                calculatedHeight += (currentOverrideLine - 1 - lastOverrideLine) * itemSize.y;
                calculatedHeight += GetLineHeight(currentOverrideLine);
                lastOverrideLine = currentOverrideLine;
            }

            if (lastOverrideLine < lineIndex - 1)
            {
                calculatedHeight += (lineIndex - 1 - lastOverrideLine) * itemSize.y;
            }

            calculatedHeight += layoutParams.paddingBottom + lineIndex * _layoutInterval.y;
            return calculatedHeight;
        }

        protected override void OnValidate()
        {
            base.OnValidate();

            // Inspector edits such as _interval can move every cell, so all positions are redone.
            this._allItemPositionDirty = true;
        }

        protected override void MarkDataDirty()
        {
            base.MarkDataDirty();
            this._allItemPositionDirty = true;
            // Overrides are keyed by old data indexes and lines, so new data discards them all.
            this._overrideLineHeight.Clear();
            this._overrideItemHeight.Clear();
            this._overrideLineDirty.Clear();
        }
    }
}
