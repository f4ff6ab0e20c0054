using UnityEngine;

/// <summary>
/// Helpers for UI objects.
/// </summary>
public static class UITools
{
    /// <summary>
    /// Puts the object and everything under it on the layer.
    /// </summary>
    public static void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;
        foreach (Transform child in go.transform)
        {
            SetLayer(child.gameObject, layer);
        }
    }
}
