namespace Cymetec
{
    /// <summary>
    /// Ad formats. The name, lower-cased, is sent as the analytics "ad_type".
    /// </summary>
    public enum AdType
    {
        NONE,
        BANNER,
        INTERSTITIAL,
        INCENTIVIZED,
        OFFERWALL
    }
}
