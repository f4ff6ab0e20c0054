using UnityEngine;

/// <summary>
/// The symbols of the machine being played; its model holds the board.
/// </summary>
public class SymbolCollectionManager : MonoBehaviour
{
	public SymbolCollectionManagerModel _model;
}
