namespace Cymetec
{
    /// <summary>
    /// The collector's msgpack answer to a failed request.
    /// </summary>
    public class Response
    {
        public string ErrorMessage;
    }
}
