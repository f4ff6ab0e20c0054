namespace Cymetec
{
    /// <summary>
    /// The collector's msgpack answer to a device registration: the device token.
    /// </summary>
    public class RegisterResponse : Response
    {
        public string DeviceToken;
    }
}
