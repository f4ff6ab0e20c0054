// Stand-in for the Unity engine: Canvas, CanvasGroup and RectOffset (the UI module's types in the
// UnityEngine namespace). Canvas.ForceUpdateCanvases lays out the grids whose layout is out of date.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }

        public static void ForceUpdateCanvases()
        {
            foreach (UI.GridLayoutGroup grid in FindObjectsOfType<UI.GridLayoutGroup>()) if (grid.enabled) grid.LayoutIfChanged();
        }
    }

    public class CanvasGroup : Behaviour
    {
        public bool blocksRaycasts { get; set; } = true;
    }

    [System.Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal { get { return left + right; } }
    }
}
