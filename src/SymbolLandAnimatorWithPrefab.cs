/*
 * Swaps the scale pop for a child prefab instance; Stop removes only that child, and no tween
 * sequence or self-destruction is set up.
 */
using UnityEngine;

public class SymbolLandAnimatorWithPrefab : SymbolLandAnimator
{
    public Transform _animPrefab;

    private Transform _animInstance;
    
    protected override void DoAnimate()
    {
        if (_animPrefab != null)
            _animInstance = Utils.InstantiateAsChild(_animPrefab, this.transform);
    }

    public override void Stop()
    {
        if (_animInstance != null)
            Destroy(_animInstance.gameObject);
    }
}
