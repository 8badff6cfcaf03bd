// Stand-in for Unity's UnityEngine.UI.GridLayoutGroup (headless; see README).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Lays its active children out in cells of cellSize, spacing apart: rows from the upper left corner,
    /// left to right, as many columns as fit the width. Done in LateUpdate (Unity: before drawing).
    /// </summary>
    public class GridLayoutGroup : UIBehaviour
    {
        public Vector2 cellSize = new Vector2(100f, 100f);
        public Vector2 spacing = Vector2.zero;

        protected virtual void LateUpdate()
        {
            var r = ((RectTransform)transform).rect;
            int columns = Mathf.Max(1, Mathf.FloorToInt((r.width + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
            int i = 0;
            foreach (Transform t in transform)
            {
                if (!(t is RectTransform child) || !child.gameObject.activeSelf)
                {
                    continue;
                }
                child.sizeDelta = cellSize;
                int column = i % columns, row = i / columns;
                child.anchoredPosition = new Vector2(r.xMin + column * (cellSize.x + spacing.x) + cellSize.x * child.pivot.x,
                    r.yMax - row * (cellSize.y + spacing.y) - cellSize.y * (1f - child.pivot.y));
                i++;
            }
        }
    }
}
