/*
 * Single entry point for analytics events, which does nothing while isEnabled is false. An event
 * whose mmpName is "IAP" is first recorded as a verified purchase and the data is saved. The event
 * then goes to the game's own server unless the caller opts out. After that, some kinds are also
 * passed to outside trackers: IAP purchases to Facebook and the platform payment calls, ftue
 * events with a numeric sub6, level-up play events and tournament starts. InitTokens only sets the
 * initialized flag.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

using UnityEngine;
using JsonFx.Json;

public static class TrackingEngine
{
	private static bool _initialized = false;
	public static bool isEnabled = true;
	public static bool isSandbox = true;

	private static void InitTokens()
	{
		_initialized = true;
	}

	public static void UploadEvent(TrackingEvent e, bool sendToOurTrackingSystem = true)
	{
		if (!isEnabled)
		{
			return;
		}

		// The purchase is recorded only when the persister, its data and the IAP manager all
		// exist; otherwise this step is skipped and the upload still happens.
		if (e.mmpName == "IAP" && 
			DataPersister.instance != null && DataPersister.instance._data != null && 
			IAPManager.instance != null)
		{
			IAPManager.instance.AddPurchasedSkuVerified(e.sku, e.usd, e.txt_val);
			DataPersister.instance.SaveData(true, false);
		}

		if (!_initialized)
		{
			InitTokens();
		}

		if (sendToOurTrackingSystem)
		{
			RemoteSaves.instance.UploadUserEvent(e);
		}
		
		if (!string.IsNullOrEmpty(e.mmpName) && e.mmpName == "IAP")
		{
			SocialNetworkFacebook.LogPurchase(e);
		}

        if (e.cat == TrackingEventCategory.ftue)
        {
            int fteFlowIndex = -1;

            // Only an ftue event whose sub6 parses as an integer is forwarded; other ftue events
            // are skipped here.
            if (int.TryParse(e.sub6, out fteFlowIndex))
            {
                Cymetec.CymetecPlatform.Instance.TrackFteFlow(fteFlowIndex);
            }
        }

        if (e.cat == TrackingEventCategory.play && e.sub2 == TrackingEventSub2.level_up)
        {
            int levelLog = -1;

            // The first argument is the level before this one: sub6 "7" sends "6", "xp_level",
            // "7".
            if (int.TryParse(e.sub6, out levelLog))
            {
                Cymetec.CymetecPlatform.Instance.TrackLevelUp( (levelLog - 1).ToString(), "xp_level", e.sub6);
            }
        }

        if (e.cat == TrackingEventCategory.tournament && e.sub1 == TrackingEventSub1.start)
        {
            Dictionary<string, object> trackingData = new Dictionary<string, object>();

            if (SlotMachine.instance != null)
            {
                trackingData["machine_id"] = SlotMachine.instance._id;
            }

            Cymetec.CymetecPlatform.Instance.TrackCustomEvent("TournamentStart", trackingData);
        }

        if (e.mmpName == "IAP")
        {
            // Rounds to the nearest whole cent. For example, 19.99 gives 1999.
            int priceInCents = (int)System.Math.Round(e.usd * 100.0);
            Cymetec.CymetecPlatform.Instance.TrackPayment(true, 
                string.Empty, //data
                priceInCents, //price
                priceInCents, //purchase_price
                "USD", 
                string.Empty, //receipt_data
                string.Empty, //receipt_data_sig
                "com.example.slotsgame", //product_id
                e.sku, //transaction_id
                string.Empty, //ssp_response
                e.dev ? "sandbox" : string.Empty);

            // The dev flag marks a sandbox purchase, both in the payment call above and as
            // "Purchase-sandbox" in the transaction name.
            Cymetec.CymetecPlatform.Instance.TrackGameTransaction("Purchase" + (e.dev ? "-sandbox" : string.Empty), 
                string.Empty, 
                e.txt_val, 
                string.Empty, 
                new string[] { e.sku }, 
                new string[] { "none" }, 
                new int[1], 
                new int[1]);
        }
	}
}
