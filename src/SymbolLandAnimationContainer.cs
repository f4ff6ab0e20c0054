/*
 * Hands its inspector-set landing animation entries to the SymbolLandAnimation singleton on Awake;
 * that singleton must already have run its own Awake, or only an error is logged.
 */
using UnityEngine;
using System.Collections.Generic;

public class SymbolLandAnimationContainer : MonoBehaviour
{
    public List<SymbolLandAnimation.AnimationEntry> _animations = new List<SymbolLandAnimation.AnimationEntry>();

    private void Awake()
    {
        if (SymbolLandAnimation.instance != null)
        {
            SymbolLandAnimation.instance.NewDataLoaded(_animations);
        }
        else
        {
            FC.Debug.LogError("SymbolLandAnimation not created.");
        }
    }
}
