/*
 * Dims a card border and brings it back. Awake records each part's renderer colour. Fade disables
 * each part's animator and paints the renderer a faded grey. Restore puts the recorded colour back
 * and re-enables the animators.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class ThemeSelectorCardBorder : MonoBehaviour
{
    [Serializable]
    public class BorderPart
    {
        public SpriteRenderer _renderer;
        public Animator _animator;
        /// <summary>
        /// Set in Awake from the renderer and hidden in the inspector, so the editor cannot
        /// overwrite it.
        /// </summary>
        [HideInInspector] public Color _color;
        [HideInInspector] public bool _hasColorStored = false;

    }

    public BorderPart[] _parts;

    /// <summary>
    /// A grey of 98/255 (about 0.38) per channel, with alpha 136/255 (about 0.53).
    /// </summary>
    public Color _fadedColor = new Color((float)98 / 255,
                                         (float)98 / 255,
                                         (float)98 / 255,
                                         (float)136 / 255);

    void Awake()
    {
        foreach (BorderPart part in _parts)
        {
            if (part._renderer != null)
            {
                part._color = part._renderer.color;
                part._hasColorStored = true;
            }
        }
    }

    public void Fade()
    {
        foreach (BorderPart part in _parts)
        {
            if (part._animator != null)
            {
                part._animator.enabled = false;
            }

            if (part._renderer != null)
            {
                part._renderer.color = _fadedColor;
            }
        }
    }

    public void Restore()
    {
        foreach (BorderPart part in _parts)
        {
            // A part whose colour was never recorded, because it had no renderer at Awake, keeps
            // the faded colour.
            if (part._renderer != null && part._hasColorStored)
            {
                part._renderer.color = part._color;
            }

            if (part._animator != null)
            {
                part._animator.enabled = true;
            }
        }
    }
}
