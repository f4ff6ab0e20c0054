/// <summary>
/// The offer of a reward for turning on push notifications.
/// </summary>
public class IncentivizedPush
{
    public enum IncentivizedPushStatus
    {
        None,
    }

    /// <summary>
    /// Shows the offer when it is due; returns whether it was shown. The game's files define no
    /// such offer (no window, no reward), so it is never due.
    /// </summary>
    public static bool TryShow(bool force, bool fromLobby)
    {
        return false;
    }
}
