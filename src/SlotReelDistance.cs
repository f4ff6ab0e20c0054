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

	public SlotReelModel _model;
	// Symbols per second the strip moves down while spinning; 0 when stopped.
	float _speed;
	float _moved;
	// The strip index shown in the first visible row.
	int _position;

	void Awake()
	{
		_t = transform;
	}

	public void StartSpin(float speed)
	{
		_speed = speed;
		_moved = 0f;
	}

	/// <summary>
	/// Stops the reel on the model's stop position and shows it.
	/// </summary>
	public void Stop()
	{
		_speed = 0f;
		_position = _model._stopPosition;
		ShowSymbols();
	}

	/// <summary>
	/// While spinning the strip moves down a symbol at a time; each step a new symbol comes round
	/// at the top.
	/// </summary>
	void Update()
	{
		if (_speed <= 0f)
		{
			return;
		}
		for (_moved += _speed * Time.deltaTime; _moved >= 1f; _moved -= 1f)
		{
			--_position;
			ShowSymbols();
			if (OnCycleSymbol != null)
			{
				SlotReelSymbol top = _symbolsFromTopToBottom[0];
				OnCycleSymbol(_reelId, top, SlotMachine.instance._model._symbolCollectionManagerModel.GetSpriteData(top._symbolValue));
			}
		}
	}

	void ShowSymbols()
	{
		SymbolCollectionManagerModel symbols = SlotMachine.instance._model._symbolCollectionManagerModel;
		for (int i = 0; i < _symbolsFromTopToBottom.Count; ++i)
		{
			SlotReelSymbol symbol = _symbolsFromTopToBottom[i];
			symbol._symbolValue = _model.GetSymbol(_position + i - SlotReelModel.EXTRA_SYMBOLS_TOP);
			SymbolSpriteData sprite = symbols.GetSpriteData(symbol._symbolValue);
			symbol._sprite.SetSprite(sprite._collection, sprite._spriteId);
		}
	}
}
