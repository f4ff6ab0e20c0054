// Stand-in for the maker's analytics collector, served by the game server stand-in: POST /register
// (a msgpack map of the device's properties; the answer is a msgpack {DeviceToken}) and POST /event
// (a msgpack event batch; each event is kept in CollectorEvents as JSON, with the batch's device
// token, session and sequence). Both need the API key header (401 without it); a body that is not
// msgpack gets 400 with {ErrorMessage}. CollectorStopped (the host's --collector-stopped): the collector
// is down, its requests are taken and never answered. Logs "server: collector ..." lines, one per event.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using MessagePack;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public sealed partial class GameServer
{
	public readonly Dictionary<string, JObject> Devices = new Dictionary<string, JObject>();   // device token -> registration properties
	public readonly List<JObject> CollectorEvents = new List<JObject>();
	public bool CollectorStopped;

	void ServeCollector(HttpListenerContext ctx, string path)
	{
		if (CollectorStopped)
		{
			Log("collector stopped: " + path + " not answered");
			return;
		}
		if (string.IsNullOrEmpty(ctx.Request.Headers["x-cymetec-titan-auth"]))
		{
			Log("collector " + path + ": no API key");
			Send(ctx, 401, new byte[0]);
			return;
		}
		var body = new MemoryStream();
		ctx.Request.InputStream.CopyTo(body);
		JObject q;
		try { q = JObject.Parse(MessagePackSerializer.ConvertToJson(body.ToArray())); }
		catch (Exception e)
		{
			Log("collector refused " + path + ": " + e.Message);
			Send(ctx, 400, Pack("ErrorMessage", e.Message));
			return;
		}
		byte[] reply;
		lock (this) reply = path == "/register" ? Register(q) : Batch(q);
		Send(ctx, 200, reply);
	}

	byte[] Register(JObject device)
	{
		string token = Guid.NewGuid().ToString("N");
		Devices[token] = device;
		Log(string.Format("collector register platform={0} model={1} app={2} id={3}: token {4}", device["sys.platform"], device["sys.model"],
			device["sys.app_version"], device["sys.client_generated_id"], token));
		return Pack("DeviceToken", token);
	}

	byte[] Batch(JObject batch)
	{
		var events = (JArray)batch["Events"];
		Log(string.Format("collector event token={0} session={1} seq={2} n={3}", batch["DeviceToken"], batch["Session"], batch["Sequence"], events.Count));
		foreach (JObject e in events)
		{
			e["DeviceToken"] = batch["DeviceToken"];
			e["Session"] = batch["Session"];
			e["Sequence"] = batch["Sequence"];
			CollectorEvents.Add(e);
			Log("collector   " + e["Name"] + " " + e["Parameters"].ToString(Formatting.None));
		}
		return Pack("ErrorMessage", null);
	}

	static byte[] Pack(string key, string value)
	{
		return MessagePackSerializer.Serialize(new Dictionary<string, string> { { key, value } });
	}
}
