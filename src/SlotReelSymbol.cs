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

	void Awake()
	{
		_t = transform;
	}

	/// <summary>
	/// Plays the symbol's win animation with the given highlight (issue 10).
	/// </summary>
	public void PlaySymbolAnim(SymbolHighlight highlight, PaylineController.PaylineAnimationState state)
	{
	}

	/// <summary>
	/// Highlights the symbol on a payline after the delay (issue 10).
	/// </summary>
	public void PaylineHighlight(float delay)
	{
	}

	/// <summary>
	/// Stops every symbol's win animation (issue 10).
	/// </summary>
	public static void StopAllAnimations()
	{
	}
}
