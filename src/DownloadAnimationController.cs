/*
 * Draws a download-progress graphic from the base class's 0..100 progress value: two water layers
 * scale up, an edge rises and stretches, and AnimateOnUnlock plays an entrance tween on the
 * keyhole. Awake records the starting edge height and the full water scales, so it must run before
 * progress is first set.
 */
using UnityEngine;
using Holoville.HOTween;

public class DownloadAnimationController : DownloadAnimationControllerBase
{
    public Transform _keyHole;
    public Transform _edge;
    public Transform _water1;
    public Transform _water2;
    public Transform _shadow;

    private float _maxWater1ScaleY;
    private Vector3 _water2Scale;

    private float _startEdgeY;

    public float edgeShiftMultiplier = 1.68f;

    // Use this for initialization
    void Awake()
    {
        _startEdgeY = _edge.localPosition.y;
        _maxWater1ScaleY = _water1.localScale.y;
        _water2Scale = _water2.localScale;
    }

    public override void SyncView()
    {
        if (GameSettings.instance._isSlotsVacation)
        {
            // In vacation mode only the first water layer fills, linearly over 0..100, and the
            // second layer's scale is left as it is.
            _water1.localScale = new Vector3(1, progress / 100 * _maxWater1ScaleY, 1);
        }
        else
        {
            // Otherwise the first layer fills over 0..70 and the second over 70..100. For example,
            // at progress 85 the first layer is full and the second is at (85 - 70) / 30 = half of
            // its original height.
            if (progress < 70)
            {
                _water1.localScale = new Vector3(1, progress / 70 * _maxWater1ScaleY, 1);
                _water2.localScale = new Vector3(_water2Scale.x, 0, 1);
            }
            else
            {
                _water1.localScale = new Vector3(1, _maxWater1ScaleY, 1);
                _water2.localScale = new Vector3(_water2Scale.x, (progress - 70) / 30 * _water2Scale.y, 1);
            }
        }

        // The edge rises in proportion to progress: at 50 with the default multiplier of 1.68, it
        // sits 84 units above its start.
        float shift = progress * edgeShiftMultiplier;
        _edge.localPosition = new Vector3(_edge.localPosition.x, _startEdgeY + shift, _edge.localPosition.z);

        // The edge widens from 1 to 1.5 over 70..85, then narrows back to 1 over 85..100.
        if (progress < 70)
        {
            _edge.localScale = new Vector3(1, 1, 1);
        }
        else if (progress >= 70 && progress < 85)
        {
            _edge.localScale = new Vector3(1 + (progress - 70) / 30, 1, 1);
        }
        else if (progress >= 85 && progress <= 100)
        {
            _edge.localScale = new Vector3(1.5f - (progress - 85) / 15 * 0.5f, 1, 1);
        }
    }

    public override void AnimateOnUnlock()
    {
        AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._unlockLockSpin);

        // The keyhole is reset to its rest pose first. HOTween.From then animates it over 0.7
        // seconds from world (512, 384), scale 2 and a 90-degree turn back to that pose.
        _keyHole.localPosition = Vector3.zero;
        _keyHole.localRotation = Quaternion.identity;
        _keyHole.localScale = Vector3.one;
        HOTween.From(_keyHole, 0.7f, new TweenParms()
                     .Prop("position", new Vector3(512, 384, _keyHole.position.z))
                     .Prop("localScale", new Vector3(2,2,2))
                     .Prop("localRotation", Quaternion.Euler(0, 0, 90)));
    }

    public override void ShowError(string title)
    {
    }

    public override void OnHide()
    {
    }
}
