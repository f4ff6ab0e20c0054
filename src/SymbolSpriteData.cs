using System;

/// <summary>
/// The symbol a board cell holds and the sprite that draws it.
/// </summary>
[Serializable]
public class SymbolSpriteData
{
	public SymbolValue _symbolValue;
	public tk2dSpriteCollectionData _collection;
	public int _spriteId;
}
