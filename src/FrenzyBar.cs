using UnityEngine;

/// <summary>
/// The bar that fills as wins come in; payline particles fly to its fill.
/// </summary>
public class FrenzyBar : MonoBehaviour
{
	public static FrenzyBar instance;

	// The end of the bar's fill.
	public Transform _fillT;

	void Awake()
	{
		instance = this;
	}

	public Vector3 FillPosition()
	{
		return _fillT != null ? _fillT.position : transform.position;
	}
}
