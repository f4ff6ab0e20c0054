using System;
using UnityEngine;

/// <summary>
/// Follows the app being paused, resumed and quit. After loading, each return from a pause runs
/// the callbacks added with AddBackFromPauseCallback.
/// </summary>
public class BrainForPausing : MonoBehaviour
{
    public static BrainForPausing instance;
    public static bool _appIsQuitting;

    public bool _afterLoaded;
    private event Action _onBackFromPause;

    private void Awake()
    {
        instance = this;
    }

    public void AfterLoaded()
    {
        _afterLoaded = true;
    }

    public void AddBackFromPauseCallback(Action cb)
    {
        _onBackFromPause += cb;
    }

    private void OnApplicationPause(bool paused)
    {
        FC.Debug.Log("BrainForPausing: paused(" + paused + ")");
        if (!paused && _afterLoaded && _onBackFromPause != null)
        {
            _onBackFromPause();
        }
    }

    private void OnApplicationQuit()
    {
        _appIsQuitting = true;
        // A normal exit removes the crash marker.
        if (FCDiskUtility.instanceCache != null)
        {
            FCDiskUtility.instanceCache.ShutdownNormallyFile_Delete();
        }
    }
}
