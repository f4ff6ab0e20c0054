using System;

/// <summary>
/// A message carrying a hash of its own text (GetHashMessage) and a random id (rid) the receiver
/// expects, so a changed or replayed message can be refused.
/// </summary>
[Serializable]
public class ValidatingMessage
{
    // Declared first, hash before rid: the json writer writes base-class members first, in order,
    // so a save begins {"hash": (DataPersister relies on that).
    public string hash { get; set; }
    public int rid { get; set; }

    /// <summary>
    /// The text the hash is taken over. A message that does not override it hashes no content.
    /// </summary>
    public virtual string GetHashMessage()
    {
        return string.Empty;
    }

    public void SetHash()
    {
        hash = HelperMethods.GetValidatingMessageHash(GetHashMessage());
    }

    /// <summary>
    /// True when the hash matches the message and, if expectedRid is not 0, rid equals it.
    /// </summary>
    public bool ValidateMessage(int expectedRid = 0)
    {
        if (expectedRid != 0 && rid != expectedRid)
        {
            return false;
        }
        if (string.IsNullOrEmpty(hash))
        {
            return false;
        }
        return hash == HelperMethods.GetValidatingMessageHash(GetHashMessage());
    }

    /// <summary>
    /// True when checksum is the hash of the whole json text.
    /// </summary>
    public static bool ValidateMessage(string json, string checksum)
    {
        return !string.IsNullOrEmpty(checksum) && checksum == HelperMethods.GetValidatingMessageHash(json);
    }
}
