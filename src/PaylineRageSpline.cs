/*
 * Draws a winning payline as a spline outline and moves a particle effect along the line, one
 * segment at a time. Awake clones the spline prefab under this object and registers this component
 * as PaylineController.instance. ShowInARowMatchPayline sets the outline colour, activates the
 * spline and starts AnimatePaylineShowCor. That coroutine spawns an effect at the payline's first
 * point and chains AddControlPoint coroutines, each lerping the effect from one payline position
 * to the next. The effect is destroyed after a trail delay, and HidePayline destroys any effects
 * still listed in _paylineParticles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class PaylineRageSpline : PaylineController
{
    public RageSpline _paylineRageSplinePrefab;
    public SymbolHighlightRageSpline _symbolHighlightPrefab;
    public RageSpline _rageSpline;
    /// <summary>
    /// The same spline as _rageSpline, through its interface; the color property reads and writes
    /// the outline through it.
    /// </summary>
    private IRageSpline _rs;
    /// <summary>
    /// Toggled by ShowPayline and HidePayline; this object itself stays active.
    /// </summary>
    private GameObject _splineGo;

    public PaylineFx _paylineParticlesPrefab;
    public float _smoothLineTuningValue = 30f;
    /// <summary>
    /// Scale applied to r, g and b (not alpha) for the second outline colour; at .5 pure red
    /// (1,0,0) gives (0.5,0,0).
    /// </summary>
    public float _darkColorTuningValue = .5f;
    /// <summary>
    /// SetupSymbolHighlightSprites trims the highlight list to this many.
    /// </summary>
    private int NUM_HIGHLIGHTS = 5;
    /// <summary>
    /// MoveParticlesTo forces every effect position to this z; the payline points themselves lie at
    /// z 0.
    /// </summary>
    public float _paylineParticlesZ = 210;
    /// <summary>
    /// The show coroutine waits this long plus 0.2 s (0.85 s by default) before destroying the
    /// effect, so its trail can fade.
    /// </summary>
    float _paylineParticlesTrailLifetime = .65f;

    /// <summary>
    /// Every live effect, so HidePayline can destroy those whose animation is still running.
    /// </summary>
    List<GameObject> _paylineParticles = new List<GameObject>();

    protected override void Awake()
    {
        base.Awake();
        // A disabled component neither becomes the shared instance nor builds its spline.
        if (enabled)
        {
            PaylineController.instance = this;

            _rageSpline = (RageSpline)Instantiate(_paylineRageSplinePrefab);
            _rageSpline.transform.parent = transform;
            // Keeps the prefab's local x and y but puts the clone at local z 36.
            var pos = _paylineRageSplinePrefab.transform.localPosition;
            pos.z = 36f;
            _rageSpline.transform.localPosition = pos;

            _rs = _rageSpline;
            _splineGo = _rageSpline.gameObject;

            _originalZ = _t.localPosition.z;
        }
    }

    void Start()
    {
        // Hides the whole object once Awake has run.
        gameObject.SetActive(false);
    }

    public Color color
    {
        get
        {
            return _rs.GetOutlineColor1();
        }
        set
        {
            _rs.SetOutlineColor1(value);
            // Colour is a struct, so this copy can be darkened without touching the first outline
            // colour.
            var darkColor = value;
            darkColor.r *= _darkColorTuningValue;
            darkColor.g *= _darkColorTuningValue;
            darkColor.b *= _darkColorTuningValue;
            _rs.SetOutlineColor2(darkColor);
        }
    }

    protected override void ShowInARowMatchPayline(PaylineSymbolPositions payline, bool firstItem, int index)
    {
        // When a line is already on screen, the previous colour is kept in _lastColor before
        // switching, and the change is flagged as animated.
        if (_isPaylineShown)
        {
            _animatingVertChange = true;
            _lastColor = color;
            color = _targetColor;
        }
        else
        {
            color = _targetColor;
        }
        ShowPayline();
        StartCoroutine(AnimatePaylineShowCor(payline, firstItem));
    }

    public override void SetupSymbolHighlightSprites()
    {
        base.SetupSymbolHighlightSprites();

        // Trims extras: with 8 highlights, indices 5 to 7 are destroyed and then RemoveRange(5, 3)
        // drops their slots.
        if (_symbolHighlights.Count > NUM_HIGHLIGHTS)
        {
            for (int i = NUM_HIGHLIGHTS; i < _symbolHighlights.Count; ++i)
            {
                Destroy(_symbolHighlights[i].gameObject);
                _symbolHighlights[i] = null;
            }
            _symbolHighlights.RemoveRange(NUM_HIGHLIGHTS, _symbolHighlights.Count - NUM_HIGHLIGHTS);
        }
    }

    void ShowPaylineImmediately(PaylineSymbolPositions payline)
    {

    }

    IEnumerator AnimatePaylineShowCor(PaylineSymbolPositions payline, bool firstItem)
    {
        // In 1024-ways themes the particle run starts at once; otherwise it waits 0.1 s.
        if (!SlotMachine.instance._themeConfig._use1024Paylines)
            yield return new WaitForSeconds(.1f);
        var fx = CreateParticles(payline._positions[0]);
        // Listed before the chain starts so HidePayline can destroy the effect mid-animation.
        _paylineParticles.Add(fx.gameObject);
        // Each call is awaited, so segments play in order; segment idx runs from positions[idx-1]
        // to positions[idx]. AddControlPoint stops at once when idx-1 is past the array.
        yield return StartCoroutine(AddControlPoint(payline, 1, firstItem, fx));
        yield return StartCoroutine(AddControlPoint(payline, 2, firstItem, fx));
        yield return StartCoroutine(AddControlPoint(payline, 3, firstItem, fx));
        yield return StartCoroutine(AddControlPoint(payline, 4, firstItem, fx));
        yield return StartCoroutine(AddControlPoint(payline, 5, firstItem, fx));
        yield return StartCoroutine(AddControlPoint(payline, 6, firstItem, fx));

        foreach (var highlight in _symbolHighlights)
        {
            if (highlight != null && highlight.enabled)
            {
                highlight.FlashColor();
            }
        }
        
        yield return new WaitForSeconds(_paylineParticlesTrailLifetime + .2f);
        // DestroyParticles also drops the effect from _paylineParticles.
        DestroyParticles(fx);
    }

    IEnumerator AddControlPoint(PaylineSymbolPositions payline, int idx, bool firstItem, PaylineFx fx)
    {
        var outEnd = new Vector3(_smoothLineTuningValue, 0, 0);
        var inEnd = new Vector3(-_smoothLineTuningValue, 0, 0);

        float elapsed = 0f;
        // Middle segments take half the change time, and the first and the _NUM_REELS+1 segments
        // take a quarter; at 0.4 s that is 0.2 s and 0.1 s.
        float total = _PAYLINE_CHANGE_ANIMATION_TIME * 0.5f;

        if (idx == 1 || idx == _NUM_REELS + 1)
        {
            total *= 0.5f;
            if (idx == 1)
            {
                outEnd.x = _smoothLineTuningValue * 0.16f;
            }
            else
            {
                inEnd.x = -_smoothLineTuningValue * 0.16f;
            }
        }
        if (idx > 1 && idx < _NUM_REELS && idx + 1 < payline._positions.Length)
        {
            if (payline._positions[idx - 1].y > payline._positions[idx].y && 
                payline._positions[idx + 1].y < payline._positions[idx].y)
            {
                inEnd = Vector3.zero;
            }
            else if (payline._positions[idx - 1].y < payline._positions[idx].y &&
                payline._positions[idx + 1].y > payline._positions[idx].y)
            {
                inEnd = Vector3.zero;
            }
        }
        if (idx - 1 > 1 && idx - 1 < _NUM_REELS && idx < payline._positions.Length)
        {
            if (payline._positions[idx - 2].y > payline._positions[idx - 1].y &&
                payline._positions[idx].y < payline._positions[idx - 1].y)
            {
                outEnd = Vector3.zero;
            }
            else if (payline._positions[idx - 2].y < payline._positions[idx - 1].y &&
                payline._positions[idx].y > payline._positions[idx - 1].y)
            {
                outEnd = Vector3.zero;
            }
        }

        while (true)
        {
            // t can exceed 1 on the last frame; Vector3.Lerp clamps it, so the effect lands
            // exactly on toPosition.
            var t = elapsed / total;

            if (idx - 1 >= payline._positions.Length)
                break;
            var fromPosition = payline._positions[idx - 1];

            Vector3 toPosition;
            // Past the last payline point, or on the extra _NUM_REELS+2 leg, the effect heads for
            // the FrenzyBar fill position when a bar exists, otherwise it stays put.
            if (idx != (_NUM_REELS + 2) && idx < payline._positions.Length)
            {
                toPosition = payline._positions[idx];
            }
            else
            {
                if (FrenzyBar.instance != null)
                {
                    var frenzyPos = FrenzyBar.instance.FillPosition();
                    toPosition = frenzyPos;
                }
                else
                {
                    toPosition = fromPosition;
                }
            }
            // With 5 reels and 5 symbols (7 points), idx 6 ends 22 units right of positions[6];
            // with firstItem, idx 7 then runs from positions[6] to the FrenzyBar.
            if (idx == (_NUM_REELS + 1))
            {
                toPosition.x += 22 + 0;
            }
            var pointPosition = Vector3.Lerp(fromPosition, toPosition, t);

            MoveParticlesTo(fx, pointPosition);

            // Checked after moving, so the final frame places the effect at the segment's end.
            if (elapsed >= total)
            {
                // Only the segment that ends the run stops the emitter: the FrenzyBar leg for the
                // first item, otherwise the _NUM_REELS+1 segment.
                var finalPoint = firstItem ? (_NUM_REELS + 2) : (_NUM_REELS + 1);
                if (idx == finalPoint)
                {
                    StopParticles(fx);
                }
                break;
            }

            elapsed += Time.deltaTime;
            // Waits one frame.
            yield return 1;
        }
        // Only the first item gets the extra leg toward the FrenzyBar.
        if (idx == (_NUM_REELS + 1) && firstItem)
        {
            yield return StartCoroutine(AddControlPoint(payline, _NUM_REELS + 2, firstItem, fx));
        }
    }

    protected override void HidePayline()
    {
        base.HidePayline();
        _splineGo.SetActive(false);

        DestroyAllParticles();
    }

    protected override void ShowPayline()
    {
        _splineGo.SetActive(true);
    }

    protected override void CreateHighlight()
    {
        // Taken before Add, so the first highlight is named "symbol highlight 0".
        var idx = _symbolHighlights.Count;
        var highlight = (SymbolHighlightRageSpline)Instantiate(_symbolHighlightPrefab);
        _symbolHighlights.Add(highlight);
        highlight.transform.parent = _t;
        highlight.transform.localPosition = _symbolHighlightPrefab.transform.localPosition;
        highlight.name = "symbol highlight " + idx;
        highlight._effectSprite.SetUv2 = true;
        highlight._effectMat = _symbolHighlightMat;
        // Every highlight shares _symbolHighlightMat through sharedMaterial, so a change to that
        // material shows on all of them.
        highlight._effectSprite.GetComponent<Renderer>().sharedMaterial = _symbolHighlightMat;
    }

    PaylineFx CreateParticles(Vector3 position)
    {
        if (_paylineParticlesPrefab != null)
        {
            var fx = (PaylineFx)Instantiate(_paylineParticlesPrefab);
            if (fx != null)
            {
                fx._t.position = position;
                // While paylines are already shown, the effect is simplified instead of played.
                if (_arePaylinesShown)
                {
                    fx.Simplify();
                }
                else
                {
                    fx._fx.Play();
                }
                return fx;
            }
            else
            {
                FC.Debug.LogError("Payline fx is NULL");
            }
        }
        else
        {
            FC.Debug.LogError("Payline fx prefab is NULL");
        }
        // Null is returned only after logging which part was missing.
        return null;
    }

    void DestroyAllParticles()
    {
        foreach (var fx in _paylineParticles)
        {
            Destroy(fx);
        }

        _paylineParticles.Clear();
    }

    void DestroyParticles(PaylineFx fx)
    {
        if (fx != null)
        {
            // Removed from the list before being destroyed, so DestroyAllParticles won't destroy
            // it a second time.
            _paylineParticles.Remove(fx.gameObject);
            Destroy(fx.gameObject);
        }
    }

    void StopParticles(PaylineFx fx)
    {
        if (fx == null)
            return;
        if (fx._fx != null)
        {
            fx._fx.Stop();
        }
    }

    void MoveParticlesTo(PaylineFx fx, Vector3 newPosition)
    {
        if (fx == null)
            return;
        newPosition.z = _paylineParticlesZ;
        fx._t.position = newPosition;
    }
}
