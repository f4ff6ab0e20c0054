using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The eight colours paylines are drawn in.
/// </summary>
public class PaylineColors : MonoBehaviour
{
	public List<Color> _colors8 = new List<Color>
	{
		new Color(1f, 0f, 0f),
		new Color(0f, 1f, 0f),
		new Color(0f, 0.5f, 1f),
		new Color(1f, 1f, 0f),
		new Color(0f, 1f, 1f),
		new Color(1f, 0f, 1f),
		new Color(1f, 0.5f, 0f),
		new Color(1f, 1f, 1f)
	};
}
