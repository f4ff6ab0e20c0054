using System;
using System.Collections.Generic;

/// <summary>
/// The player's experience: the level, the experience within it, and the level table.
/// _expLevels[n] is the experience needed to reach level n from level n-1, so the highest level is
/// _expLevels.Count - 1.
/// </summary>
public class ExpManagerModel
{
	public double _expAmount;
	public int _expLevel;
	public List<double> _expLevels = new List<double>();

	// The next level's threshold (the last one at the highest level; 0 without a table).
	public double _nextExpAmount
	{
		get { return _expLevels.Count == 0 ? 0 : _expLevels[Math.Min(_expLevel + 1, _expLevels.Count - 1)]; }
	}

	// Fired with the new level.
	public event Action<int> _onLevelIncreased;

	private ExpManager _expManager;

	public ExpManagerModel(ExpManager expManager)
	{
		_expManager = expManager;
	}

	/// <summary>
	/// The level table comes from the tuning data (expLevels); tuning without one keeps the table.
	/// </summary>
	public void LoadTuningData(TuningData tuning)
	{
		if (tuning.expLevels != null && tuning.expLevels.Count > 0)
		{
			_expLevels = tuning.expLevels;
		}
	}

	/// <summary>
	/// A paid spin's experience: a point for each coin bet, added to the save and the bar. Reaching
	/// the next level's threshold starts the level-up. Returns the experience given.
	/// </summary>
	public double AddExperienceForBet(double bet)
	{
		_expAmount += bet;
		DataPersister.instance._data.xpAmount += bet;
		_expManager.AddExperienceToView(bet);
		FC.Debug.Log(string.Format("ExpManagerModel: +{0:N0} xp, level {1}, {2}", bet, _expLevel,
			_expManager._expText != null ? _expManager._expText.text : ""));
		if (_expManager.WillLevelUp())
		{
			_expManager.ActivateJackpot();
		}
		return bet;
	}

	public void RestoreFromDataPersister(PersistedData data)
	{
		_expLevel = data.xpLevel;
		_expAmount = data.xpAmount;
	}

	/// <summary>
	/// Moves up one level, carrying the experience over the threshold into the new level, shows it
	/// on the bar and saves.
	/// </summary>
	public void IncrementLevel()
	{
		if (AtMaxLevel(false))
		{
			FC.Debug.LogWarning("ExpManagerModel.IncrementLevel: already at the highest level " + _expLevel);
			return;
		}

		_expAmount = Math.Max(0, _expAmount - _nextExpAmount);
		++_expLevel;

		DataPersister.instance._data.xpLevel = _expLevel;
		DataPersister.instance._data.xpAmount = _expAmount;
		FC.Debug.Log(string.Format("ExpManagerModel: level up to {0} ({1:N0} of {2:N0} xp)", _expLevel, _expAmount, _nextExpAmount));

		if (_onLevelIncreased != null)
		{
			_onLevelIncreased(_expLevel);
		}

		// the bar shows the new level once ExpManager.IncrementLevel ends the level-up
		_expManager.ResetBar(false);
		_expManager.IncrementLevel();
		DataPersister.instance.SaveData(true);
	}

	/// <summary>
	/// True when no higher level exists, for the level shown on the bar (useViewLevel) or the
	/// model's level.
	/// </summary>
	public bool AtMaxLevel(bool useViewLevel)
	{
		int level = (useViewLevel && _expManager != null) ? _expManager._expLevelView : _expLevel;
		return _expLevels.Count <= level + 1;
	}
}
