using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The view of one reel: its symbols, in list order and from top to bottom.
/// </summary>
public class SlotReelDistance : MonoBehaviour
{
	public int _reelId;
	public Transform _t;
	// True while this reel spins on in suspense.
	public bool _isSuspense;

	public List<SlotReelSymbol> _symbolsList = new List<SlotReelSymbol>();
	// Hidden rows included: index SlotReelModel.EXTRA_SYMBOLS_TOP is the first visible row.
	public List<SlotReelSymbol> _symbolsFromTopToBottom = new List<SlotReelSymbol>();

	// Raised with the reel id, the symbol and its new sprite when a symbol cycles round.
	public event Action<int, SlotReelSymbol, SymbolSpriteData> OnCycleSymbol;

	void Awake()
	{
		_t = transform;
	}
}
