/*
 * Carries a server timestamp and display text; its hash message is dt alone, written through
 * AppendSpecial into a shared builder.
 */
using UnityEngine;
using System;
using System.Text;

[System.Serializable]
public class ServerTime : EncryptedMessage
{
    public DateTime dt;
    public string d;    // displayed time

    public ServerTime()
    {
        // Holds the device's UTC time until a value is filled in.
        dt = DateTime.UtcNow;
    }

    static System.Text.StringBuilder sb = new System.Text.StringBuilder();

    public override string GetHashMessage()
    {
        sb.Length = 0;
        sb.AppendSpecial(dt);
        return sb.ToString();
    }

    public override string ToString()
    {
        return string.Format("rid={0}, dt={1}, d={2}, hash={3}"
            , rid
            , dt
            , d
            , hash);
    }
}
