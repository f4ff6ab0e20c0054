/*
 * Spawns a landing animation on visible symbols that match configured entries as each reel stops,
 * and can hold the game flow until the blocking ones finish. Entries come from NewDataLoaded, or
 * from _defaultAnimations when the machine loads with none. Animator instances are tracked so that
 * the first reel's stop, a spin reset or a symbol recycle can remove them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class SymbolLandAnimation : MonoBehaviour
{
    [System.Serializable]
    public class AnimationEntry
    {
        public SymbolValue _symbolValue;
        public SymbolLandAnimator _animation;
        public bool _blocking;
        public float _blockingDelay;
    }
    
    public List<AnimationEntry> _defaultAnimations;

    /// <summary>
    /// Optional veto per (reel, row); returning false skips the animation at that cell.
    /// </summary>
    public System.Func<int, int, bool> ShouldPlayAnimationForSymbol;

    public System.Action<SymbolLandAnimator, SlotReelSymbol> OnAnimationCreated;

    /// <summary>
    /// Set when any blocking entry spawned this spin, and reset when reel 0 stops.
    /// </summary>
    private bool _blockFlowThisSpin;

	public static SymbolLandAnimation instance;
	
	private List<AnimationEntry> _animations = new List<AnimationEntry>();
	private List<SymbolLandAnimator> _instances = new List<SymbolLandAnimator>();
	
	private SlotMachine _slotMachine;
	
	private void Awake()
	{
		instance = this;
		
		_slotMachine = SlotMachine.instance;
		_slotMachine.OnLoad += OnLoad;
        _slotMachine.OnResetForSpin += OnResetForSpin;
		_slotMachine.OnReelStopLate += OnReelStopLate;
        _slotMachine.OnReelsStopBlocking += OnReelsStopBlocking;
        _slotMachine.OnBeforeDisable += OnDisable;

        foreach (var reel in _slotMachine._reels)
            reel.OnCycleSymbol += OnCycleSymbol;
    }

    private void OnDisable()
    {
        _animations.Clear();
    }

    private void RemoveAnimations()
    {
        foreach (var symbol in _instances)
        {
            if (symbol != null)
                Destroy(symbol.gameObject);
        }
        _instances.Clear();
    }

    public void NewDataLoaded(List<AnimationEntry> animations)
    {
        _animations.Clear();
		foreach (AnimationEntry aEntry in animations)
			_animations.Add(aEntry);
    }
	
	private void OnLoad()
	{
        // Defaults apply only if no container loaded entries first, since OnDisable is what
        // empties the list.
        if (_animations.Count == 0)
        {
            foreach (AnimationEntry aEntry in _defaultAnimations)
                _animations.Add(aEntry);
        }
	}

    /// <summary>
    /// A recycled symbol object is reused for another symbol, so animators parented to it are
    /// destroyed rather than carried along.
    /// </summary>
    private void OnCycleSymbol(int reelId, SlotReelSymbol symbol, SymbolSpriteData newSprite)
    {
        for (int i = 0; i < _instances.Count; i++)
        {
            if (_instances[i] != null && _instances[i]._t.parent == symbol._t)
                Destroy(_instances[i].gameObject);
        }
    }

    private void OnReelStopLate(int reelId)
	{
        // Reel 0 stopping starts a new spin's set, so the last spin's instances and the blocking
        // flag are dropped.
        if (reelId == 0)
        {
            RemoveAnimations();
            _blockFlowThisSpin = false;
        }
        
        if (_slotMachine._reels == null)
            return;

        var reel = _slotMachine._reels[reelId];
        
		// Entries form the outer loop, so a cell matching two entries gets two animators.
		foreach (AnimationEntry aEntry in _animations)
		{
			for (int j = 0; j < _slotMachine._model._reels[reelId]._numSymbolsVisible; j++)
			{
			    if (_slotMachine._symbolCollectionManager._model._finalBoard[reelId, j]._symbolValue == aEntry._symbolValue)
			    {
			        // Visible row j sits after the extra symbols kept above the window, hence the
			        // offset.
			        SlotReelSymbol symbol = reel._symbolsFromTopToBottom[j + SlotReelModel.EXTRA_SYMBOLS_TOP];

                    if (symbol._wasModifiedDuringExpanding == true)
                        continue;
                    
                    bool dontPlayAnim = false;
                    if (ShouldPlayAnimationForSymbol != null)
                    {
                        dontPlayAnim = !ShouldPlayAnimationForSymbol(reelId, j);
                    }
                    
			        if (!dontPlayAnim)
			        {
			            if (aEntry._blocking)
			                _blockFlowThisSpin = true;
                        
                        SymbolLandAnimator anim = (SymbolLandAnimator)Object.Instantiate(aEntry._animation);
                        anim._t.parent = symbol._t;
                        anim._t.localPosition = Vector3.zero;
                        anim._t.localScale = Vector3.one;
                        
                        _instances.Add(anim);

                        if (OnAnimationCreated != null)
                            OnAnimationCreated(anim, symbol);
                    }
			    }
			}
		}
	}

    /// <summary>
    /// Destroyed animators stay in _instances until reel 0 next stops; the null checks elsewhere
    /// skip them.
    /// </summary>
    private void OnResetForSpin()
    {
        foreach (var anim in _instances)
        {
            if (anim != null)
            {
                anim.Stop();
                GameObject.Destroy(anim.gameObject);
            }
        }
    }

    private IEnumerator OnReelsStopBlocking()
    {
        if (_blockFlowThisSpin)
        {
            // Waits for the largest _blockingDelay among all blocking entries, not only those that
            // fired. Example: delays of 0.5 and 1.2 give a 1.2 s wait. A value of -1 means there
            // is no blocking entry, so there is no wait.
            float maxDelay = -1f;
            
            foreach (AnimationEntry aEntry in _animations)
            {
                if (aEntry._blocking)
                {
                    if (aEntry._blockingDelay > maxDelay)
                        maxDelay = aEntry._blockingDelay;
                }
            }

            if (maxDelay >= 0f)
                yield return new WaitForSeconds(maxDelay);
        }
    }
}
