using UnityEngine;

/// <summary>
/// A theme's overrides for its reel spins, as ReelSpinBlock children (issue 9).
/// </summary>
public class ReelSpinList : MonoBehaviour
{
}
