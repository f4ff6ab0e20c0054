using UnityEngine;

/// <summary>
/// One symbol slot on a 3D reel; a payline flashes it off and on.
/// </summary>
public class Reel3dSymbolSlot : MonoBehaviour
{
	public int _reel;
	public int _row;
	public bool _isOn = true;

	public void TurnOff(bool immediate)
	{
		_isOn = false;
	}

	public void TurnOn(bool immediate)
	{
		_isOn = true;
	}
}
