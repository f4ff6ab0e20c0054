namespace Cymetec
{
    /// <summary>
    /// The analytics service AnalyticsService.Instantiate picks for this platform. It adds no
    /// behaviour of its own (batches go to the base DesktopEventBatchRepository).
    /// </summary>
    public class AnalyticsServiceWindows : AnalyticsService
    {
    }
}
