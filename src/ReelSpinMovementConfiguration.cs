using System;

/// <summary>
/// Movement settings a ReelSpinBlock can override (issue 9).
/// </summary>
[Serializable]
public class ReelSpinMovementConfiguration
{
}
