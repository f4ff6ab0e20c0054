using System;

/// <summary>
/// A theme's override for a forced win (issue 9).
/// </summary>
[Serializable]
public class ForcedWinOverride
{
}
