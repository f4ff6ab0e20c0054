using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using JsonFx.Json;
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

	// Spin, bet and win-frequency telemetry of the paid spins.
	public SpinTracking _spinTracking = new SpinTracking();
	public bool _isAutoSpinning;
	public bool _isSpinning;
	bool _stopRequested;
	// The payline renderers the prefab holds (inactive); the theme's data names the one used.
	public List<PaylineController> _paylineRenderers = new List<PaylineController>();
	// The symbols' win animation (blank art, one for every symbol).
	public SymbolAnimation _symbolAnimationPrefab;
	// Coins hitting the win display.
	public CoinHitAnimation _coinHit;
	bool _paylinesShown;
	// The free spins' tier choice of a theme with free spins with multipliers (shown when they start).
	public GameObject _freeSpinsMultipliersChoice;
	// The displays of the theme's mechanics (_themeConfig._customMechanicsContainer) while it is played.
	GameObject _customMechanicsDisplays;
	// A free-spins round the player left, by theme: its spins left and their win so far (played on coming back).
	Dictionary<string, KeyValuePair<int, double>> _freeSpinsLeft = new Dictionary<string, KeyValuePair<int, double>>();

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
		Brain.instance._slotMachine = this;
		_model = Brain.instance._slotMachineModel;
		_model._symbolCollectionManagerModel._collection = _symbolCollectionManager._collection;
		_symbolCollectionManager._model = _model._symbolCollectionManagerModel;
	}

	void OnDisable()
	{
		if (OnBeforeDisable != null)
		{
			OnBeforeDisable();
		}
		_isSpinning = false;
		if (_model._isFreeSpinning)
		{
			_freeSpinsLeft[_id] = new KeyValuePair<int, double>(_model._freeSpins, _model._freeSpinsWin);
		}
		_model.UnloadCustomMechanics();
		Destroy(_customMechanicsDisplays);
		_freeSpinsMultipliersChoice.SetActive(false);
		SliderFreeSpins.instance.Hide();
		SliderFreeSpins.instance.HideLabel();
		// leaving the machine: back to the lobby's music
		MusicController.instance.Play(AudioPlayer.instance._globalAudio._lobbyMusic);
	}

	/// <summary>
	/// The row counts the hidden rows above the visible ones (SlotReelModel.EXTRA_SYMBOLS_TOP).
	/// </summary>
	public SlotReelSymbol GetSymbolForPosition(int reel, int row)
	{
		return _reels[reel]._symbolsFromTopToBottom[row];
	}

	/// <summary>
	/// Loads a theme's machine (Resources/machines/&lt;themeId&gt;, with its spin config asset
	/// machines/&lt;themeId&gt;_spin when there is one) onto the reels. False when it has none.
	/// </summary>
	public bool Load(string themeId)
	{
		_loadingProgress = 0f;
		TextAsset file = Resources.Load<TextAsset>("machines/" + themeId);
		if (file == null)
		{
			FC.Debug.LogError("SlotMachine.Load: no machine data for " + themeId);
			return false;
		}
		_id = themeId;
		_themeConfig._id = themeId;
		_themeConfig._name = SlotMachineThemeConfig.GetThemeNameFromId(themeId);
		_themeConfig._spinConfig = Resources.Load<SlotMachineSpinConfigAsset>("machines/" + themeId + "_spin");
		SlotMachineModel.MachineData data = JsonReader.Deserialize<SlotMachineModel.MachineData>(file.text);
		_model.Load(data, _themeConfig);
		KeyValuePair<int, double> left;
		bool freeSpinsLeft = _freeSpinsLeft.TryGetValue(themeId, out left) && _freeSpinsLeft.Remove(themeId);
		if (freeSpinsLeft)
		{
			_model._isFreeSpinning = true;
			_model._freeSpins = left.Key;
			_model._freeSpinsWin = left.Value;
		}
		if (data._customMechanicsTypes.Length > 0)
		{
			_customMechanicsDisplays = Instantiate(_themeConfig._customMechanicsContainer, _t);
		}
		_themeConfig._music = FCMusicClip.Load(data._music);
		LoadReelSpinList(data._reelSpinBlocks);
		foreach (PaylineController paylines in _paylineRenderers)
		{
			paylines.gameObject.SetActive(paylines.GetType().Name == data._paylineRenderer);
			if (paylines.gameObject.activeSelf)
			{
				PaylineController.instance = paylines;
				paylines._NUM_PULSES = _themeConfig._paylineNumPulses;
			}
		}
		_paylineAnimTime = _themeConfig._paylineAnimationTime;
		_loadingProgress = 0.5f;

		List<Symbol> symbols = new List<Symbol>();
		foreach (PayoutTable.Entry entry in _model._spinResolver._payoutTable._entries)
		{
			symbols.Add(new Symbol { _value = entry._symbol, _symbolAnimation = _symbolAnimationPrefab });
		}
		_themeConfig._symbols = symbols.ToArray();

		_symbolPositions = new Vector3[_model._numReels, _model._reels[0]._numSymbolsVisible];
		for (int reel = 0; reel < _model._numReels; ++reel)
		{
			_model._reels[reel]._view = _reels[reel];
			_reels[reel]._model = _model._reels[reel];
			_reels[reel].Stop();
			for (int row = 0; row < _symbolPositions.GetLength(1); ++row)
			{
				_symbolPositions[reel, row] = GetSymbolForPosition(reel, row + SlotReelModel.EXTRA_SYMBOLS_TOP)._t.position;
			}
		}
		_loadingProgress = 1f;
		FC.Debug.Log(string.Format("SlotMachine.Load: {0} ({1} reels, {2} {3}, bet {4:N0})", themeId, _model._numReels,
			_model._spinResolver._numPayLines, _themeConfig._use1024Paylines ? "ways" : "lines", _model._betAmount));
		MusicController.instance.SetSlotMachineRef(this);
		MusicController.instance.SetFreeSpinsMusic(FCMusicClip.Load(data._freeSpinsMusic));
		if (freeSpinsLeft)
		{
			ResumeFreeSpins();
		}
		else
		{
			MusicController.instance.PlayMusic();
		}
		if (OnLoad != null)
		{
			OnLoad();
		}
		return true;
	}

	/// <summary>
	/// Back on a machine left in its free spins: the round goes on with its music, label and banner;
	/// with free spins with multipliers, at the tier saved between spins, or the tier choice again
	/// when none was chosen in this round.
	/// </summary>
	void ResumeFreeSpins()
	{
		FC.Debug.Log("SlotMachine: free spins resume: " + _model._freeSpins);
		MusicController.instance.PlayFreeSpinsMusic();
		SliderFreeSpins.instance.ShowLabel();
		_uiManagerSlotMachine.SetSpinButtonText(_model._freeSpins);
		FreeSpinsWithMultipliers multipliers = _model.GetCustomMechanics<FreeSpinsWithMultipliers>();
		FreeSpinsWithMultipliers.Multipliers tier;
		if (multipliers == null)
		{
			ShowFreeSpinsBanner(SliderFreeSpins.Mode.FreeSpinsRemaining);
		}
		else if (Brain.instance.GetGenericKeyValueCollection().TryGet(PersistedDataChangeInfoCustomFreeSpinsMultiplier.BETWEEN_SPINS_OPTION_KEY, out tier))
		{
			multipliers.SetContinuousOption(tier);
			ShowFreeSpinsBanner(SliderFreeSpins.Mode.FreeSpinsRemaining);
		}
		else
		{
			_freeSpinsMultipliersChoice.SetActive(true);
			FC.Debug.Log("SlotMachine: choose the free spins' tier (click x2x3x5, x3x5x8, x5x8x10, x8x10x15 or x10x15x30)");
		}
	}

	/// <summary>
	/// The theme's ReelSpinList as its prefab holds it: a ReelSpinBlock child, with its condition
	/// block, for each block of the data. None when the data has none.
	/// </summary>
	void LoadReelSpinList(List<SlotMachineModel.ReelSpinBlockData> blocks)
	{
		if (_themeConfig._reelSpinList != null)
		{
			Destroy(_themeConfig._reelSpinList.gameObject);
			_themeConfig._reelSpinList = null;
		}
		if (blocks.Count == 0)
		{
			return;
		}
		GameObject list = new GameObject("ReelSpinList");
		list.transform.SetParent(_t, false);
		_themeConfig._reelSpinList = list.AddComponent<ReelSpinList>();
		foreach (SlotMachineModel.ReelSpinBlockData blockData in blocks)
		{
			GameObject go = new GameObject("ReelSpinBlock");
			go.transform.SetParent(list.transform, false);
			ReelSpinBlock block = go.AddComponent<ReelSpinBlock>();
			ReelSpinConditionBlock conditions = go.AddComponent<ReelSpinConditionBlock>();
			block._time = blockData._time;
			conditions._conditions = blockData._conditions;
			conditions._negate = blockData._negate;
			conditions._or = blockData._or;
			block._conditions = new[] { conditions };
		}
	}

	/// <summary>
	/// Spins: the model takes the bet and scores the stops at once, then the reels stop one after
	/// another. A call while spinning stops the reels early when the spin config allows it.
	/// </summary>
	public void Spin()
	{
		if (_isSpinning)
		{
			_stopRequested = true;
			return;
		}
		if (_freeSpinsMultipliersChoice.activeSelf)
		{
			FC.Debug.Log("SlotMachine.Spin: the free spins' tier is not chosen yet");
			return;
		}
		bool wasFreeSpinning = _model._isFreeSpinning;
		SpinResultSummary summary = _model.Spin();
		if (summary == null)
		{
			FC.Debug.Log(string.Format("SlotMachine.Spin: the balance {0:N0} can't cover the bet {1:N0}", Brain.instance._credits.GetCredits(), _model._betAmount));
			return;
		}
		if (!wasFreeSpinning)
		{
			_spinTracking.AddSpinResult((float)_model._lastBetAmount, summary);
		}
		StartCoroutine(SpinRoutine(summary, wasFreeSpinning));
	}

	IEnumerator SpinRoutine(SpinResultSummary summary, bool wasFreeSpinning)
	{
		_isSpinning = true;
		_stopRequested = false;
		if (_paylinesShown)
		{
			_paylinesShown = false;
			PaylineController.instance.Hide();
			FC.Debug.Log("SlotMachine: the last spin's paylines are hidden");
		}
		if (OnResetForSpin != null)
		{
			OnResetForSpin();
		}
		if (OnSpinStart != null)
		{
			OnSpinStart();
		}

		SlotMachineSpinConfig config = GetSpinConfig();
		float speed = _themeConfig._reelConfigId == SlotReelModel.ReelConfigId.Config4x5 ? config._spinSpeed4x5 :
			_themeConfig._reelConfigId == SlotReelModel.ReelConfigId.Config3x3 ? config._spinSpeed3x3 : config._spinSpeed;
		float[] stopTimes = Brain.instance._rsm.GetReelStopTimes(config, _model, _reels, _themeConfig._reelSpinList);
		FC.Debug.Log("SlotMachine: reels stop after " + string.Join(", ", Array.ConvertAll(stopTimes, t => t.ToString("0.00"))) + " s");
		for (int reel = 0; reel < _model._numReels; ++reel)
		{
			_reels[reel].StartSpin(speed);
		}

		float start = Time.time;
		for (int reel = 0; reel < _model._numReels; ++reel)
		{
			while (Time.time - start < stopTimes[reel])
			{
				if (_stopRequested && config._allowForceStop)
				{
					_stopRequested = false;
					for (int i = reel; i < stopTimes.Length; ++i)
					{
						stopTimes[i] = Mathf.Min(stopTimes[i], Time.time - start + config._timeForSuddenStop);
					}
				}
				yield return null;
			}
			_reels[reel].Stop();
			if (OnReelStop != null)
			{
				OnReelStop(reel);
			}
			if (OnReelStopLate != null)
			{
				OnReelStopLate(reel);
			}
		}

		if (OnReelsStopBlocking != null)
		{
			foreach (Func<IEnumerator> blocking in OnReelsStopBlocking.GetInvocationList())
			{
				yield return StartCoroutine(blocking());
			}
		}
		if (OnReelsStopped != null)
		{
			OnReelsStopped();
		}
		LogSpin(summary, wasFreeSpinning);
		if (_model._lastResults.Count > 0 && PaylineController.instance != null)
		{
			_paylinesShown = true;
			PaylineController.instance.ShowPaylineResults(_model._lastResults);
			_coinHit.Play();
		}

		if (!wasFreeSpinning && _model._isFreeSpinning)
		{
			FC.Debug.Log("SlotMachine: free spins start: " + _model._freeSpins);
			MusicController.instance.PlayFreeSpinsMusic();
			if (OnStartFreeSpins != null)
			{
				OnStartFreeSpins(_model._freeSpins);
			}
			SliderFreeSpins.instance.ShowLabel();
			if (_model.GetCustomMechanics<FreeSpinsWithMultipliers>() != null)
			{
				// the choice sets the spins and shows the banner
				_freeSpinsMultipliersChoice.SetActive(true);
				FC.Debug.Log("SlotMachine: choose the free spins' tier (click x2x3x5, x3x5x8, x5x8x10, x8x10x15 or x10x15x30)");
			}
			else
			{
				ShowFreeSpinsBanner(SliderFreeSpins.Mode.YouWonFreeSpins);
			}
		}
		else if (wasFreeSpinning && !_model._isFreeSpinning)
		{
			FC.Debug.Log(string.Format("SlotMachine: free spins end: won {0:N0}", _model._freeSpinsWin));
			MusicController.instance.PlayMusic();
			if (OnEndFreeSpins != null)
			{
				OnEndFreeSpins(_model._freeSpinsWin);
			}
			SliderFreeSpins.instance.Hide();
			SliderFreeSpins.instance.HideLabel();
			FC.Debug.Log("SlotMachine: free spins banner hidden");
		}
		else if (wasFreeSpinning)
		{
			ShowFreeSpinsBanner(SliderFreeSpins.Mode.FreeSpinsRemaining);
		}
		if (_model._isFreeSpinning)
		{
			_uiManagerSlotMachine.SetSpinButtonText(_model._freeSpins);
		}
		DataPersister.instance.SaveData();
		_isSpinning = false;
	}

	/// <summary>
	/// Shows the free spins left on the banner.
	/// </summary>
	public void ShowFreeSpinsBanner(SliderFreeSpins.Mode mode)
	{
		SliderFreeSpins.instance.Show(mode, _model._freeSpins);
		FC.Debug.Log("SlotMachine: free spins banner: " + SliderFreeSpins.instance._text.text);
	}

	/// <summary>
	/// Logs the board (top row first), each paying line with its coins, and the balance.
	/// </summary>
	void LogSpin(SpinResultSummary summary, bool freeSpin)
	{
		SymbolSpriteData[,] board = _model._symbolCollectionManagerModel._finalBoard;
		StringBuilder sb = new StringBuilder("SlotMachine: board");
		for (int row = 0; row < board.GetLength(1); ++row)
		{
			sb.Append("\n   ");
			for (int reel = 0; reel < board.GetLength(0); ++reel)
			{
				sb.Append(" " + board[reel, row]._symbolValue.ToString().PadRight(10));
			}
		}
		FC.Debug.Log(sb.ToString());
		foreach (PaylineResult result in _model._lastResults)
		{
			string what = result._match == PaylineResultMatchType.Scatter ? "scatter" :
				result._paylineId >= 0 ? "line " + (result._paylineId + 1) : result._accumulate + " ways";
			FC.Debug.Log(string.Format("SlotMachine: {0}: {1} = {2:N0} coins", what, result.ToFancyString(), result._payOut * _model._lastBetAmount));
		}
		FC.Debug.Log(string.Format("SlotMachine: {0} {1:N0}, won {2:N0}, balance {3:N0}", freeSpin ? "free spin at bet" : "bet",
			_model._lastBetAmount, summary._totalPayout, Brain.instance._credits.GetCredits()));
	}

	/// <summary>
	/// The default spin config with the fields the theme's spin config asset overrides.
	/// </summary>
	SlotMachineSpinConfig GetSpinConfig()
	{
		SlotMachineSpinConfig config = new SlotMachineSpinConfig();
		SlotMachineSpinConfigAsset asset = _themeConfig._spinConfig;
		if (asset == null)
		{
			return config;
		}
		foreach (FieldInfo use in typeof(SlotMachineSpinConfigOverrides).GetFields())
		{
			FieldInfo field = typeof(SlotMachineSpinConfig).GetField(use.Name);
			if ((bool)use.GetValue(asset._overrides))
			{
				field.SetValue(config, field.GetValue(asset._config));
			}
		}
		return config;
	}
}
