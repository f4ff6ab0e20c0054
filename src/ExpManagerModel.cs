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
	public double _nextExpAmount;
	public int _expLevel;
	public List<double> _expLevels = new List<double>();

	// Fired with the new level.
	public event Action<int> _onLevelIncreased;

	private ExpManager _expManager;

	public ExpManagerModel(ExpManager expManager)
	{
		_expManager = expManager;
	}

	/// <summary>
	/// The level table comes from the tuning data; TuningData has no level table yet, so joining it
	/// is the XP job's. Until then the table stays as it is.
	/// </summary>
	public void LoadTuningData(TuningData tuning)
	{
		UpdateNextExpAmount();
	}

	public void RestoreFromDataPersister(PersistedData data)
	{
		_expLevel = data.xpLevel;
		_expAmount = data.xpAmount;
		UpdateNextExpAmount();
	}

	/// <summary>
	/// Moves up one level, carrying the experience over the threshold into the new level, and keeps
	/// the save in step.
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
		UpdateNextExpAmount();

		if (DataPersister.instance != null && DataPersister.instance._data != null)
		{
			DataPersister.instance._data.xpLevel = _expLevel;
			DataPersister.instance._data.xpAmount = _expAmount;
		}

		if (_onLevelIncreased != null)
		{
			_onLevelIncreased(_expLevel);
		}

		if (_expManager != null)
		{
			_expManager.IncrementLevel();
		}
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

	private void UpdateNextExpAmount()
	{
		if (_expLevel + 1 < _expLevels.Count)
		{
			_nextExpAmount = _expLevels[_expLevel + 1];
		}
		else if (_expLevels.Count > 0)
		{
			_nextExpAmount = _expLevels[_expLevels.Count - 1];
		}
	}
}
