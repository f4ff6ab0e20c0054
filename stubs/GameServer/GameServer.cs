// Stand-in for the game's own servers (outside code that cannot be had): a small HTTP server on
// 127.0.0.1 (System.Net.HttpListener) that keeps what the game sends (saves by guid, events,
// errors, daily actives, linked social ids, claimed gifts, tournament scores) and answers from it
// with the replies the game reads, each signed as the game checks them: the first 12 hex
// characters of the SHA-256 of the reply's hash text, built in the same order as the game's
// GetHashMessage. Tuning, dynamic tuning, promos and gifts come from GameServer/data.json beside
// the program; GET /content/<file> serves GameServer/content/. Each request logs one "server:" line.
// Paths (a JSON body in, a JSON reply out): /save /time /events /errors /dau /social /gifts
// /gifts/claim /score /leaderboard /ping; the analytics collector's /register and /event (msgpack,
// Collector.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public sealed partial class GameServer : IDisposable
{
	public readonly Dictionary<string, string> Saves = new Dictionary<string, string>();      // guid -> checksum + save json
	public readonly Dictionary<string, string> DeviceGuids = new Dictionary<string, string>(); // device id -> guid
	public readonly Dictionary<string, string> SocialIds = new Dictionary<string, string>();   // social id -> guid
	public readonly List<JObject> Events = new List<JObject>();
	public readonly List<JObject> Errors = new List<JObject>();
	public readonly HashSet<string> DailyActives = new HashSet<string>();                      // "day guid"
	public readonly Dictionary<string, HashSet<string>> ClaimedGifts = new Dictionary<string, HashSet<string>>();
	public readonly Dictionary<string, Dictionary<string, JObject>> Scores = new Dictionary<string, Dictionary<string, JObject>>();
	/// <summary>Signs every reply wrongly (the host's --server-bad-hash, or a test): the game must refuse them.</summary>
	public bool BadHash;
	public readonly JObject Data;
	static readonly string _contentFolder = Path.Combine(AppContext.BaseDirectory, "GameServer", "content");
	/// <summary>Content files whose path holds this text are missing (the host's --server-missing, e.g. "tropical").</summary>
	public string MissingContent;
	public readonly string Url;

	readonly HttpListener _listener = new HttpListener();

	/// <summary>Port 0: a free port. dataFile: JSON merged over data.json, its arrays replacing (the host's --server-data).</summary>
	public GameServer(int port = 0, string dataFile = null)
	{
		if (port == 0)
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		Url = "http://127.0.0.1:" + port;
		Data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "GameServer", "data.json")));
		if (dataFile != null) Data.Merge(JObject.Parse(File.ReadAllText(dataFile)), new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
		_listener.Prefixes.Add(Url + "/");
	}

	public GameServer Start()
	{
		_listener.Start();
		Log("listening on " + Url);
		Task.Run(async () =>
		{
			while (_listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = await _listener.GetContextAsync(); }
				catch (Exception) { return; }
				Serve(ctx);
			}
		});
		return this;
	}

	public void Dispose() { _listener.Close(); }

	static void Log(string line) { Console.WriteLine("server: " + line); }

	void Serve(HttpListenerContext ctx)
	{
		string path = ctx.Request.Url.AbsolutePath, reply;
		int status = 200;
		try
		{
			if (path.StartsWith("/content/")) { ServeFile(ctx, path.Substring(9)); return; }
			if (path == "/register" || path == "/event") { ServeCollector(ctx, path); return; }
			JObject q = new JObject();
			if (ctx.Request.HasEntityBody)
				using (var reader = new StreamReader(ctx.Request.InputStream)) q = JObject.Parse(reader.ReadToEnd());
			JObject answer;
			lock (this) answer = Answer(path, q);
			if (answer == null) { status = 404; reply = "not found"; Log("404 " + path); }
			else reply = answer.ToString(Formatting.None);
		}
		catch (Exception e)
		{
			status = 400;
			reply = e.Message;
			Log("refused " + path + ": " + e.Message);
		}
		Send(ctx, status, Encoding.UTF8.GetBytes(reply));
	}

	static void Send(HttpListenerContext ctx, int status, byte[] bytes)
	{
		try
		{
			ctx.Response.StatusCode = status;
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}
		catch (Exception) { } // the caller went away
	}

	void ServeFile(HttpListenerContext ctx, string name)
	{
		string root = Path.GetFullPath(_contentFolder) + Path.DirectorySeparatorChar;
		string file = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(name)));
		bool found = file.StartsWith(root) && File.Exists(file) && (string.IsNullOrEmpty(MissingContent) || !name.Contains(MissingContent));
		Log("content " + name + (found ? "" : " (not found)"));
		Send(ctx, found ? 200 : 404, found ? File.ReadAllBytes(file) : Encoding.UTF8.GetBytes("not found"));
	}

	JObject Answer(string path, JObject q)
	{
		string guid = (string)q["guid"];
		q["rid"] = (int?)q["rid"] ?? 0;
		switch (path)
		{
			case "/save": return Save(q);
			case "/time":
			{
				DateTime now = DateTime.UtcNow;
				Log("time " + now.ToString("u"));
				return Signed(new JObject { ["rid"] = q["rid"], ["dt"] = now, ["d"] = now.ToString("u") }, Date(now));
			}
			case "/ping": Log("ping"); return new JObject();
			case "/events":
			{
				var names = new List<string>();
				foreach (JObject e in q["events"])
				{
					e["user"] = q["user"];
					Events.Add(e);
					string name = "none";
					foreach (string field in new[] { "evt", "sub2", "sub1", "sub6" })
						if (name == "none") name = (string)e[field] ?? "none";
					if (!string.IsNullOrEmpty((string)e["tournament_key"]))
						name += string.Format("(tournament {0} {1} {2} min)", e["tournament_key"], e["tournament"], e["tournament_length"]);
					names.Add(e["cat"] + "/" + name);
				}
				Log(string.Format("events guid={0} n={1}: {2}", q["user"]?["guid"], names.Count, string.Join(" ", names)));
				return new JObject();
			}
			case "/errors":
			{
				var lines = new List<string>();
				foreach (JObject e in q["errors"])
				{
					e["guid"] = guid;
					Errors.Add(e);
					string message = (string)e["message"] ?? "";
					lines.Add(e["category"] + ": " + (message.Length > 120 ? message.Substring(0, 120) + "..." : message));
				}
				Log("errors guid=" + guid + " " + string.Join(" | ", lines));
				return new JObject();
			}
			case "/dau":
				DailyActives.Add(DateTime.UtcNow.ToString("yyyy-MM-dd ") + guid);
				Log("dau guid=" + guid);
				return new JObject();
			case "/social":
			{
				string snid = (string)q["snid"], owner;
				bool found = SocialIds.TryGetValue(snid, out owner) && owner != guid;
				if (!found) SocialIds[snid] = guid;
				Log(string.Format("social {0} id={1} guid={2}: {3}", q["type"], snid, guid, found ? "already linked to " + owner : "linked"));
				return GuidReply(q, found ? owner : guid, found, found && Saves.ContainsKey(owner) ? Saves[owner] : null);
			}
			case "/gifts": return Gifts(q);
			case "/gifts/claim":
				Claimed(guid).Add((string)q["giftGuid"]);
				Log(string.Format("gift claimed guid={0} gift={1} quantity={2}", guid, q["giftGuid"], q["quantity"]));
				return Gifts(q);
			case "/score": return Score(q);
			case "/leaderboard":
			{
				string key = (string)q["key"];
				List<JObject> ranked = Ranked(key);
				var ranks = new JArray();
				for (int i = 0; i < ranked.Count; i++)
					ranks.Add(new JObject { ["g"] = ranked[i]["g"], ["n"] = ranked[i]["d"], ["s"] = ranked[i]["s"], ["r"] = i + 1 });
				Log("leaderboard key=" + key + " players=" + ranked.Count);
				return new JObject { ["r"] = ranks, ["c"] = ranked.Count, ["k"] = key };
			}
		}
		return null;
	}

	/// <summary>
	/// Keeps the save under its guid (a new player's guid is made here, one per device). When this
	/// server holds a save of the guid with more actions, that one is sent back to replace the
	/// player's. Tuning, dynamic tuning and promos go with the reply when asked for.
	/// </summary>
	JObject Save(JObject q)
	{
		string deviceId = (string)q["deviceId"], text = (string)q["save"], checksum = (string)q["hash"];
		if (checksum != Hash(text)) throw new InvalidDataException("the save's checksum does not match");
		JObject save = JObject.Parse(text);
		string guid = (string)save["guid"], kept;
		if (string.IsNullOrEmpty(guid) && !DeviceGuids.TryGetValue(deviceId, out guid)) guid = Guid.NewGuid().ToString("N");
		DeviceGuids[deviceId] = guid;
		bool newer = Saves.TryGetValue(guid, out kept) && (int)JObject.Parse(kept.Substring(12))["numActions"] > (int)save["numActions"];
		if (!newer && !string.IsNullOrEmpty((string)save["guid"])) Saves[guid] = checksum + text;
		Log(string.Format("save guid={0} coins={1} level={2} actions={3} tuning={4}{5}", guid, save["numCoins"], save["xpLevel"],
			save["numActions"], q["tuning"], newer ? ": a save with more actions is kept, sent back" : ""));

		JObject reply = new JObject { ["rid"] = q["rid"], ["deviceId"] = deviceId };
		reply["gr"] = GuidReply(q, guid, newer, newer ? kept : null);
		if ((bool)q["tuning"])
		{
			JObject tuning = (JObject)Data["tuning"].DeepClone();
			// the coin packages travel as JSON text
			if (tuning["coinPurchaseData"] is JArray packages) tuning["coinPurchaseData"] = packages.ToString(Formatting.None);
			reply["t"] = tuning;
			reply["dt"] = Data["dynamicTuning"];
			reply["p"] = Data["promos"];
		}
		return Signed(reply, "");
	}

	// GuidResponse: guid, hasData, deviceId, date[, pdJson]
	JObject GuidReply(JObject q, string guid, bool hasData, string pdJson)
	{
		DateTime now = DateTime.UtcNow;
		var reply = new JObject { ["rid"] = q["rid"], ["guid"] = guid, ["hasData"] = hasData, ["deviceId"] = q["deviceId"], ["pdJson"] = pdJson, ["date"] = now };
		return Signed(reply, string.Join(",", guid, hasData, q["deviceId"], Date(now)) + (string.IsNullOrEmpty(pdJson) ? "" : "," + pdJson));
	}

	// FreeGiftResponse: guid, deviceId, each gift's hash text, rid
	JObject Gifts(JObject q)
	{
		string guid = (string)q["guid"];
		var gifts = new JArray();
		var text = new StringBuilder(guid + "," + q["deviceId"]);
		foreach (JObject g in Data["gifts"])
		{
			if (Claimed(guid).Contains((string)g["giftGuid"])) continue;
			JObject gift = (JObject)g.DeepClone();
			gift["guid"] = guid;
			gifts.Add(gift);
			// FreeGifts: guid, giftGuid, versionNumber, createdDate, prizeId, quantity, giftDescription, claimed, isAdmin, giftSource[, isProgressive]
			text.Append(",").Append(string.Join(",", guid, gift["giftGuid"], gift["versionNumber"], Date((DateTime)gift["createdDate"]), gift["prizeId"],
				gift["quantity"], gift["giftDescription"], Flag(gift, "claimed"), Flag(gift, "isAdmin"), gift["giftSource"]));
			if (Flag(gift, "isProgressive")) text.Append(",True");
		}
		text.Append(",").Append((int)q["rid"]);
		Log(string.Format("gifts guid={0} unclaimed={1}", guid, gifts.Count));
		return Signed(new JObject { ["rid"] = q["rid"], ["freeGifts"] = gifts, ["guid"] = guid, ["deviceId"] = q["deviceId"] }, text.ToString());
	}

	/// <summary>A LeaderboardScore (its hash checked as the game makes it); the reply is the player's TournamentUserScore.</summary>
	JObject Score(JObject q)
	{
		string guid = (string)q["g"], key = (string)q["k"];
		double score = (double)q["s"];
		string text = string.Join(",", guid, score.ToString("r"), key, q["t"], ((double)q["b"]).ToString(), q["v"], q["d"], q["m"]);
		if ((string)q["hash"] != Hash(text)) throw new InvalidDataException("the score's hash does not match");
		if (!Scores.ContainsKey(key)) Scores[key] = new Dictionary<string, JObject>();
		Scores[key][guid] = q;
		long rank = Ranked(key).FindIndex(s => (string)s["g"] == guid) + 1;
		Log(string.Format("score key={0} guid={1} score={2} rank={3}", key, guid, score, rank));
		var reply = new JObject
		{
			["rid"] = q["rid"], ["guid"] = guid, ["key"] = key, ["score"] = score, ["rank"] = rank, ["final"] = false,
			["endDate"] = DateTime.MinValue, ["coinPrize"] = 0, ["xpPrize"] = 0, ["machine"] = q["m"], ["displayName"] = q["d"], ["gifts"] = null,
		};
		// TournamentUserScore: guid, key, score, rank, final, endDate, coinPrize, xpPrize, gifts, machine, displayName, rid
		return Signed(reply, string.Join(",", guid, key, score.ToString("r"), rank, false, Date(DateTime.MinValue), 0, 0, "", q["m"], q["d"], q["rid"]));
	}

	List<JObject> Ranked(string key)
	{
		var list = new List<JObject>();
		if (Scores.ContainsKey(key)) list.AddRange(Scores[key].Values);
		list.Sort((a, b) => ((double)b["s"]).CompareTo((double)a["s"]));
		return list;
	}

	HashSet<string> Claimed(string guid)
	{
		if (!ClaimedGifts.ContainsKey(guid)) ClaimedGifts[guid] = new HashSet<string>();
		return ClaimedGifts[guid];
	}

	static bool Flag(JObject o, string name) { return (bool?)o[name] == true; }

	static string Date(DateTime dt) { return dt.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture); }

	static string Hash(string text)
	{
		return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).Substring(0, 12).ToLowerInvariant();
	}

	JObject Signed(JObject reply, string hashText)
	{
		reply["hash"] = BadHash ? "000000000000" : Hash(hashText);
		return reply;
	}
}
