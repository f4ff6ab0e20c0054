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
    /// Shows the offer when it is due; returns whether it was shown. The offer's window belongs to
    /// the ads and help job; until then it is never due.
    /// </summary>
    public static bool TryShow(bool force, bool fromLobby)
    {
        return false;
    }
}
