/*
 * Shows a prize value as short-notation text and animates the prize sprite's color with DOTween
 * tweens. _prize must be set before Start runs, because Start writes it into the text once.
 * FadeToNormalColor's completion callback shows the text, fades it in and turns on the idle effect
 * after a random delay.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class LightsSelectionPrize : MonoBehaviour
{
    public SpriteRenderer _prizeSprite;
    public ParticleSystem _selectedGlow;
    public Color _primaryRayColor;
    public Color _secondaryRayColor;
    public TextMeshPro _prizeText;
    public GameObject _vfxBehindText;
    public GameObject _vfxIdle;

    [HideInInspector] 
    public float _prize;

    void Start()
    {
        _prizeText.text = HelperMethods.ConvertToShortNumberNotation(_prize);
        _selectedGlow.gameObject.SetActive(false);
    }

    public Tweener TweenAlpha(float animTime)
    {
        // From() runs the tween from alpha 0 back to the sprite's current alpha, so the sprite
        // fades in.
        return DOTween.ToAlpha(() => _prizeSprite.color, x => _prizeSprite.color = x, 0f, animTime).From();        
    }

    public Tweener FadeToNormalColor(float animTime)
    {
        return DOTween.To(() => _prizeSprite.color, x => _prizeSprite.color = x, Color.black, animTime).SetEase(Ease.InCubic)
            .OnComplete(() =>
            {
                _prizeText.gameObject.SetActive(true);
                DOTween.ToAlpha(() => _prizeText.color, x => _prizeText.color = x, 0f, .5f).From();
                StartCoroutine(DelayVfxActivation());
            });
    }

    IEnumerator DelayVfxActivation()
    {
        // The random 0.1–0.5 second wait makes the idle effect start at varying times.
        float rand = Random.Range(0.1f, 0.5f);
        yield return new WaitForSeconds(rand);
        _vfxIdle.SetActive(true);
    }

    /// <summary>
    /// Sets the faded-in end state at once, without any tweens.
    /// </summary>
    public void SetPrizeForSpin()
    {
        _vfxIdle.gameObject.SetActive(true);
        _prizeText.gameObject.SetActive(true);
        _prizeSprite.color = Color.black;
    }

    public void PlaySelectedEffects(float speed)
    {
        // Each half takes speed / 2, so a speed of 1 gives 0.5 seconds to white, then 0.5 seconds
        // back to black.
        DOTween.To(() => _prizeSprite.color, x => _prizeSprite.color = x, Color.white, speed / 2).SetEase(Ease.InQuint).OnComplete(() =>
        {
            DOTween.To(() => _prizeSprite.color, x => _prizeSprite.color = x, Color.black, speed / 2).SetEase(Ease.InQuint);
        });
    }
}
