// Stand-in for the Helpshift Campaigns SDK's Android bridge (Helpshift.Campaigns.
// HelpshiftCampaignsAndroid): no campaign server is reached. The properties it is given are kept in
// Properties and logged as one line each.
using System;
using System.Collections.Generic;

namespace Helpshift.Campaigns
{
	public class HelpshiftCampaignsAndroid
	{
		/// <summary>Every property added, by key (the last value wins).</summary>
		public static readonly Dictionary<string, object> Properties = new Dictionary<string, object>();

		static bool Keep(string key, object value)
		{
			if (string.IsNullOrEmpty(key)) return false;
			Properties[key] = value;
			UnityEngine.Debug.Log("Helpshift: AddProperty " + key + "=" + value);
			return true;
		}

		public bool AddProperty(string key, int value) { return Keep(key, value); }
		public bool AddProperty(string key, string value) { return Keep(key, value); }
		public bool AddProperty(string key, bool value) { return Keep(key, value); }
		public bool AddProperty(string key, DateTime value) { return Keep(key, value); }

		/// <summary>Keeps each entry; answers the keys that could not be kept (empty keys).</summary>
		public string[] AddProperties(Dictionary<string, object> values)
		{
			var rejected = new List<string>();
			if (values != null)
				foreach (var pair in values)
					if (!Keep(pair.Key, pair.Value)) rejected.Add(pair.Key);
			return rejected.ToArray();
		}
	}
}
