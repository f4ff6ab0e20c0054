using UnityEngine;

/// <summary>
/// An effect whose tint the payline code sets.
/// </summary>
public class ColorableObject : MonoBehaviour
{
	public Color _color = Color.white;
}
