using UnityEngine;

/// <summary>
/// Brain's settings as its prefab holds them.
/// </summary>
public class BrainPrefab : MonoBehaviour
{
    public PlatformResolutionPlatform _platformResolution = PlatformResolutionPlatform.AutoDetect;
}
