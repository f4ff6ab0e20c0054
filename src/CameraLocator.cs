using UnityEngine;

/// <summary>
/// Finds the scene's cameras for the code: _uiTk2d is the UI's tk2d camera.
/// </summary>
public class CameraLocator : MonoBehaviour
{
    public static CameraLocator instance;

    public tk2dCamera _uiTk2d;

    private void Awake()
    {
        instance = this;
    }
}
