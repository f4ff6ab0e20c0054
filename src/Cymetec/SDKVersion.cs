namespace Cymetec
{
    /// <summary>
    /// The version of the platform SDK, sent with registration and as the device property
    /// sys.sdk_version.
    /// </summary>
    public static class SDKVersion
    {
        public const string Version = "1.0.0";
    }
}
