/*
 * Drives the experience display: the progress bar, level labels and flying-star effects, mirroring
 * an ExpManagerModel that Awake creates and hands to Brain. The view fields are copied from the
 * model only in ResetBar, while AddExperienceToView moves the shown amount ahead of that copy.
 * Start registers for tuning data, whose arrival registers for persisted data, whose arrival
 * restores the model and resets the bar. ResetBar is held back through _readyForReset and
 * _needsReset until that restore or the end of a level-up, when IncrementLevel replays it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ExpManager : MonoBehaviour 
{
	public static ExpManager	 instance;
	protected float 			 _textFitWidth = 0f;
	protected Vector3 			 _textStartSize;
	public const float 			 BAR_ANIM_TIME = 2f;
	public const float 			 BAR_ANIM_WAIT_TIME = 0.5f;
	private double 				__expAmountView;
	public ExpManagerModel 		 _model;
	public bool 				 _uploadedLog;
	private FlowControl 		 _starSpewFlowControl = new FlowControl();

	public int 					 _expLevelView;
	public double 				 _nextExpAmountView;

	//CURVES:
	public AnimationCurve 		 _starRotateCurve;
	public AnimationCurve 		 _starScaleCurve;

	public 	ProgressBarControlBase 	_progressBar;
	public 	Transform 				_starRootT;
	public 	Transform 				_starSpewOrigin;
	public 	ParticleSystem 			_starFX;
	public 	Transform 				_star;
	public 	tk2dSprite 				_starSprite;
	public 	Transform 				_starT;
	/// <summary>
	/// Set true only by RestoreFromDataPersister or IncrementLevel; ActivateJackpot clears it, so
	/// resets asked for during a level-up wait in _needsReset.
	/// </summary>
	bool 							_readyForReset = false;
	bool 							_needsReset = false;
	bool 							_levelingUp = false;

	public 	TextBoxProxy 			_levelText;
	public 	TextBoxProxy 			_levelStarText;
	
	public enum ExpTextMode
	{
		Points,
		Percent,
	}
	
	public ExpTextMode _expTextMode = ExpTextMode.Points;
	public TextBoxProxy _expText;
	public GameObject	_expBar;
	public GameObject	_expBarBg;
	
	public double _expAmountView
	{
		get {return __expAmountView;}
		set {__expAmountView = value;}
	}
	
	public double _levelUpPercent
	{
		get 
		{
			// Model amount over the threshold, e.g. 250 / 1000 = 0.25; a zero threshold gives
			// Infinity or NaN from the double division, not an exception.
			return _model._expAmount / _model._nextExpAmount;
		}
	}
	
	void Awake()
	{	
		instance = this;
		_model = new ExpManagerModel(this);
		Brain.instance._xp = _model;
		_uploadedLog = false;

		if (_expText != null)
			_textStartSize = _expText.transform.localScale;
		if (Brain._widescreen)
		{
			_textFitWidth = 5.74f;
		}
		else
		{
			_textFitWidth = 6.5f;
		}
	}
	
	void Start()
	{
		TuningDataManager.instance.AddOnGotTuningDataCallback(LoadTuningData);
		SetupBar();
	}

	public void SetupBar()
	{
		ResetBar(true);
	}

	private void RestoreFromDataPersister(PersistedData data)
	{
		_model.RestoreFromDataPersister(data);
		_readyForReset = true;
		_levelingUp = false;
		ResetBar(true);
	}

	void LoadTuningData(TuningData tuning)
	{
		_model.LoadTuningData(tuning);
		DataPersister.instance.RemoveOnDataLoadedCallback(RestoreFromDataPersister);
		DataPersister.instance.AddOnDataLoadedCallback(RestoreFromDataPersister);
	}
	
	public void AddExperienceToView(double toAdd)
	{
		_expAmountView += toAdd;

		UpdateExpText();
		_progressBar.SetValue((float)_expAmountView, false);
	}
	
	public void AddFakeExperienceWithSpewingStars(
			double xp, 
			Transform starSpewArea = null, 
			float starAmount = 0.5f, 
			bool fromBonusXpMessage = true, 
			double xpMod = 1, 
			bool noCurve = false, 
			float minUp = 70f, 
			float maxUp = 250f, 
			bool freeSpin = false, 
			float zOffsetStart = 0f, 
			float zOffsetEnd = 0f, 
			System.Action onLastHitCB = null)
	{
		// StarFlyingAdvance is parked on UiManager and the flow control enabled; StarsHitDone
		// clears the parked callback when SpewManager invokes the combined delegate, and
		// onLastHitCB runs after it.
		UiManager.instance._pendingExpManagerStars = StarFlyingAdvance;
		_starSpewFlowControl._enabled = true;

		Transform tar = _starRootT;
		
		if (starSpewArea == null)
		{
			Transform t = _starSpewOrigin;
			if (t == null)
			{
				t = LobbyTopBar.instance._optionsButton;
			}
			// Without a spew area the stars start from _starSpewOrigin or, failing that, the
			// options button, and fromBonusXpMessage is passed as false whatever the caller gave.
			SpewManager.instance.SpewFakeStars(
				starAmount, 
				t, 
				tar, 
				StarsHitStarted, 
				new System.Action(StarsHitDone) + onLastHitCB, 
				_starSpewFlowControl, 
				false,
				xp, 
				noCurve,
				minUp,
				maxUp,
				freeSpin,
				zOffsetStart,
				zOffsetEnd);
		}
		else
		{
			SpewManager.instance.SpewFakeStars(
				starAmount, 
				starSpewArea, 
				tar, 
				StarsHitStarted, 
				new System.Action(StarsHitDone) + onLastHitCB, 
				_starSpewFlowControl, 
				fromBonusXpMessage,
				xp, 
				noCurve,
				minUp,
				maxUp,
				freeSpin,
				zOffsetStart,
				zOffsetEnd);
		}
		// The star particle effect starts BAR_ANIM_WAIT_TIME (0.5 s) after the spew begins.
		StartCoroutine(BarAnimTimer());
	}

	public void OnReParent()
	{
		if (_progressBar != null)
		{
			_progressBar.OnReParent();
		}
	}
	
	IEnumerator BarAnimTimer()
	{
		yield return new WaitForSeconds(BAR_ANIM_WAIT_TIME);
		if (_starFX != null)
			_starFX.Play();
	}
	
	public bool IsLevelingUp()
	{
		return _levelingUp;
	}
	
	public bool WillLevelUp()
	{
		// True when the threshold is reached, no level-up is running and a further level exists:
		// with 10 entries in _expLevels, level 8 can advance but level 9 cannot.
		return !_levelingUp && _model._expAmount >= _model._nextExpAmount && _model._expLevels.Count > (_model._expLevel + 1);
	}
	
	void StarFlyingAdvance()
	{
		_starSpewFlowControl._enabled = false;
	}
	
	void StarsHitStarted()
	{
	}
	
	void StarsHitDone()
	{
		UiManager.instance._pendingExpManagerStars = null;
	}
	
	public void ActivateJackpot()
	{
		_levelingUp = true;
		_readyForReset = false;
		SpewManager.instance.ActivateJackpotMode(_model.IncrementLevel, JackpotStarted, CongratsScreenShown);
	}
	
	void JackpotStarted()
	{
	}
	
	void CongratsScreenShown()
	{
	}
	
	public void ResetBar(bool immediately)
	{
		if (_progressBar == null)
		{
			return;
		}
		
		// Before the model is restored, or during a level-up, only note that a reset is owed;
		// IncrementLevel performs it later, animated.
		if (!_readyForReset)
		{
			_needsReset = true;
			return;
		}
		
		_needsReset = false;
		_levelingUp = false;
		_expLevelView = _model._expLevel;
		_expAmountView = _model._expAmount;
		_nextExpAmountView = _model._nextExpAmount;
		
		if (_levelText != null)
		{
			_levelText.text = "Level " + _expLevelView.ToString();
		}
		
		if (_levelStarText != null)
		{
			_levelStarText.text = _expLevelView.ToString();
		}
		
		UpdateExpText();
		_progressBar.SetValueRange(0f, (float)_nextExpAmountView);
		_progressBar.SetValue((float)_expAmountView, immediately);
	}
	
	public void UpdateExpText()
	{
		
		double fakeExp = _expAmountView;
		
		// The label never exceeds the threshold, e.g. 5,300 of 5,000 shows as 5,000/5,000.
		if (fakeExp > _nextExpAmountView)
		{
			fakeExp = _nextExpAmountView;
		}

		if (_expText == null)
		{
			return;
		}

		string modeText = "0%";

		if (_expTextMode == ExpTextMode.Points)
		{
			modeText = string.Format("{0:N0}/{1:N0}", fakeExp, _nextExpAmountView);
		}
		else if (_expTextMode == ExpTextMode.Percent)
		{
			if (_nextExpAmountView != 0)
			{
				// Floors the percentage, so 1,299 of 5,000 shows 25%; a zero threshold keeps the
				// "0%" default, and the max-level text overrides either.
				modeText = string.Format("{0:N0}%", Mathf.FloorToInt((float)(fakeExp / _nextExpAmountView) * 100f));
			}
		
			if (_model.AtMaxLevel(true))
			{
				modeText = "MAX LEVEL";
			}
		}
		
		_expText.text = modeText;
	}

	internal void IncrementLevel()
	{
		// Records the level-up for tracking with the model's level at the time of the call.
		var te = new TrackingEvent(TrackingEventCategory.play)
		{
			sub2 = TrackingEventSub2.level_up,
			sub3 = UiManager.instance.GetCurrentGameStateTheme(),
			sub5 = UiManager.instance.GetCurrentGameState().ToString(),
			sub6 = _model._expLevel.ToString(),
			cnt = 1
		};
		TrackingEngine.UploadEvent(te, true);	
		
		_readyForReset = true;
		// A reset owed since the level-up began is applied now, animated rather than immediate.
		if (_needsReset)
		{
			ResetBar(false);
		}
	}
}
