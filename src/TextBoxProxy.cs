using UnityEngine;

/// <summary>
/// Stands between the game and whatever draws a text box, so callers only set the text.
/// </summary>
public class TextBoxProxy : MonoBehaviour
{
	public string text { get; set; } = string.Empty;
}
