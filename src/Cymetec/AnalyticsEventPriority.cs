namespace Cymetec
{
    /// <summary>
    /// Sent as an int in each event.
    /// </summary>
    public enum AnalyticsEventPriority
    {
        Medium,
        High
    }
}
