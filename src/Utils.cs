using UnityEngine;

/// <summary>
/// Small helpers for making and styling objects.
/// </summary>
public static class Utils
{
    /// <summary>
    /// Makes a copy of the prefab under the parent, keeping the prefab's local position, rotation
    /// and scale.
    /// </summary>
    public static Transform InstantiateAsChild(Transform prefab, Transform parent)
    {
        Transform t = Object.Instantiate(prefab) as Transform;
        t.SetParent(parent, false);
        return t;
    }

    /// <summary>
    /// Gives dst the sprite and colour of src, and its scale too when asked.
    /// </summary>
    public static void CopyStyleSprite(tk2dSprite src, tk2dSprite dst, bool copyScale)
    {
        dst.SetSprite(src.Collection, src.spriteId);
        dst.color = src.color;
        if (copyScale)
        {
            dst.scale = src.scale;
        }
    }
}
