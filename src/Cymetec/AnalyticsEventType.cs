namespace Cymetec
{
    /// <summary>
    /// Sent as an int in each event.
    /// </summary>
    public enum AnalyticsEventType
    {
        Game,
        DeviceProperty,
        UnregisterDeviceProperty,
        ClearDeviceProperties,
        ABTest
    }
}
