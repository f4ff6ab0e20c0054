using UnityEngine;

/// <summary>
/// Marks art on a theme card that turns on after a delay; the grey copy of a card drops it.
/// </summary>
public class DelayedActivation : MonoBehaviour
{
}
