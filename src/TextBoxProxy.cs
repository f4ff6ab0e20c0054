using UnityEngine;

/// <summary>
/// Stands between the game and whatever draws a text box, so callers only set the text.
/// </summary>
public class TextBoxProxy : MonoBehaviour
{
	private string _text = string.Empty;

	public string text
	{
		get { return _text; }
		set { _text = value; }
	}
}
