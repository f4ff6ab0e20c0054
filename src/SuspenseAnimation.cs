/*
 * Shows a suspense effect on the next reel while the reels stop one by one. One slot per reel
 * holds the effect instance. Each reel stop destroys its own effect and spawns one on the
 * following reel if that reel is flagged for suspense, and the end of all stops clears every slot.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using FC;

public class SuspenseAnimation : MonoBehaviour
{
    public Transform _fxSuspensePrefab;
    
    private List<Transform> _animations;
    
    private SlotMachine _slotMachine;

    private void Start()
    {
        _slotMachine = SlotMachine.instance;
        
        _animations = new List<Transform>();
        // Filled with nulls so that reel ids can index it directly.
        for (int i = 0; i < _slotMachine._reels.Count; i++)
            _animations.Add(null);

        _slotMachine.OnReelStop += OnReelStop;
        _slotMachine.OnReelsStopped += OnReelsStopped;
    }

    private void OnDestroy()
    {
        _slotMachine.OnReelStop -= OnReelStop;
        _slotMachine.OnReelsStopped -= OnReelsStopped;

        foreach (Transform t in _animations)
        {
            if (t != null)
                Destroy(t.gameObject);
        }
    }
    
    private void OnReelStop(int reelId)
    {
        if (_animations[reelId] != null)
        {
            Destroy(_animations[reelId].gameObject);
            _animations[reelId] = null;
        }
        
        // The last reel has no following reel to flag.
        if (reelId != _slotMachine._reels.Count - 1)
        {
            var nextReel = _slotMachine._reels[reelId + 1];
            if (nextReel._isSuspense)
                CreateReelsSuspense(nextReel);
        }
    }
    
    private void OnReelsStopped()
    {
        for (int i = 0; i < _animations.Count; i++)
        {
            if (_animations[i] != null)
                Destroy(_animations[i].gameObject);
            _animations[i] = null;
        }
    }

    private void OnReelSuspense(int reelId)
    {
    }

    private void CreateReelsSuspense(SlotReelDistance reel)
    {
        if (_fxSuspensePrefab != null)
        {
            Transform t = Transform.Instantiate(_fxSuspensePrefab);
            t.name += " " + reel._reelId;
            t.parent = transform;
            t.position = reel._t.position;
            // Indexed by the reel's own id, which must fall within the list sized from the reel
            // count in Start.
            _animations[reel._reelId] = t;
        }
    }
}
