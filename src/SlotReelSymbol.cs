using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// One symbol on a reel.
/// </summary>
public class SlotReelSymbol : MonoBehaviour
{
	public Transform _t;
	public tk2dSprite _sprite;

	public int _reelId;
	// Row on the reel, hidden rows included.
	public int _row;
	public SymbolValue _symbolValue;
	public int _uniqueMaskId;

	// Tall symbols: the height in rows and this cell's place in it (-1 when not tall).
	public int _tallSymbolHeight = -1;
	public int _tallPos = -1;
	public Transform _attachedTallSymbol;
	public SlotReelSymbol _attachedTallSymbolOwner;
	public bool _wasModifiedDuringExpanding;

	// The symbols that played a win animation since the last StopAllAnimations.
	static List<SlotReelSymbol> _animating = new List<SlotReelSymbol>();
	Tweener _hop;

	void Awake()
	{
		_t = transform;
	}

	/// <summary>
	/// Plays the symbol's win animation: the highlight (border and masked effect) over the symbol,
	/// and the symbol's animation seen through an off-screen camera.
	/// </summary>
	public void PlaySymbolAnim(SymbolHighlight highlight, PaylineController.PaylineAnimationState state)
	{
		SlotMachine machine = SlotMachine.instance;
		if (highlight != null)
		{
			PaylineController lines = PaylineController.instance;
			Vector3 pos = _t.position;
			pos.z = 0f;
			highlight.Setup(pos, _reelId, _row - SlotReelModel.EXTRA_SYMBOLS_TOP);
			highlight.SetupEffectMaterial(_symbolValue, machine._model._symbolCollectionManagerModel.GetSpriteData(_symbolValue),
				lines._defaultSymbolAnimShaderSlow, lines._defaultSymbolAnimData != null ? lines._defaultSymbolAnimData._mask : null);
			highlight.PlaySymbolEffect_HighlightMask();
			SlotMachineThemeConfig theme = machine._themeConfig;
			highlight.ShowSymbolBorder(theme._useCustomPaylinesColor ? theme._customPaylinesColor : Color.white, _reelId);
		}
		Symbol symbol = System.Array.Find(machine._themeConfig._symbols, s => s._value == _symbolValue);
		if (symbol != null && OffScreenCameras.instance != null)
		{
			OffScreenCameras.instance.PlayAnimation(this, symbol, OffScreenCameras.AnimationSource.Normal, state);
		}
		if (!_animating.Contains(this))
		{
			_animating.Add(this);
		}
	}

	/// <summary>
	/// After the delay the symbol's sprite hops up and back (HidePayline puts it back at 0).
	/// </summary>
	public void PaylineHighlight(float delay)
	{
		_hop = HOTween.To(_sprite.transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3(0f, 12f, 0f))
			.Loops(2, LoopType.Yoyo).Ease(EaseType.Linear).Delay(delay));
		if (!_animating.Contains(this))
		{
			_animating.Add(this);
		}
	}

	/// <summary>
	/// Stops every symbol's win animation: the hops, and the off-screen cameras and animations.
	/// </summary>
	public static void StopAllAnimations()
	{
		foreach (SlotReelSymbol symbol in _animating)
		{
			if (symbol != null && symbol._hop != null)
			{
				symbol._hop.Kill();
			}
		}
		_animating.Clear();
		if (OffScreenCameras.instance != null)
		{
			OffScreenCameras.instance.ResetForSpin();
		}
	}
}
