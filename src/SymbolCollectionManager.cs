using UnityEngine;

/// <summary>
/// The symbols of the machine being played; its model holds the board.
/// </summary>
public class SymbolCollectionManager : MonoBehaviour
{
	public SymbolCollectionManagerModel _model;
	// The theme's symbol sprites, one named after each symbol.
	public tk2dSpriteCollectionData _collection;
}
