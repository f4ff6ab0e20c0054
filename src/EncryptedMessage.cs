using System;

/// <summary>
/// A validating message the server sends back for a request (save replies, server time).
/// </summary>
[Serializable]
public class EncryptedMessage : ValidatingMessage
{
}
