/*
 * Runs slide-in notice panels whose _type picks their static slot and how Awake derives their
 * shown and hidden positions, after which each starts hidden. Show activates the panel, waits
 * until UiManager reports the slot machine state, then tweens position and/or scale in and arms
 * hiding after a delay, after the next manual spin, or after both. _shown stops Show and Hide from
 * repeating, and _shouldHide lets the first of the two hide triggers arm the second.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

public class SliderOutOfBoosts : UIComponent
{
	public enum SliderOutOfBoostsType
	{
		OutOfBoosts = 0,
		MatchTutorial = 1,
		BoostTutorial = 2,
		SceneTutorial = 3,
		BetAmount = 4,
		PowerSpin = 5,
		FreeSpin = 6,
		Blackjack = 7,
		NoBetChange = 8
	}

	public SliderOutOfBoostsType _type;

	public TripleTextBox _text;

	public tk2dTextMesh _tk2dText;

	public float _slideInTime = 0.25f;

	public float _slideOutTime = 0.15f;

	public float _hideAfterSeconds = 10f;

	public bool _hideAfterNextSpin;

	public bool _doTransitionPosition = true;

	public Vector3 _showPos;

	public Vector3 _hidePos;

	public float _hideY;

	public Vector3 _scaleForTablet;

	public bool _doTransitionScale;

	public bool _shown = true;

	public bool _shouldHide;

	public static SliderOutOfBoosts instanceMatchTutorial;

	public static SliderOutOfBoosts instanceSceneTutorial;

	public static SliderOutOfBoosts instancePowerSpin;

	public static SliderOutOfBoosts instanceFreeSpin;

	public static SliderOutOfBoosts instanceNoBetChange;

	public Vector3 _startPositionOverride;

	public Vector3 _endPositionOverride;

	/// <summary>
	/// Only the five types with a static slot are reached; if two panels share a type, the slot
	/// holds whichever ran Awake last.
	/// </summary>
	public static void HideAllSliders(bool immediate)
	{
		if (instanceMatchTutorial != null && instanceMatchTutorial._shown)
		{
			instanceMatchTutorial.Hide(immediate);
		}
		if (instanceSceneTutorial != null && instanceSceneTutorial._shown)
		{
			instanceSceneTutorial.Hide(immediate);
		}
		if (instancePowerSpin != null && instancePowerSpin._shown)
		{
			instancePowerSpin.Hide(immediate);
		}
		if (instanceFreeSpin != null && instanceFreeSpin._shown)
		{
			instanceFreeSpin.Hide(immediate);
		}
		if (instanceNoBetChange != null && instanceNoBetChange._shown)
		{
			instanceNoBetChange.Hide(immediate);
		}
	}

	public override void Awake()
	{
		base.Awake();
		switch (_type)
		{
		case SliderOutOfBoostsType.MatchTutorial:
			instanceMatchTutorial = this;
			break;
		case SliderOutOfBoostsType.SceneTutorial:
			instanceSceneTutorial = this;
			break;
		case SliderOutOfBoostsType.PowerSpin:
			instancePowerSpin = this;
			break;
		case SliderOutOfBoostsType.FreeSpin:
			instanceFreeSpin = this;
			break;
		case SliderOutOfBoostsType.NoBetChange:
			instanceNoBetChange = this;
			break;
		}
		// _shown must be true here, or the Hide below would return early and leave the panel
		// visible.
		_shown = true;
		// PowerSpin uses the override positions as given; OutOfBoosts and NoBetChange centre x and
		// take the hidden y from _endPositionOverride; FreeSpin only centres x; Blackjack keeps
		// the inspector values; the rest offset the hidden y by _hideY, e.g. y 100 with _hideY
		// -200 gives -100.
		if (_type == SliderOutOfBoostsType.PowerSpin)
		{
			_showPos = _endPositionOverride;
			_hidePos = _startPositionOverride;
		}
		else if (_type == SliderOutOfBoostsType.OutOfBoosts)
		{
			_showPos = _startPosition;
			_showPos.x = Brain._slotMachineMiddle;
			_hidePos = _showPos;
			_hidePos.y = _endPositionOverride.y;
		}
		else if (_type == SliderOutOfBoostsType.FreeSpin)
		{
			_showPos.x = Brain._slotMachineMiddle;
			_hidePos.x = Brain._slotMachineMiddle;
		}
		else if (_type != SliderOutOfBoostsType.Blackjack)
		{
			if (_type == SliderOutOfBoostsType.NoBetChange)
			{
				_showPos = _startPositionOverride;
				_showPos.x = Brain._slotMachineMiddle;
				_hidePos = _showPos;
				_hidePos.y = _endPositionOverride.y;
			}
			else
			{
				_showPos = _startPosition;
				_hidePos = _showPos;
				_hidePos.y += _hideY;
			}
		}
		_shouldHide = false;
		Hide(immediate: true);
	}

	public void CloseButtonPressed()
	{
		this.CloseButtonPressed(timedOut: false);
	}

	public void CloseButtonPressed(bool timedOut = false)
	{
		Hide();
	}

	public void Hide(bool immediate = false)
	{
		if (!_shown)
		{
			return;
		}
		_shown = false;
		// The deactivation callbacks check _shown again so a Show made during the slide-out is not
		// undone; if neither transition flag is set, no tween runs and the panel stays active.
		if (!immediate)
		{
			if (_doTransitionPosition)
			{
				HOTween.To(_t, _slideOutTime, new TweenParms().Prop("localPosition", _hidePos).OnComplete(delegate
				{
					if (!_shown)
					{
						base.gameObject.SetActive(value: false);
					}
				}));
			}
			if (_doTransitionScale)
			{
				HOTween.To(_t, _slideOutTime * 1.25f, new TweenParms().Prop("localScale", Vector3.zero).OnComplete(delegate
				{
					if (!_shown)
					{
						base.gameObject.SetActive(value: false);
					}
				}));
			}
			return;
		}
		if (_doTransitionPosition)
		{
			_t.localPosition = _hidePos;
		}
		if (_doTransitionScale)
		{
			_t.localScale = Vector3.zero;
		}
		base.gameObject.SetActive(value: false);
	}

	public void Show()
	{
		if (!_shown)
		{
			_shouldHide = false;
			_shown = true;
			base.gameObject.SetActive(value: true);
			// On non-widescreen screens a non-zero _scaleForTablet is applied now; otherwise scale
			// transitions aim at unit scale, and once that is stored later calls on non-widescreen
			// screens take the first branch.
			if (!Brain._widescreen && _scaleForTablet != Vector3.zero)
			{
				_t.localScale = _scaleForTablet;
			}
			else if (_doTransitionScale)
			{
				_scaleForTablet = new Vector3(1f, 1f, 1f);
			}
			if (_doTransitionPosition)
			{
				_t.localPosition = _hidePos;
			}
			StartCoroutine(ShowCor());
		}
	}

	private IEnumerator ShowCor()
	{
		// Each pass waits two frames and gives up if the panel was hidden or deactivated
		// meanwhile.
		while (UiManager.instance._state != UiState.SlotMachine)
		{
			yield return 1;
			yield return 1;
			if (!_shown || !base.gameObject.activeInHierarchy)
			{
				yield break;
			}
		}
		if (_doTransitionScale)
		{
			_t.localScale = Vector3.zero;
			HOTween.To(_t, _slideInTime * 0.75f, new TweenParms().Prop("localScale", _scaleForTablet));
		}
		if (_doTransitionPosition)
		{
			HOTween.To(_t, _slideInTime, new TweenParms().Prop("localPosition", _showPos));
		}
		if (_hideAfterSeconds > 0f)
		{
			// The delay counts from the start of the slide-in, e.g. 10 + 0.25 = 10.25 s with the
			// defaults.
			StartCoroutine(HideAfterTime(_hideAfterSeconds + _slideInTime));
		}
		if (_hideAfterNextSpin)
		{
			// Removing before adding keeps repeated Shows from subscribing twice.
			Brain.instance._slotMachineModel._onSlotMachineSpin -= HideAfterSpin;
			Brain.instance._slotMachineModel._onSlotMachineSpin += HideAfterSpin;
		}
	}

	private IEnumerator HideAfterTime(float time)
	{
		yield return new WaitForSeconds(time);
		// Without the spin condition the timer hides alone; with it, the timer hides only if a
		// spin already set _shouldHide, else it arms the next spin to hide.
		if (_shouldHide || !_hideAfterNextSpin)
		{
			Hide();
		}
		else
		{
			_shouldHide = true;
		}
	}

	private void HideAfterSpin(int numSpins)
	{
		// Spins during auto-spin are ignored; the first manual spin unsubscribes and hides if the
		// timer already fired or there is no timer.
		if (!SlotMachine.instance._isAutoSpinning)
		{
			Brain.instance._slotMachineModel._onSlotMachineSpin -= HideAfterSpin;
			if (_shouldHide || _hideAfterSeconds == 0f)
			{
				Hide();
			}
			else
			{
				_shouldHide = true;
			}
		}
	}
}
