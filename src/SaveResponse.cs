/*
 * Carries a save reply: version, device id, guid, tuning and promo data; GetHashMessage returns
 * null.
 */
using UnityEngine;
using System;

[System.Serializable]
public class SaveResponse : EncryptedMessage
{
    public int saveVersion;
    public string deviceId;

    public GuidResponse gr;
    public DynamicTuning[] dt;
    public TuningData t;

    public PromoInfo[] p;

    public SaveResponse() { }

    public override string GetHashMessage()
    {
        return null;
    }
}
