using UnityEngine;

/// <summary>
/// A progressive jackpot counter shown on a theme card; registered with JackpotCounterManager
/// under its jackpot key.
/// </summary>
public class JackpotCounter : MonoBehaviour
{
}
