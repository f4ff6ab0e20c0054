/// <summary>
/// Push notifications: the device's push token once the OS has given one.
/// </summary>
public static class DeviceNotifs
{
    public static string _pushToken;
}
