/*
 * Holds one analytics event that JsonFx turns into JSON for upload. Every instance starts with the
 * game id, the current machine name and the release version, because the other constructors chain
 * to the default one. Call sites fill only the fields their event type needs, using object
 * initializers. TrackingEngine routes an event by its cat, sub1, sub2, sub6 and mmpName fields.
 */
using System;
using System.Security.Cryptography;

using UnityEngine;
using JsonFx.Json;

public class TrackingEvent
{
	/// <summary>
	/// The major part of AppVersion.BaseVersion, parsed once by the static constructor; "3.14.2"
	/// gives 3. The first dot-separated part has to parse as an integer.
	/// </summary>
	private static int release_version_cached;

	public TrackingEvent()
	{
		gameId = "sv";
		machine = HelperMethods.CurrentSlotMachineName;
		release_version = release_version_cached;
	}

	public TrackingEvent(TrackingEventCategory cat) : this()
	{
		this.cat = cat;
	}

	public TrackingEvent(TrackingEventCategory cat, TrackingEventType evt) : this()
	{
		this.cat = cat;
		this.evt = evt;
	}

	static TrackingEvent()
	{
		string[] split = AppVersion.BaseVersion.Split('.');
		release_version_cached = int.Parse(split[0]);
	}

	// Shared event fields
	public string gameId { get; set; }
	/// <summary>
	/// TrackingEngine uses this to pick which outside trackers also receive the event.
	/// </summary>
	public TrackingEventCategory cat { get; set; }
	public TrackingEventType evt { get; set; }
	public TrackingEventSub1 sub1 { get; set; }
	public TrackingEventSub2 sub2 { get; set; }	
	public string sub3 { get; set; }
	public string sub4 { get; set; }
	public string sub5 { get; set; }
	/// <summary>
	/// For ftue and level-up events TrackingEngine parses this as an integer; Tracking writes an
	/// objective's enum name here.
	/// </summary>
	public string sub6 { get; set; }

	public double val { get; set; }
	public double val2 { get; set; }
	public string txt_val { get; set; }
	public double cnt { get; set; }

	public string playerGuid { get; set; }
	public string deviceId { get; set; }

	public string playerFbId { get; set; }
	public string target_playerGuid { get; set; }
	public string target_fbId { get; set; }
	public string fb_req_id { get; set; }

	public int version_number { get; set; }
	public int release_version { get; set; }
	public string platform { get; set; }

	public bool is_payer { get; set; }
	public double bank_balance { get; set; }
	public double experience { get; set; }
	public int level { get; set; }
	public int themesUnlocked { get; set; }

	// Ignored event fields (kept in memory only)
	[JsonIgnore] public bool dev { get; set; }
	/// <summary>
	/// "IAP" here makes TrackingEngine record the purchase and send the payment calls.
	/// </summary>
	[JsonIgnore] public string mmpName { get; set; }

	public bool success { get; set; }
	public float secs { get; set; }

	/// <summary>
	/// TrackingEngine rounds this to whole cents for the payment call.
	/// </summary>
	public double usd { get; set; }
	public double discount { get; set; }
	
	/// <summary>
	/// Callers cast float or double amounts into these ulong fields, so any fraction is dropped.
	/// </summary>
	public ulong bet { get; set; }
	public ulong spins { get; set; }
	public ulong wins { get; set; }	
	/// <summary>
	/// Spin batches put the total won in coin_source and the total bet in coin_sink.
	/// </summary>
	public ulong coin_source { get; set; }
	public ulong coin_sink { get; set; }
	public ulong exp_source { get; set; }
	public ulong win_multiple { get; set; }
	public ulong win { get; set; }

	public ulong value_add { get; set; }
	public ulong vip_exp_source { get; set; }
	public ulong vip_exp_sink { get; set; }

	public ulong key_source { get; set; }
	public ulong keys { get; set; }
	public ulong vip_bonus { get; set; }
	public ulong vip_exp { get; set; }
	public ulong vip_lvl { get; set; }

	public string tournament { get; set; }
	/// <summary>
	/// Spin batches set this to 0 when they carry no tournament key.
	/// </summary>
	public int tournament_length { get; set; }
	public ulong tournament_score { get; set; }
	public ulong tournament_rank { get; set; }
	public ulong tournament_gems_source { get; set; }
	public string tournament_key { get; set; }

	public string machine { get; set; }
	public string previous_machine { get; set; }

	public string feature { get; set; }
	public string reward_1 { get; set; }
	public string reward_2 { get; set; }

	public string store { get; set; }
	public string sku { get; set; }

	public string refer { get; set; }
	public string promo { get; set; }
	public string option { get; set; }

	public string page { get; set; }
	public string dialog { get; set; }
	public string action { get; set; }

	// Beneath is mmp event data.

	public string TrackerToken { get; set; }
	public string TrackerName { get; set; }
	public string Network { get; set; }
	public string Campaign { get; set; }
	public string AdGroup { get; set; }
	public string Creative { get; set; }
	public string ClickLabel { get; set; }

	public string AdjustDeviceId { get; set; }
	public string AndroidId { get; set; }

	public string segment { get; set; }
	public string interaction { get; set; }
	public string network { get; set; }

	/// <summary>
	/// Holds a spin batch's forced result, or null when it has none.
	/// </summary>
	public string is_forced { get; set; }
}
