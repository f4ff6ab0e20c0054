using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps its tk2d camera fitted to the screen: the UI is laid out for a world 768 units high
/// (1024x768 at 4:3), so wider screens show more width.
/// </summary>
public class FlexibleUICamera : MonoBehaviour
{
    private const float NATIVE_HEIGHT = 768f;
    private static List<FlexibleUICamera> _all = new List<FlexibleUICamera>();

    private void Awake()
    {
        _all.Add(this);
        Fit();
    }

    private void OnDestroy()
    {
        _all.Remove(this);
    }

    private void Fit()
    {
        GetComponent<tk2dCamera>().ZoomFactor = Screen.height / NATIVE_HEIGHT;
    }

    /// <summary>
    /// Refits every UI camera to the screen.
    /// </summary>
    public static void ForceUpdateAll()
    {
        foreach (FlexibleUICamera camera in _all)
        {
            camera.Fit();
        }
    }
}
