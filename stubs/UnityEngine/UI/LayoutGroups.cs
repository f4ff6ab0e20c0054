// Stand-in for Unity's UI layout groups (UnityEngine.UI): GridLayoutGroup places its active
// children in cells whenever its children or settings change (checked each LateUpdate, and by
// Canvas.ForceUpdateCanvases). Simplified geometry: the grid's own origin is its top-left corner,
// cells run right (x) and down (-y) from there after the padding, each child is sized to the cell
// and put at the cell's centre; the start corner is always the upper left.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.UI
{
    public class GridLayoutGroup : MonoBehaviour
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Constraint { Flexible = 0, FixedRowCount = 2 }

        string _laidOut;

        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
        public RectOffset padding { get; set; } = new RectOffset();
        /// <summary>The axis filled first (Horizontal: along a row, then the next row).</summary>
        public Axis startAxis { get; set; }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;

        void LateUpdate() { LayoutIfChanged(); }

        internal void LayoutIfChanged()
        {
            var children = new List<Transform>();
            var key = new StringBuilder();
            key.Append(cellSize.x).Append(',').Append(cellSize.y).Append(',').Append(spacing.x).Append(',').Append(spacing.y).Append(',')
                .Append(padding.left).Append(',').Append(padding.top).Append(',').Append(padding.right).Append(',')
                .Append((int)startAxis).Append((int)constraint).Append(constraintCount).Append(',')
                .Append(transform is RectTransform r ? r.sizeDelta.x : 0f);
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf) continue;
                children.Add(child);
                key.Append(',').Append(child.GetInstanceID());
            }
            if (key.ToString() == _laidOut) return;
            _laidOut = key.ToString();
            Layout(children);
        }

        void Layout(List<Transform> children)
        {
            int n = children.Count;
            int columns, rows;
            if (constraint == Constraint.FixedRowCount)
            {
                rows = Mathf.Max(1, constraintCount);
                columns = (n + rows - 1) / rows;
            }
            else
            {
                // as many columns as fit in the grid's width
                float width = transform is RectTransform rect ? rect.sizeDelta.x : 0f;
                columns = Mathf.Max(1, Mathf.FloorToInt((width - padding.horizontal + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
                rows = (n + columns - 1) / columns;
            }
            for (int i = 0; i < n; i++)
            {
                int column = startAxis == Axis.Horizontal ? i % columns : i / Mathf.Max(1, rows);
                int row = startAxis == Axis.Horizontal ? i / columns : i % Mathf.Max(1, rows);
                Transform child = children[i];
                child.localPosition = new Vector3(padding.left + column * (cellSize.x + spacing.x) + cellSize.x / 2f,
                    -(padding.top + row * (cellSize.y + spacing.y) + cellSize.y / 2f), child.localPosition.z);
                if (child is RectTransform childRect) childRect.sizeDelta = cellSize;
            }
        }
    }

    public class VerticalLayoutGroup : MonoBehaviour { }
}
