using UnityEngine;

/// <summary>
/// An effect whose tint the payline code sets: each frame its sprites take _color.
/// </summary>
public class ColorableObject : MonoBehaviour
{
	public Color _color = Color.white;

	void LateUpdate()
	{
		foreach (tk2dBaseSprite sprite in GetComponentsInChildren<tk2dBaseSprite>())
		{
			sprite.color = _color;
		}
		foreach (SpriteRenderer sprite in GetComponentsInChildren<SpriteRenderer>())
		{
			sprite.color = _color;
		}
	}
}
