using System;

/// <summary>
/// A visual effect played during a ReelSpinBlock (issue 9).
/// </summary>
[Serializable]
public class ReelSpinVFXConfiguration
{
}
