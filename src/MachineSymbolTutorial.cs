using UnityEngine;

/// <summary>
/// A tutorial screen for a theme's custom symbol.
/// </summary>
public class MachineSymbolTutorial : MonoBehaviour
{
}
