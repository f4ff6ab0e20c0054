/*
 * Lays out a stack of sprite parts that wrap vertically to draw an endlessly scrolling background.
 * An ApplySkin overload chooses whether the tk2d parts or the SpriteRenderer parts are shown.
 * Enabling the object measures the first part of the chosen set, marks it set up, then restores
 * the scroll position to its start. ScrollBg then moves _pos and places each part by the position
 * taken modulo the sprite height.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Scrolling sprite.
/// </summary>
public class ScrollingSprite : MonoBehaviour
{
    public tk2dSprite _a;
    public tk2dSprite _b;

    [HideInInspector]
    public bool _useSprite;

    public tk2dSprite[] _scrollingParts;
    public SpriteRenderer[] _parts;

    // Scroll type.
    public ScrollDirection _scrollDirection;

    // Sprite width.
    public float _spriteWidth = 0;

    // Sprite height.
    public float _spriteHeight = 0;

    // Target width.
    public float _targetWidth = 0;

    // Target height.
    public float _targetHeight = 0;

    // Scroll speed.
    public float _scrollSpeed = 0f;

    public float _time = 0f;

    public float _pos = 0f;

    public float _startPos { get; private set; }

    public tk2dSpriteCollectionData _collx;
    public int _spriteId;
    public Color _color;

    private bool _setup;

    void Awake()
    {
        // Captures the inspector value of _pos before any scrolling, as the point that re-enabling
        // returns to.
        _startPos = _pos;
    }

    void OnEnable()
    {
        // ScrollBg ignores calls while this is false, since the part size is still unmeasured.
        _setup = false;

        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        StartCoroutine(ShowCor());
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        enabled = false;
    }

    public void Show()
    {
        gameObject.SetActive(true);
        enabled = true;
    }

    private IEnumerator ShowCor()
    {
        Create();
        _setup = true;

        // Resets _pos to _startPos: with _pos 30 and _startPos 10 the argument is -20, ScrollBg
        // negates it to 20, and 30 - 20 leaves 10.
        ScrollBg(-_pos + _startPos);

        yield break;
    }

    public void ApplySkin(tk2dSprite skin)
    {
        _useSprite = false;

        if (skin == null)
        {
            return;
        }

        _collx = skin.Collection;
        _spriteId = skin.spriteId;
        _color = skin.color;

        foreach (tk2dSprite scrollablePart in _scrollingParts)
        {
            scrollablePart.gameObject.SetActive(true);
            Utils.CopyStyleSprite(skin, scrollablePart, false);
        }

        foreach (SpriteRenderer part in _parts)
        {
            part.sprite = null;
            part.gameObject.SetActive(false);
        }
    }

    public void ApplySkin(Sprite sprite)
    {
        _useSprite = true;

        foreach (SpriteRenderer part in _parts)
        {
            part.gameObject.SetActive(true);
            part.sprite = sprite;
        }

        foreach (tk2dSprite spr in _scrollingParts)
        {
            spr.gameObject.SetActive(false);
        }
    }

    /// <summary>
    ///   Setup this instance.
    /// </summary>
    public void Setup()
    {
        // Needs at least one part in the chosen array, and with _useSprite it needs a sprite on
        // it, because only element 0 is measured.
        if (_useSprite)
        {
            _spriteWidth = _parts[0].sprite.rect.width;
            _spriteHeight = _parts[0].sprite.rect.height;
        }
        else
        {
            _spriteWidth = _scrollingParts[0].GetBounds().size.x;
            _spriteHeight = _scrollingParts[0].GetBounds().size.y;
        }
    }

    /// <summary>
    ///   Create this Instance.
    /// </summary>
    public void Create()
    {
        Setup();
    }

    /// <summary>
    ///   Scrolls the background.
    /// </summary>
    public void ScrollBg(float scrollAmount)
    {
        scrollAmount = -scrollAmount;

        if (_setup == false)
        {
            return;
        }

        _pos -= scrollAmount;

        // With height 100 and _pos 250, m is 50, _time is 0.5 and m becomes 100. With _pos -250,
        // the C# remainder is -50, _time is still 0.5 and m becomes 0.
        float m = _pos % _spriteHeight;
        _time = Mathf.Abs(m / _spriteHeight);


        m += _spriteHeight/2f;

        // Horizontal scrolling still updates _pos and _time, but leaves the parts where they are.
        if (_scrollDirection == ScrollDirection.Vertical)
        {
            if (_useSprite)
            {
                for (int i = 0; i < _parts.Length; i++)
                {
                    SpriteRenderer sr = _parts[i];
                    int row = i;
                    // Each row sits one sprite height below the previous one: with _targetHeight
                    // 0, height 100 and m 100, row 0 is at -50 and row 1 at -150.
                    sr.transform.localPosition = new Vector3(0, Mathf.Floor(_targetHeight - row * _spriteHeight - m + _spriteHeight - 50), 0);
                }
            }
            else 
            {
                for (int i = 0; i < _scrollingParts.Length; i++)
                {
                    tk2dSprite sr = _scrollingParts[i];
                    int row = i;
                    sr.transform.localPosition = new Vector3(0, Mathf.Floor(_targetHeight - row * _spriteHeight - m + _spriteHeight - 50), 0);
                }
            }
        }
    }

    public enum ScrollDirection
    {
        Horizontal,
        Vertical
    }
}
