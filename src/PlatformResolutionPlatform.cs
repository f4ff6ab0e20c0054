/// <summary>
/// The asset scale: picked from the screen (AutoDetect), 1x or 2x.
/// </summary>
public enum PlatformResolutionPlatform
{
    AutoDetect,
    OneX,
    TwoX,
}
