using System;

/// <summary>
/// A sound played during a ReelSpinBlock (issue 9).
/// </summary>
[Serializable]
public class ReelSpinSFX
{
}
