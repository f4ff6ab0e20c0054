using UnityEngine;

/// <summary>
/// Marks the middle tile as the current centered tile when it passes through the trigger
/// </summary>
public class MiddleTileTrigger: MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D other)
    {
        UITileNew t = other.GetComponent<UITileNew>();

        if (t != null)
        {
            // The tile's sibling index is used as an index into the lobby's tile list, so it has
            // to match that list's order, promo tile included.
            UILobby.instance._currentCenteredTheme = t._siblingIndex;
        }
    }
}
