using System;

/// <summary>
/// The reel movement of one ReelSpinBlock (issue 9).
/// </summary>
[Serializable]
public class ReelSpinMovement
{
}
