/// <summary>
/// The game's side of the Facebook SDK: start-up, purchase logging and the login dialog's
/// orientation. The SDK calls belong to the server job; until then start-up and purchases are logged.
/// </summary>
public static class SocialNetworkFacebook
{
    public static void FacebookInit()
    {
        FC.Debug.Log("Facebook: init");
    }

    public static void LogPurchase(TrackingEvent e)
    {
        FC.Debug.Log(string.Format("Facebook: purchase {0} usd({1})", e.sku, e.usd));
    }

    public static void SetPortraitEnabled()
    {
    }

    public static void SetPortraitDisabled()
    {
    }
}
