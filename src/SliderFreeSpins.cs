/*
 * Shows a free-spins banner that slides between a shown position, centred horizontally on
 * Brain._slotMachineMiddle, and a hidden position offset by _hiddenPosDelta. Show fills the text
 * box for the chosen mode, cancels any running slide-out and slides in only when the object is
 * inactive. Hide slides out and deactivates the object when the tween completes. ShowLabel and
 * HideLabel separately scale an optional label and start or stop its glow particles.
 */
using Holoville.HOTween;
using UnityEngine;

public class SliderFreeSpins : UIComponent
{
	public enum Mode
	{
		YouWonFreeSpins,
		YouWonBonusGame,
		FreeSpinsRemaining
	}

	private const string _textDefaultSpinsRemaining = "Free spins remaining: %FREE_SPINS%";

	private const string _textDefaultYouWonFreeSpins = "You won %FREE_SPINS% free spins!";

	private const string _textDefaultYouWonBonusGame = "You won a bonus game!";

	public TextBoxProxy _text;

	public string _textSpinsRemaining = "Free spins remaining: %FREE_SPINS%";

	public string _textYouWonFreeSpins = "You won %FREE_SPINS% free spins!";

	public string _textYouWonBonusGame = "You won a bonus game!";

	public float _slideInTime = 0.25f;

	public float _slideOutTime = 0.15f;

	public Vector3 _hiddenPosDelta = new Vector3(0f, 150f, 0f);

	public Transform _labelT;

	public ParticleSystem _glowFx;

	protected Vector3 _showPos;

	protected Vector3 _hidePos;

	protected Vector3 _labelLp;

	private Tweener _hideTween;

	public static SliderFreeSpins instance;

	public override void Awake()
	{
		base.Awake();
		instance = this;
		_startPosition.x = Brain._slotMachineMiddle;
		_showPos = _startPosition;
		// By default the hidden position is 150 units higher in y than the shown one.
		_hidePos = _showPos + _hiddenPosDelta;
		if (_labelT != null)
		{
			_labelLp = _labelT.localPosition;
		}
		// Empty inspector strings fall back to the built-in texts.
		if (string.IsNullOrEmpty(_textSpinsRemaining))
		{
			_textSpinsRemaining = "Free spins remaining: %FREE_SPINS%";
		}
		if (string.IsNullOrEmpty(_textYouWonFreeSpins))
		{
			_textYouWonFreeSpins = "You won %FREE_SPINS% free spins!";
		}
		if (string.IsNullOrEmpty(_textYouWonBonusGame))
		{
			_textYouWonBonusGame = "You won a bonus game!";
		}
	}

	private void Start()
	{
		base.gameObject.SetActive(value: false);
		// The object starts inactive, but Hide still records a slide-out tween in _hideTween,
		// which a later Show kills.
		Hide();
	}

	public void Show(Mode mode, int amount)
	{
		switch (mode)
		{
		case Mode.YouWonBonusGame:
			SetText(_textYouWonBonusGame);
			break;
		case Mode.YouWonFreeSpins:
			SetText(FormatString(_textYouWonFreeSpins, amount));
			break;
		case Mode.FreeSpinsRemaining:
			SetText(FormatString(_textSpinsRemaining, amount));
			break;
		}
		// A slide-out still running is stopped, so it does not hide the banner shown now.
		if (_hideTween != null)
		{
			_hideTween.Kill();
		}
		// An inactive banner starts at the hidden position and slides in; one already on screen
		// just snaps to the shown position while its text changes in place.
		if (!base.gameObject.activeInHierarchy)
		{
			base.gameObject.SetActive(value: true);
			_t.position = _hidePos;
			HOTween.To(_t, _slideInTime, new TweenParms().Prop("position", _showPos));
		}
		else
		{
			_t.position = _showPos;
		}
	}

	public void Hide()
	{
		_hideTween = HOTween.To(_t, _slideOutTime, new TweenParms().Prop("position", _hidePos).OnComplete(delegate
		{
			base.gameObject.SetActive(value: false);
		}));
	}

	public void ShowLabel()
	{
		if (!(_labelT == null))
		{
			HOTween.To(_labelT, _slideInTime, new TweenParms().Prop("localScale", Vector3.one).OnComplete(delegate
			{
				if (_glowFx != null)
				{
					_glowFx.Play();
				}
			}));
		}
	}

	public void HideLabel()
	{
		if (!(_labelT == null))
		{
			HOTween.To(_labelT, _slideOutTime, new TweenParms().Prop("localScale", Vector3.zero));
			// The glow stops at once rather than when the shrink finishes.
			if (_glowFx != null)
			{
				_glowFx.Stop();
			}
		}
	}

	private void SetText(string val)
	{
		if (_text != null)
		{
			_text.text = val;
		}
	}

	private string FormatString(string input, int freeSpins)
	{
		string text = input;
		// Every %FREE_SPINS% token is replaced, e.g. 10 gives "You won 10 free spins!".
		text = text.Replace("%FREE_SPINS%", freeSpins.ToString());
		return text;
	}
}
