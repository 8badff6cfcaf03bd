using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace XUI.Components
{
    /// <summary>
    /// Where the first line sits and where the next ones go.
    /// </summary>
    public enum FlexDirection
    {
        TopToBottom,
        BottomToTop,
        LeftToRight,
        RightToLeft,
    }

    /// <summary>
    /// Layout values in flow space: x runs across a line, y runs along the scroll from the first line.
    /// paddingLeft and paddingRight are across, paddingBottom is before the first line and paddingTop
    /// after the last; itemSize is (across, along).
    /// </summary>
    public struct LayoutParams
    {
        public float paddingLeft;
        public float paddingRight;
        public float paddingTop;
        public float paddingBottom;
        public Vector2 itemSize;
        /// <summary>
        /// Maps a flow-space point to the content's local space (an item's anchoredPosition).
        /// </summary>
        public Func<Vector2, Vector2> convertToContentSpace;
    }

    /// <summary>
    /// A scrolling table that only keeps objects for the visible items of its data, reusing hidden ones.
    /// When marked dirty (data, content size, visible rect, scrolling) it sizes the content and lays out
    /// the visible items once in LateUpdate; subclasses do the layout.
    /// Views set: _scrollRect (whose viewport holds the content), _contentNode (the ScrollRect's content),
    /// _itemPrefab, _flexDirection, _paddingLeft, _paddingRight, _paddingTop, _paddingBottom and _itemSize
    /// (content space, e.g. [100,100]). Items are created under the content.
    /// </summary>
    public abstract class AbsFastTableView : UIBehaviour
    {
        [SerializeField] private ScrollRect _scrollRect;
        [SerializeField] private RectTransform _contentNode;
        [SerializeField] private GameObject _itemPrefab;
        [SerializeField] private FlexDirection _flexDirection;
        [SerializeField] private float _paddingLeft;
        [SerializeField] private float _paddingRight;
        [SerializeField] private float _paddingTop;
        [SerializeField] private float _paddingBottom;
        [SerializeField] private Vector2 _itemSize = new Vector2(100, 100);

        protected LayoutParams _layoutParams;
        private IList _data;
        private bool _dataDirty;
        private bool _contentSizeDirty;
        private bool _visibleRectDirty;
        private Dictionary<int, GameObject> _visibleItems = new Dictionary<int, GameObject>();
        private List<GameObject> _hiddenItems = new List<GameObject>();
        private List<int> _indexes = new List<int>();

        /// <summary>
        /// Hands an item object its data: (index, data, item).
        /// </summary>
        public event UnityAction<int, object, GameObject> onRefreshItem;

        public FlexDirection flexDirection
        {
            get { return _flexDirection; }
        }

        public RectTransform contentNode
        {
            get { return _contentNode; }
        }

        /// <summary>
        /// The items' data; setting it refreshes the table.
        /// </summary>
        public IList data
        {
            set
            {
                _data = value;
                MarkDataDirty();
            }
        }

        public int dataCount
        {
            get { return _data.Count; }
        }

        /// <summary>
        /// The padding before the first line, along the flow.
        /// </summary>
        public float paddingBottom
        {
            get { return _layoutParams.paddingBottom; }
        }

        /// <summary>
        /// The ScrollRect itself (no view gives it a separate viewport).
        /// </summary>
        private RectTransform viewport
        {
            get { return (RectTransform)_scrollRect.transform; }
        }

        private bool horizontal
        {
            get { return _flexDirection == FlexDirection.LeftToRight || _flexDirection == FlexDirection.RightToLeft; }
        }

        protected override void Awake()
        {
            base.Awake();
            _scrollRect.onValueChanged.AddListener(value => MarkVisibleRectDirty());
        }

        void LateUpdate()
        {
            Refresh();
        }

        /// <summary>
        /// Scrolls so that the line of the item at index starts the viewport (as far as the content goes).
        /// </summary>
        public void ScrollTo(int index)
        {
            Refresh();
            var content = _contentNode.rect.size - viewport.rect.size;
            float hidden = horizontal ? content.x : content.y;
            float progress = hidden > 0 ? Mathf.Clamp01(CalculateContentProgress(index) / hidden) : 0f;
            switch (_flexDirection)
            {
                case FlexDirection.TopToBottom: _scrollRect.verticalNormalizedPosition = 1f - progress; break;
                case FlexDirection.BottomToTop: _scrollRect.verticalNormalizedPosition = progress; break;
                case FlexDirection.LeftToRight: _scrollRect.horizontalNormalizedPosition = progress; break;
                default: _scrollRect.horizontalNormalizedPosition = 1f - progress; break;
            }
        }

        /// <summary>
        /// The view's paddings and item size turned to flow space for the flex direction.
        /// </summary>
        protected virtual LayoutParams JudgeLayoutParams()
        {
            var result = new LayoutParams
            {
                paddingLeft = horizontal ? _paddingTop : _paddingLeft,
                paddingRight = horizontal ? _paddingBottom : _paddingRight,
                itemSize = horizontal ? new Vector2(_itemSize.y, _itemSize.x) : _itemSize,
                convertToContentSpace = ToContentSpace,
            };
            (result.paddingBottom, result.paddingTop) = _flexDirection switch
            {
                FlexDirection.TopToBottom => (_paddingTop, _paddingBottom),
                FlexDirection.BottomToTop => (_paddingBottom, _paddingTop),
                FlexDirection.LeftToRight => (_paddingLeft, _paddingRight),
                _ => (_paddingRight, _paddingLeft),
            };
            return result;
        }

        /// <summary>
        /// The content's corner where the flow starts, in the content's local space.
        /// </summary>
        private Vector2 flowOrigin
        {
            get
            {
                var r = _contentNode.rect;
                return new Vector2(_flexDirection == FlexDirection.RightToLeft ? r.xMax : r.xMin,
                    _flexDirection == FlexDirection.BottomToTop ? r.yMin : r.yMax);
            }
        }

        private Vector2 ToContentSpace(Vector2 p)
        {
            return flowOrigin + _flexDirection switch
            {
                FlexDirection.TopToBottom => new Vector2(p.x, -p.y),
                FlexDirection.BottomToTop => p,
                FlexDirection.LeftToRight => new Vector2(p.y, -p.x),
                _ => new Vector2(-p.y, -p.x),
            };
        }

        private Vector2 ToFlowSpace(Vector2 c)
        {
            c -= flowOrigin;
            return _flexDirection switch
            {
                FlexDirection.TopToBottom => new Vector2(c.x, -c.y),
                FlexDirection.BottomToTop => c,
                FlexDirection.LeftToRight => new Vector2(-c.y, c.x),
                _ => new Vector2(-c.y, -c.x),
            };
        }

        /// <summary>
        /// The viewport's rect in flow space.
        /// </summary>
        private Rect GetVisibleRect()
        {
            var view = viewport;
            var m = _contentNode.worldToLocalMatrix * view.localToWorldMatrix;
            var a = ToFlowSpace(m.MultiplyPoint3x4(view.rect.min));
            var b = ToFlowSpace(m.MultiplyPoint3x4(view.rect.max));
            return Rect.MinMaxRect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
        }

        private void Refresh()
        {
            if (!_dataDirty && !_contentSizeDirty && !_visibleRectDirty)
            {
                return;
            }
            bool dataDirty = _dataDirty;
            _layoutParams = JudgeLayoutParams();
            if (_dataDirty || _contentSizeDirty)
            {
                _contentNode.sizeDelta = CalculateContentSize();
            }
            _dataDirty = _contentSizeDirty = _visibleRectDirty = false;

            _indexes.Clear();
            DeterminVisibleItemIndexes(GetVisibleRect(), _indexes);
            foreach (var index in new List<int>(_visibleItems.Keys))
            {
                if (!_indexes.Contains(index))
                {
                    _visibleItems[index].SetActive(false);
                    _hiddenItems.Add(_visibleItems[index]);
                    _visibleItems.Remove(index);
                }
            }
            foreach (var index in _indexes)
            {
                GameObject item;
                bool isNew = !_visibleItems.TryGetValue(index, out item);
                if (isNew)
                {
                    if (_hiddenItems.Count > 0)
                    {
                        item = _hiddenItems[_hiddenItems.Count - 1];
                        _hiddenItems.RemoveAt(_hiddenItems.Count - 1);
                    }
                    else
                    {
                        item = Instantiate(_itemPrefab, _contentNode, false);
                    }
                    item.SetActive(true);
                    ConfigItem(item.transform as RectTransform);
                    _visibleItems.Add(index, item);
                }
                if (isNew || dataDirty)
                {
                    RefreshItem(index, _data[index], item);
                }
            }
            OnLayoutVisibleItems(_visibleItems);
        }

        /// <summary>
        /// Sets the item's size and anchors it at the content's pivot, so that its anchoredPosition is a
        /// point of the content's local space.
        /// </summary>
        protected void ConfigItem(RectTransform item)
        {
            item.anchorMin = item.anchorMax = _contentNode.pivot;
            item.pivot = new Vector2(0.5f, 0.5f);
            item.sizeDelta = _itemSize;
        }

        protected virtual void RefreshItem(int index, object data, GameObject item)
        {
            onRefreshItem?.Invoke(index, data, item);
        }

        protected virtual void MarkDataDirty()
        {
            _dataDirty = true;
        }

        protected void MarkContentSizeDirty()
        {
            _contentSizeDirty = true;
        }

        protected void MarkVisibleRectDirty()
        {
            _visibleRectDirty = true;
        }

        /// <summary>
        /// Adds the data indexes of the items inside the visible rect (flow space).
        /// </summary>
        protected abstract void DeterminVisibleItemIndexes(Rect pixelVisibleRect, List<int> indexes);

        /// <summary>
        /// The content's sizeDelta that holds all the items.
        /// </summary>
        protected abstract Vector2 CalculateContentSize();

        /// <summary>
        /// Places the visible items, by data index.
        /// </summary>
        protected abstract void OnLayoutVisibleItems(Dictionary<int, GameObject> visibleItems);

        /// <summary>
        /// Lays out the content's children in edit mode (never here: the stand-in always plays).
        /// </summary>
        protected abstract void OnLayoutForEditor();

        /// <summary>
        /// The distance along the flow from the content's start to the line of the item at index.
        /// </summary>
        protected abstract float CalculateContentProgress(int index);
    }
}
