using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The slot machine in the scene: its reels, symbol layout, theme and the events of a spin.
/// </summary>
public class SlotMachine : MonoBehaviour
{
	public static SlotMachine instance;

	// Seconds each payline is shown for.
	public static float _paylineAnimTime = 0.75f;
	// Loading progress of the machine, 0 to 1.
	public static float _loadingProgress;

	public string _id;
	public Transform _t;
	public Transform _reelsHolder;

	public SlotMachineModel _model;
	public SlotMachineThemeConfig _themeConfig;
	public UiManagerSlotMachine _uiManagerSlotMachine;
	public SymbolCollectionManager _symbolCollectionManager;
	public List<SlotReelDistance> _reels = new List<SlotReelDistance>();

	// World position of each visible cell, [reel, visible row].
	public Vector3[,] _symbolPositions;
	public float _symbolWidth;
	public float _symbolHeight;

	public bool _isAutoSpinning;
	public bool _isSpinning;

	public Func<bool> ShouldPlayWinLineWhooshSound;

	public event Action OnLoad;
	public event Action OnSpinStart;
	public event Action OnResetForSpin;
	public event Action<int> OnReelStop;
	public event Action<int> OnReelStopLate;
	public event Func<IEnumerator> OnReelsStopBlocking;
	public event Action OnReelsStopped;
	public event Action<int> OnStartFreeSpins;
	public event Action<double> OnEndFreeSpins;
	public event Action OnBeforeDisable;

	[Serializable]
	public class BreathUpConfig
	{
	}

	[Serializable]
	public class AccelerationConfig
	{
	}

	[Serializable]
	public class MidSpinConfig
	{
	}

	[Serializable]
	public class DecelerationConfig
	{
	}

	[Serializable]
	public class BounceBackConfig
	{
	}

	public SlotMachineSpinResolverModel _spinResolver
	{
		get { return _model != null ? _model._spinResolver : null; }
	}

	public bool IsSpinningOrEndOfSpin
	{
		get { return _isSpinning; }
	}

	void Awake()
	{
		instance = this;
		_t = transform;
	}

	/// <summary>
	/// The row counts the hidden rows above the visible ones (SlotReelModel.EXTRA_SYMBOLS_TOP).
	/// </summary>
	public SlotReelSymbol GetSymbolForPosition(int reel, int row)
	{
		return _reels[reel]._symbolsFromTopToBottom[row];
	}
}
