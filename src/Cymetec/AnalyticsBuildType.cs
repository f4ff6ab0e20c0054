namespace Cymetec
{
    /// <summary>
    /// Sent as an int with every batch. Production turns on the strict checks of tracking parameters.
    /// </summary>
    public enum AnalyticsBuildType
    {
        Development,
        Production
    }
}
