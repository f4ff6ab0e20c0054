/// <summary>
/// The game's side of the Facebook SDK: start-up, purchase logging and the login dialog's
/// orientation. The SDK calls belong to the server job; until then the calls are logged and the
/// state kept.
/// </summary>
public static class SocialNetworkFacebook
{
    public static bool _initialized;
    public static bool _portraitEnabled;

    public static void FacebookInit()
    {
        _initialized = true;
        FC.Debug.Log("Facebook: init");
    }

    public static void LogPurchase(TrackingEvent e)
    {
        FC.Debug.Log(string.Format("Facebook: purchase {0} usd({1})", e.sku, e.usd));
    }

    public static void SetPortraitEnabled()
    {
        _portraitEnabled = true;
    }

    public static void SetPortraitDisabled()
    {
        _portraitEnabled = false;
    }
}
