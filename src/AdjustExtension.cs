/// <summary>
/// Device ids the Adjust SDK reports; null until it has reported them.
/// </summary>
public static class AdjustExtension
{
    public static string AdvertisingId;
    public static string AndroidId;
}
