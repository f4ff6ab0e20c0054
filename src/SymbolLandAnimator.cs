/*
 * Plays a one-shot landing effect as soon as the object wakes: a scale pop on its transform, an
 * optional sprite fade, then self-destruction. Subclasses replace DoAnimate, and Stop and
 * OnDestroy kill the tween sequence so it does not outlive the object.
 */
using UnityEngine;
using Holoville.HOTween;

public class SymbolLandAnimator : MonoBehaviour 
{
    public SpriteRenderer _sprite;

    private Sequence _seq;
    
    [HideInInspector]
	public Transform _t;

    private void Awake()
    {
        _t = transform;

        // Falls back to a SpriteRenderer on the same object; if there is none, the fade step is
        // skipped.
        if (_sprite == null)
        {
            SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
            if (spriteRenderer != null)
                _sprite = spriteRenderer;
        }

        DoAnimate();
    }

    private void OnDestroy()
    {
        if (_seq != null && !_seq.isComplete)
        {
            _seq.Kill();
            _seq = null;
        }
    }

    protected virtual void DoAnimate()
    {
        Animate(_t, _sprite);
    }
    
    private void Animate(Transform t, SpriteRenderer sprite)
    {
        if (t == null)
        {
            return;
        }
        
        t.gameObject.SetActive(true);
        // The sequence waits 0.2 s, stretches from (0,1,0) to (0.4,4,1) over 0.3 s, and settles to
        // unit scale with overshoot over 0.5 s. It then holds through 0.2 s and 0.6 s tweens at
        // unit scale before the fade.
        t.localScale = new Vector3(0f, 1f, 0f);

        _seq = new Sequence(new SequenceParms()
            .OnComplete(delegate() 
            {
                Destroy(gameObject, 0.1f);
            }));

        _seq.Append(HOTween.To(t, 0.3f, new TweenParms().Prop("localScale", new Vector3(0.4f, 4f, 1f)).Ease(EaseType.Linear).Delay(0.2f)));
        _seq.Append(HOTween.To(t, 0.5f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f)).Ease(EaseType.EaseOutBack)));
        _seq.Append(HOTween.To(t, 0.2f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f))));
        _seq.Append(HOTween.To(t, 0.6f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f))));

        if (sprite != null)
        {
            _seq.Append(HOTween.To(sprite, 0.6f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f))));
        }
        
        _seq.Play();
    }

    public virtual void Stop()
    {
        if (_seq != null)
        {
            _seq.Kill();
            _seq = null;
        }
    }
}
