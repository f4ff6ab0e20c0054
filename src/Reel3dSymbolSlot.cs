using UnityEngine;

/// <summary>
/// One symbol slot on a 3D reel; a payline flashes it off and on.
/// </summary>
public class Reel3dSymbolSlot : MonoBehaviour
{
	public int _reel;
	public int _row;

	public void TurnOff(bool immediate)
	{
		SetOn(false);
	}

	public void TurnOn(bool immediate)
	{
		SetOn(true);
	}

	// The slot's renderers show only while it is on.
	void SetOn(bool on)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
		{
			r.enabled = on;
		}
	}
}
