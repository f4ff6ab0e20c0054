using UnityEngine;

/// <summary>
/// A text box drawn three times (text, outline and shadow).
/// </summary>
public class TripleTextBox : MonoBehaviour
{
}
