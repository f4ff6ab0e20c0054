/*
 * Loads and clears tile art as UITileNew tiles enter and leave this box collider, and skips promo
 * tiles. With _addToQueue set, an entering tile is only flagged for later loading. With
 * _onlyLoadTiles set, leaving tiles keep their art. Clearing _active stops both.
 */
using UnityEngine;

/// <summary>
/// Tile loading trigger to determine which tiles should be loaded and unloaded at any time
/// </summary>
[RequireComponent(typeof(BoxCollider2D))]
public class TileLoadingTrigger : MonoBehaviour
{
    public bool _addToQueue;
    public bool _active = true;
    public bool _onlyLoadTiles;

    public void SetWidth(float width)
    {
        BoxCollider2D col = GetComponent<BoxCollider2D>();
        // Only the width changes, and it decides how many tiles fit inside the trigger at once.
        col.size = new Vector2(width, col.size.y);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (!_active)
        {
            return;
        }

        UITileNew t = other.GetComponent<UITileNew>();

        if (t != null && !t._isPromo)
        {
            if (_addToQueue)
            {
                t._addToQueue = true;
            }
            else
            {
                t.SetThemeTileArt();
            }
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (!_active)
        {
            return;
        }

        UITileNew t = other.GetComponent<UITileNew>();

        if (t != null && !t._isPromo && !_onlyLoadTiles)
        {
            t.ClearTile(false);
        }
    }
}
