namespace Cymetec
{
    /// <summary>
    /// Ad life-cycle events. The name, lower-cased, is sent as the analytics "ad_event".
    /// </summary>
    public enum AdEvent
    {
        AD_NETWORK_CONFIGURED,
        AD_NETWORK_CONFIGURE_FAILED,
        AD_LOAD_REQUESTED,
        AD_LOAD_SUCCEEDED,
        AD_LOAD_FAILED,
        AD_DISPLAY_REQUESTED,
        AD_DISPLAY_FAILED,
        AD_DISPLAYED,
        AD_CLICKED,
        AD_DISMISSED,
        AD_IMPRESSION
    }
}
