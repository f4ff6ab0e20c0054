using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// One tile of the tiled lobby: a theme's card, or the promo tile. Its collider meets the lobby's
/// loading and middle triggers as the grid scrolls.
/// </summary>
[RequireComponent(typeof(BoxCollider2D))]
public class UITileNew : MonoBehaviour, IPointerClickHandler
{
    public SlotMachineLobbyConfig _theme;
    public bool _isPromo;
    public bool _addToQueue;

    /// <summary>
    /// The tile's index in the lobby's tile list, promo tile included.
    /// </summary>
    public int _siblingIndex;

    private int _themeIndex;
    private bool _artLoaded;
    private GameObject _promoArt;

    public void SetTileInitial(SlotMachineLobbyConfig theme, int index)
    {
        _theme = theme;
        _isPromo = false;
        _themeIndex = index;
        _siblingIndex = index;
        gameObject.name = theme._id;

        // the promo tile goes in front of the themes, which moves every theme tile up by one
        UILobby.instance.OnPromoTileAddedOrRemoved += UpdateSiblingIndex;
    }

    void OnDestroy()
    {
        if (!_isPromo && UILobby.instance != null)
        {
            UILobby.instance.OnPromoTileAddedOrRemoved -= UpdateSiblingIndex;
        }
    }

    private void UpdateSiblingIndex()
    {
        _siblingIndex = _themeIndex + (UILobby.instance._promoTile != null ? 1 : 0);
    }

    public void SetPromoTileArt(string name, int index)
    {
        _isPromo = true;
        _siblingIndex = index;
        gameObject.name = name;
        // the promo art itself is the lobby job's (issue 8)
    }

    /// <summary>
    /// Shows the prefab at the middle of the tile, in place of any earlier one.
    /// </summary>
    public void ReplacePromoTileArt(GameObject prefab)
    {
        if (_promoArt != null)
        {
            Destroy(_promoArt);
        }

        _promoArt = Instantiate(prefab);
        _promoArt.transform.SetParent(transform, false);
        _promoArt.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// True when the tile lies wholly outside the visible width around the screen middle.
    /// </summary>
    public bool IsTileOffScreen()
    {
        float halfScreen = Brain._screenWidth / 2f;
        float halfTile = UILobby.instance._tilesGrid.cellSize.x / 2f;
        float middle = Brain.GetMiddleScreenPosition().x;
        float x = transform.position.x;
        return x + halfTile < middle - halfScreen || x - halfTile > middle + halfScreen;
    }

    public void SetUpForSlideIn()
    {
        // the slide-in is the lobby job's (issue 8)
    }

    public void SlideIn(float time, bool isLast = false)
    {
        // the slide-in is the lobby job's (issue 8)
    }

    public void SetThemeTileArt()
    {
        _addToQueue = false;
        if (_artLoaded)
        {
            return;
        }

        // making the card art from the theme is the lobby job's (issue 8)
        _artLoaded = true;
        UILobby.instance._tilesLoaded++;
    }

    public void ClearTile(bool hiding)
    {
        _addToQueue = false;
        if (!_artLoaded)
        {
            return;
        }

        // removing the card art is the lobby job's (issue 8)
        _artLoaded = false;
        UILobby.instance._tilesLoaded--;
    }

    public void ResetLockedStatus()
    {
        // the lock from the save's unlocked themes is the lobby job's (issue 8)
    }

    public void ResetTag()
    {
        // showing the theme's tags is the lobby job's (issue 8)
    }

    /// <summary>
    /// A tap on the tile; UILobby passes null once it has centred a tile it was told to play.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (_isPromo || _theme == null || UILobby.instance._locked)
        {
            return;
        }

        // starting the machine, or saying why it is locked, is the lobby job's (issue 8)
        FC.Debug.Log("UITileNew: clicked theme " + _theme._id);
    }
}
