/// <summary>
/// The player's VIP status. Creating it registers it with Brain.
/// </summary>
public class VipManagerModel
{
    public VipManagerModel(Brain brain)
    {
        brain._vipManagerModel = this;
    }

    /// <summary>
    /// Shows the VIP sync pop-up when it is due; the game's files define no VIP levels, so it never is.
    /// </summary>
    public void TryShowVipSyncPopUp()
    {
        ConditionallyShowVipSyncPopUp();
    }

    /// <summary>
    /// Returns whether the VIP sync pop-up was shown.
    /// </summary>
    public bool ConditionallyShowVipSyncPopUp()
    {
        return false;
    }
}
