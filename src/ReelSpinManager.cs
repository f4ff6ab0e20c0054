using UnityEngine;

/// <summary>
/// Runs the reel-spin sequences (ReelSpinList, ReelSpinBlock) of the machine being played
/// (issue 9).
/// </summary>
public class ReelSpinManager : MonoBehaviour
{
}
