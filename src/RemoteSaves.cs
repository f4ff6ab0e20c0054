using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's client for its server: saves, server time, uploaded events and errors, account
/// links. The requests themselves are made in the server job; until then each call is logged and
/// events are kept in order for upload.
/// </summary>
public class RemoteSaves : MonoBehaviour
{
    public enum ServerType
    {
        Local,
        Development,
        Staging,
        Production,
    }

    public enum RegisterSocialNetworkResponse
    {
        Error,
        FoundExistingGuid,
        RegisteredGuid,
    }

    public static RemoteSaves instance;

    /// <summary>
    /// Where content files (asset bundles, images) are downloaded from.
    /// </summary>
    public static string VERSION_HOST = "http://127.0.0.1/content";
    /// <summary>
    /// The content server in use, as reported with download timings.
    /// </summary>
    public static string _s3Server = "127.0.0.1";

    public ServerType _serverType = ServerType.Production;
    public List<TrackingEvent> _pendingEvents = new List<TrackingEvent>();

    private void Awake()
    {
        instance = this;
    }

    public void SetServerType(ServerType serverType)
    {
        _serverType = serverType;
        FC.Debug.Log("RemoteSaves: server type " + serverType);
    }

    public void Save(string json, int rid, string hash, bool forceGetTuningData)
    {
        FC.Debug.Log(string.Format("RemoteSaves.Save: rid({0}) hash({1}) tuning({2}) {3} chars", rid, hash, forceGetTuningData, json.Length));
    }

    public void UploadUserError(string category, string message, bool sendNow = true)
    {
        FC.Debug.Log(string.Format("RemoteSaves.UploadUserError: {0}: {1}", category, message));
    }

    public void UploadUserEvent(TrackingEvent e)
    {
        _pendingEvents.Add(e);
    }

    public void RegisterSocialNetworkId(string id, SocialNetworkType type, Action<RegisterSocialNetworkResponse> cb)
    {
        FC.Debug.Log(string.Format("RemoteSaves.RegisterSocialNetworkId: {0} {1}", type, id));
    }

    public void GetServerTime(Action<DateTime> cb)
    {
        FC.Debug.Log("RemoteSaves.GetServerTime");
    }

    public void CheckConnection(Action<bool> cb = null)
    {
        FC.Debug.Log("RemoteSaves.CheckConnection");
    }

    public void ReportDau()
    {
    }
}
