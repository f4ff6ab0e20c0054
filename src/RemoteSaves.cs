using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using JsonFx.Json;

/// <summary>
/// The game's client for its server: saves (the reply brings the guid, time, tuning, promos and any
/// newer save), time, events, errors, daily actives, account links, gifts and tournament scores.
/// A signed reply whose hash or rid does not check is refused. The address is SetServerAddress's.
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
    /// The game servers' address (the host's --server setting, or the stand-in it starts).
    /// </summary>
    public static string _serverUrl = "http://127.0.0.1:8080";
    /// <summary>
    /// Where content files (asset bundles, images) are downloaded from.
    /// </summary>
    public static string VERSION_HOST = "http://127.0.0.1:8080/content";
    /// <summary>
    /// The content server in use, as reported with download timings.
    /// </summary>
    public static string _s3Server = "127.0.0.1";

    // Events and errors not sent at once go up together every UPLOAD_SECONDS; after a failed
    // upload they are kept and tried again after RETRY_SECONDS.
    private const float UPLOAD_SECONDS = 10f;
    private const float RETRY_SECONDS = 60f;

    public List<TrackingEvent> _pendingEvents = new List<TrackingEvent>();
    public List<Dictionary<string, string>> _pendingErrors = new List<Dictionary<string, string>>();
    private float _nextUploadTime;
    private DateTime _dauReportedDay;

    /// <summary>
    /// The server has named a new player (its guid).
    /// </summary>
    public event Action<string> _onPlayerNamed;

    private void Awake()
    {
        instance = this;
    }

    public static void SetServerAddress(string url)
    {
        _serverUrl = url.TrimEnd('/');
        VERSION_HOST = _serverUrl + "/content";
        _s3Server = new Uri(_serverUrl).Host;
    }

    private void Update()
    {
        // Uploads wait for the save: the tracking profile sent with the events is read from it.
        if (Time.realtimeSinceStartup >= _nextUploadTime && DataPersister.instance != null && DataPersister.instance._loadedData)
        {
            _nextUploadTime = Time.realtimeSinceStartup + UPLOAD_SECONDS;
            UploadEvents();
            UploadErrors();
        }
    }

    // Events waiting for their upload go up when the app goes to the background or quits.
    private void OnApplicationPause(bool paused)
    {
        if (paused && DataPersister.instance != null && DataPersister.instance._loadedData)
        {
            UploadEvents();
        }
    }

    private void OnApplicationQuit()
    {
        OnApplicationPause(true);
    }

    public void SetServerType(ServerType serverType)
    {
        FC.Debug.Log(string.Format("RemoteSaves: server type {0} at {1}", serverType, _serverUrl));
    }

    public void Save(string json, int rid, string hash, bool forceGetTuningData)
    {
        var body = new Dictionary<string, object> { { "deviceId", HelperMethods.DeviceId }, { "rid", rid }, { "hash", hash }, { "tuning", forceGetTuningData }, { "save", json } };
        Signed<SaveResponse>("save", body, rid, reply => GotSaveReply(reply, rid));
    }

    void GotSaveReply(SaveResponse reply, int rid)
    {
        GuidResponse gr = reply.gr;
        if (gr == null || !gr.ValidateMessage(rid))
        {
            FC.Debug.LogError("RemoteSaves: refused the reply to save: its guid response does not check");
            return;
        }
        FC.Debug.Log(string.Format("RemoteSaves: save reply: guid({0}) server time({1:u}) tuning({2}) server's save({3})",
            gr.guid, gr.date, reply.t != null ? "rng " + reply.t.rng : "none", gr.hasData));
        ServerTimeManager.instance.SetServerTime(gr.date);
        if (gr.hasData && gr.pdJson.IsNotEmpty())
        {
            DataPersister.instance.ReplaceDataWithDownloadedSave(gr.pdJson, gr.guid, 0);
        }
        else if (DataPersister.instance._data.guid != gr.guid)
        {
            // a new player's save can be written once it has its guid
            DataPersister.instance._data.guid = gr.guid;
            Brain.instance.SaveSoon();
            if (_onPlayerNamed != null)
            {
                _onPlayerNamed(gr.guid);
            }
        }
        if (reply.t == null)
        {
            return;
        }
        TuningDataManager.instance.GotTuningData(reply.t);
        if (DynamicTuningManager.instance != null)
        {
            DynamicTuningManager.instance.GotTuningData(reply.dt);
        }
        else
        {
            DynamicTuningManager._tuning = reply.dt;
        }
        if (PromoManager.instance != null)
        {
            if (reply.p != null)
            {
                PromoManager.instance.StartCoroutine(PromoManager.instance.GotNewPromos(reply.p));
            }
            else
            {
                PromoManager.OnNoPromosRecieved();
            }
        }
    }

    public void UploadUserError(string category, string message, bool sendNow = true)
    {
        FC.Debug.Log(string.Format("RemoteSaves.UploadUserError: {0}: {1}", category, message));
        _pendingErrors.Add(new Dictionary<string, string> { { "category", category }, { "message", message } });
        if (sendNow)
        {
            UploadErrors();
        }
    }

    void UploadErrors()
    {
        if (_pendingErrors.Count == 0)
        {
            return;
        }
        List<Dictionary<string, string>> errors = _pendingErrors;
        _pendingErrors = new List<Dictionary<string, string>>();
        var body = new Dictionary<string, object> { { "guid", PlayerGuid() }, { "deviceId", HelperMethods.DeviceId }, { "errors", errors } };
        StartCoroutine(Request("errors", body, null, () => Requeue(_pendingErrors, errors)));
    }

    public void UploadUserEvent(TrackingEvent e)
    {
        _pendingEvents.Add(e);
    }

    /// <summary>
    /// Sends the waiting events with the player's tracking profile.
    /// </summary>
    void UploadEvents()
    {
        if (_pendingEvents.Count == 0)
        {
            return;
        }
        UserTrackingData._instance.UpdateData();
        List<TrackingEvent> events = _pendingEvents;
        _pendingEvents = new List<TrackingEvent>();
        var body = new Dictionary<string, object> { { "user", UserTrackingData._instance }, { "events", events } };
        StartCoroutine(Request("events", body, null, () => Requeue(_pendingEvents, events)));
    }

    void Requeue<T>(List<T> pending, List<T> notSent)
    {
        pending.InsertRange(0, notSent);
        _nextUploadTime = Time.realtimeSinceStartup + RETRY_SECONDS;
    }

    public void RegisterSocialNetworkId(string id, SocialNetworkType type, Action<RegisterSocialNetworkResponse> cb)
    {
        int rid = NewRid();
        var body = new Dictionary<string, object> { { "guid", PlayerGuid() }, { "deviceId", HelperMethods.DeviceId }, { "snid", id }, { "type", type.ToString() }, { "rid", rid } };
        // hasData: the id is already linked to another player
        Signed<GuidResponse>("social", body, rid,
            reply => cb(reply.hasData ? RegisterSocialNetworkResponse.FoundExistingGuid : RegisterSocialNetworkResponse.RegisteredGuid),
            () => cb(RegisterSocialNetworkResponse.Error));
    }

    public void GetServerTime(Action<DateTime> cb)
    {
        int rid = NewRid();
        Signed<ServerTime>("time", new Dictionary<string, object> { { "rid", rid } }, rid, reply =>
        {
            FC.Debug.Log("RemoteSaves: server time " + reply);
            cb(reply.dt);
        });
    }

    public void CheckConnection(Action<bool> cb = null)
    {
        StartCoroutine(Request("ping", null,
            text =>
            {
                FC.Debug.Log("RemoteSaves: connected to " + _serverUrl);
                if (cb != null) cb(true);
            },
            () =>
            {
                if (cb != null) cb(false);
            }));
    }

    /// <summary>
    /// Counts the player as active once per (server) day.
    /// </summary>
    public void ReportDau()
    {
        DateTime today = ServerTimeManager.instance.GetServerTimeUtcNow(true).Date;
        if (PlayerGuid().IsEmpty() || _dauReportedDay == today)
        {
            return;
        }
        _dauReportedDay = today;
        StartCoroutine(Request("dau", new Dictionary<string, object> { { "guid", PlayerGuid() }, { "deviceId", HelperMethods.DeviceId } }, null, () => _dauReportedDay = DateTime.MinValue));
    }

    public void GetFreeGifts(Action<FreeGiftResponse> cb)
    {
        int rid = NewRid();
        Signed("gifts", new Dictionary<string, object> { { "guid", PlayerGuid() }, { "deviceId", HelperMethods.DeviceId }, { "rid", rid } }, rid, cb);
    }

    /// <summary>
    /// The reply lists the gifts still unclaimed.
    /// </summary>
    public void ClaimFreeGift(string giftGuid, ulong quantity, Action<FreeGiftResponse> cb)
    {
        int rid = NewRid();
        var body = new Dictionary<string, object> { { "guid", PlayerGuid() }, { "deviceId", HelperMethods.DeviceId }, { "giftGuid", giftGuid }, { "quantity", quantity }, { "rid", rid } };
        Signed("gifts/claim", body, rid, cb);
    }

    public void PostScore(LeaderboardScore score, Action<TournamentUserScore> cb)
    {
        score.rid = NewRid();
        score.SetHash();
        Signed("score", score, score.rid, cb);
    }

    /// <summary>
    /// The ranks carry no hash of their own.
    /// </summary>
    public void GetLeaderboard(string key, Action<LeaderboardResponse> cb)
    {
        StartCoroutine(Request("leaderboard", new Dictionary<string, object> { { "key", key } }, text =>
        {
            LeaderboardResponse reply = HelperMethods.ParseJson<LeaderboardResponse>(text);
            if (reply != null)
            {
                cb(reply);
            }
        }));
    }

    static string PlayerGuid()
    {
        return DataPersister.instance != null && DataPersister.instance._data != null ? DataPersister.instance._data.guid : null;
    }

    static int NewRid()
    {
        return UnityEngine.Random.Range(1, int.MaxValue);
    }

    /// <summary>
    /// A request whose reply is signed for rid: cb gets the reply only when it checks.
    /// </summary>
    void Signed<T>(string path, object body, int rid, Action<T> cb, Action failed = null) where T : ValidatingMessage
    {
        StartCoroutine(Request(path, body, text =>
        {
            T reply = HelperMethods.ParseJson<T>(text);
            if (reply != null && reply.ValidateMessage(rid))
            {
                cb(reply);
                return;
            }
            FC.Debug.LogError(string.Format("RemoteSaves: refused the reply to {0}: its hash or rid does not check", path));
            if (failed != null) failed();
        }, failed));
    }

    /// <summary>
    /// POSTs body as JSON (GET without one); done gets the reply's text, failed runs after a logged error.
    /// </summary>
    IEnumerator Request(string path, object body, Action<string> done, Action failed = null)
    {
        string url = _serverUrl + "/" + path;
        WWW www = body == null ? new WWW(url)
            : new WWW(url, Encoding.UTF8.GetBytes(JsonWriter.Serialize(body)), new Dictionary<string, string> { { "Content-Type", "application/json" } });
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            FC.Debug.LogError(string.Format("RemoteSaves: {0} failed: {1}", path, www.error));
            if (failed != null) failed();
        }
        else if (done != null)
        {
            done(www.text);
        }
    }
}
