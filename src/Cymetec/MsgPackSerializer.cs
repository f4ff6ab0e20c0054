using MessagePack;
using MessagePack.Resolvers;

namespace Cymetec.Platform.MessagePack
{
    /// <summary>
    /// msgpack for the analytics collector, through the MessagePack package. Objects are written as
    /// maps keyed by their public field and property names (no attributes needed).
    /// </summary>
    public static class MsgPackSerializer
    {
        private static readonly MessagePackSerializerOptions options =
            ContractlessStandardResolver.Options.WithSecurity(MessagePackSecurity.UntrustedData);

        public static byte[] SerializeObject(object obj)
        {
            return MessagePackSerializer.Serialize(obj == null ? typeof(object) : obj.GetType(), obj, options);
        }

        /// <summary>
        /// Throws MessagePackSerializationException when the bytes are not msgpack of that shape.
        /// </summary>
        public static T Deserialize<T>(byte[] bytes)
        {
            return MessagePackSerializer.Deserialize<T>(bytes, options);
        }
    }
}
