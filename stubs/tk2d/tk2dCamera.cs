// Stand-in for 2D Toolkit (tk2d): tk2dCamera (a component beside a Camera, one world unit a screen
// pixel, divided by the zoom) and tk2dSystem (the current platform name, "1x" or "2x").
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
    /// <summary>The scene's first active tk2dCamera.</summary>
    public static tk2dCamera Instance { get { return FindObjectOfType<tk2dCamera>(); } }

    [SerializeField] float zoomFactor = 1f;
    public float ZoomFactor { get { return zoomFactor; } set { zoomFactor = value; } }

    /// <summary>The part of the world the screen shows, from the lower left, in world units.</summary>
    public Rect ScreenExtents
    {
        get { return new Rect(0f, 0f, Screen.width / ZoomFactor, Screen.height / ZoomFactor); }
    }
}

public static class tk2dSystem
{
    public static string CurrentPlatform { get; set; } = "";
}
