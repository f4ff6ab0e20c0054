using System;

/// <summary>
/// A notification of another player's win, kept in the side log.
/// </summary>
[Serializable]
public class WinNotif
{
}
