using System;

/// <summary>
/// A theme's definition of one symbol and its win animations.
/// </summary>
[Serializable]
public class Symbol
{
	public SymbolValue _value;
	public bool _stackableShortSymbol;
	public SymbolAnimation _symbolAnimation;
	public SymbolAnimation _expandingSymbolAnimation;
	// One static animation per tall height: index 0 for height 1.
	public SymbolAnimation[] _dynamicHeightStaticSymbols;
	public float _offscreenCameraDepthOffset;
}
