/*
 * Shows a loading overlay around a chosen theme card and tracks loading progress on it.
 * PlayAnimation runs Setup once, which pins the card on _cardTargetPosition, raises its renderers'
 * sort order and fills the overlay's images and texts from the card's ThemeSelectorCardExtraData.
 * Each frame, Update then mirrors SlotMachine._loadingProgress into one or two progress bars.
 * OnMachineLoad slides the side panels outward with tweens tagged with this component, and the
 * left tween keeps the card on the target while it runs. StopAnimation kills those tweens, returns
 * the card to the position Setup saved and destroys the overlay. Setup must have run first,
 * because StopAnimation reads the card transform that Setup stores.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ClassicLoadingAnimation : ThemeSelectorAnimation
{
    public Transform _root;
    public Canvas _canvas;
    public ProgressBarControlBase _leftProgressBar;
    public ProgressBarControlBase _rightProgressBar;

    public Image _titleImage;
    public Image _iconImage;
    public TextBoxProxy _descriptionText;

    public Image _iconImage2;
    public TextBoxProxy _descriptionText2;

    public Transform _cardTargetPosition;

    public Transform _leftSide;
    public Transform _rightSide;

    public Image _colorBorder;
    public Image[] _corners;
    public Image[] _bgsideFade;

    public Image _bg;
    Vector3 _cardOriginalPosition;

    private bool _isSetup;
    private GameObject _newRoot;
    private Transform _cardTransform;

    void Awake()
    {
        // With one bar, the raw 0..1 progress is shown directly. With two bars, each covers half
        // of a 0..100 scale, so the left bar fills first and the right bar continues from there.
        if (_rightProgressBar == null)
        {
            _leftProgressBar.SetValueRange(0, 1);
        }
        else
        {
            _leftProgressBar.SetValueRange(0, 50);
            _rightProgressBar.SetValueRange(0, 50);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Polls the shared static progress every frame, so the bars follow it without any event
        // wiring.
        SyncView(SlotMachine._loadingProgress);
    }

    private void SyncView(float progress)
    {
        if (_rightProgressBar == null)
        {
            _leftProgressBar.SetValue(progress, false);
        }
        else
        {
            // Example with progress 0.7: it becomes 70, the left bar gets min(50, 70) = 50 and is
            // full, and the right bar gets max(0, 20) = 20. At 0.3 the left bar gets 30 and the
            // right bar gets 0.
            progress *= 100;
            _leftProgressBar.SetValue(Mathf.Min(50, progress), false);
            _rightProgressBar.SetValue(Mathf.Max(0, progress - 50), false);
        }
    }

    public override void PlayAnimation(Transform card)
    {
        Setup(card);

        // The bars start empty here; the next Update overwrites them with the current shared
        // progress.
        SyncView(0);
    }

    public override void StopAnimation()
    {
        if (_leftSide != null)
        {
            UiManager.instance.SetBlackStatus(false, true, 0.3f, 0f);
        }

        // Puts the card back where Setup found it before this overlay destroys itself; the side
        // tweens stop here so they no longer pin the card or move the destroyed sides.
        DOTween.Kill(this);
        _cardTransform.position = _cardOriginalPosition;

        Destroy(gameObject);
    }

    public override void OnMachineLoad()
    {
        // Both side panels use the same 1.5-second slide.
        float spinDuration = 1.5f;
        if (_leftSide != null)
        {            
            // The left panel slides to local x = -1000. On each tween step the card's world
            // position is rewritten to the target point. SetTarget(this) tags both tweens so that
            // DOTween.Kill(this) in StopAnimation can find and stop them.
            DOTween
                .To(() => _leftSide.localPosition, x => _leftSide.localPosition = x, new Vector3(-1000, 0, 0), spinDuration)
                .OnUpdate(() =>
                          {
                              if (_cardTransform != null)
                              {
                                  _cardTransform.position = _cardTargetPosition.position;
                              }
                          })
                .SetTarget(this);
        }

        if (_rightSide != null)
        {            
            DOTween
                .To(() => _rightSide.localPosition, x => _rightSide.localPosition = x, new Vector3(1000, 0, 0), spinDuration)
                .SetTarget(this);
        }
    }

    private void Setup(Transform card)
    {
        // Because Setup runs only once, a repeated PlayAnimation cannot overwrite the saved
        // original position with the target position.
        if (_isSetup)
        {
            return;
        }

        _isSetup = true;

        // The original position is recorded before the card is moved, so StopAnimation can restore
        // it.
        _cardOriginalPosition = card.position;
        card.position = _cardTargetPosition.position;
        _cardTransform = card;

        SetSortingLayer(card.gameObject);
        // The card's renderers get sortingOrder 5, and this canvas is made to use its own sorting
        // order instead of its parent's.
        _canvas.overrideSorting = true;

        // The extra data is searched for among the card's children and may be absent; SetView
        // handles null by clearing the overlay.
        var extraData = card.GetComponentInChildren<ThemeSelectorCardExtraData>();
        SetView(extraData);
    }

    private void SetView(ThemeSelectorCardExtraData data)
    {
        // Without extra data, only the description, title and icon are cleared or hidden; the
        // second icon and text, background, corners and fades keep whatever they showed before.
        if (data == null)
        {
            if (_descriptionText != null)
            {
                _descriptionText.text = string.Empty;
            }

            if (_titleImage != null)
            {
                _titleImage.color = new Color(1,1,1,0);
            }

            if (_iconImage != null)
            {
                _iconImage.color = new Color(1, 1, 1, 0);
            }

            return;
        }

        if (_descriptionText != null)
        {
            _descriptionText.text = data._description;
        }

        if (_descriptionText2 != null)
        {
            _descriptionText2.text = data._description2;
        }

        ApplySprite(_titleImage, data._title);
        ApplySprite(_iconImage, data._icon, data._iconRotatedInAtlas);
        ApplySprite(_iconImage2, data._icon2, data._icon2RotatedInAtlas);
        ApplySprite(_bg, data._bg);

        // Every corner image gets the same corner sprite, and every side-fade image gets the same
        // fade sprite.
        foreach (var corner in _corners)
        {
            ApplySprite(corner, data._bgCorner);
        }
   
        foreach (var fade in _bgsideFade)
        {
            ApplySprite(fade, data._bgFade);
        }

        _colorBorder.color = data._borderColor;

    }

    private static void SetSortingLayer(GameObject root)
    {
        // Passing true includes inactive children, so renderers switched on later also get the
        // raised order.
        Renderer[] renderers = root.GetComponentsInChildren<Renderer>(true);

        foreach (Renderer renderer in renderers)
        {
            renderer.sortingOrder = 5;
        }
    }

    /// <summary>
    /// A null image is ignored. A null sprite hides the image by setting alpha to 0 and leaves the
    /// old sprite in place. A sprite flagged as rotated in the atlas is turned -90 degrees about z;
    /// otherwise the rotation is reset, so a reused image does not keep an earlier turn.
    /// </summary>
    private void ApplySprite(Image img, Sprite sprite, bool rotatedInAtlas = false)
    {
        if (img != null)
        {
            if (sprite != null)
            {
                img.sprite = sprite;
                img.color = Color.white;

                if (rotatedInAtlas)
                    img.transform.localRotation = Quaternion.Euler(0,0,-90);
                else
                    img.transform.localRotation = Quaternion.identity;
            }
            else
            {
                img.color = new Color(1, 1, 1, 0);
            }
        }
    }
}
