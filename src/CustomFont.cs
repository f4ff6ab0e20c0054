using UnityEngine;

/// <summary>
/// A text in the game's own bitmap font. Drawing the glyphs is the renderer's; this keeps the text.
/// </summary>
public class CustomFont : MonoBehaviour
{
	public string _text;

	/// <summary>
	/// Shows a number with thousands separators and up to two decimals, e.g. 1,000,000 or 4.99.
	/// </summary>
	public void SetTextSpecial(double value)
	{
		_text = value.ToString("#,0.##");
	}
}
