using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The symbol slots of a machine with 3D reels.
/// </summary>
public class Reel3dManager : MonoBehaviour
{
	public static Reel3dManager instance;

	public List<Reel3dSymbolSlot> _symbols = new List<Reel3dSymbolSlot>();

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// The slot on the reel at the visible row, or null.
	/// </summary>
	public Reel3dSymbolSlot GetSymbol(int reel, int row)
	{
		for (int i = 0; i < _symbols.Count; ++i)
		{
			if (_symbols[i]._reel == reel && _symbols[i]._row == row)
			{
				return _symbols[i];
			}
		}
		return null;
	}
}
