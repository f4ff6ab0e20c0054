// Stand-in for the Helpshift SDK's entry point (Helpshift.HelpshiftSdk): no help desk is reached.
// Each call is recorded (Calls, and the last metadata given) and logged as one line; calls that
// answer something answer the SDK's empty default.
using System.Collections.Generic;

namespace Helpshift
{
	public class HelpshiftSdk
	{
		static HelpshiftSdk _instance;

		/// <summary>Every call made, in order, as "name arg, arg".</summary>
		public readonly List<string> Calls = new List<string>();
		/// <summary>The last metadata handed to updateMetaData.</summary>
		public Dictionary<string, object> MetaData;

		HelpshiftSdk() { }

		public static HelpshiftSdk getInstance()
		{
			if (_instance == null) _instance = new HelpshiftSdk();
			return _instance;
		}

		void Record(string call)
		{
			Calls.Add(call);
			UnityEngine.Debug.Log("Helpshift: " + call);
		}

		static string Keys(Dictionary<string, object> config)
		{
			return config == null ? "" : string.Join(",", config.Keys);
		}

		public void install(string apiKey, string domainName, string appId, Dictionary<string, object> config) { Record("install " + domainName + ", " + appId); }
		public void setUserIdentifier(string userIdentifier) { Record("setUserIdentifier " + userIdentifier); }
		public void registerSessionDelegates() { Record("registerSessionDelegates"); }
		public void registerForPush(string senderId) { Record("registerForPush " + senderId); }
		public void setNameAndEmail(string userName, string email) { Record("setNameAndEmail " + userName + ", " + email); }

		/// <summary>No help desk, so no unread messages: 0.</summary>
		public int getNotificationCount(bool isAsync)
		{
			Record("getNotificationCount " + isAsync);
			return 0;
		}

		public void showFAQs(Dictionary<string, object> config) { Record("showFAQs " + Keys(config)); }
		public void showSingleFAQ(string questionPublishId, Dictionary<string, object> config) { Record("showSingleFAQ " + questionPublishId + ", " + Keys(config)); }
		public void showFAQSection(string sectionPublishId) { Record("showFAQSection " + sectionPublishId); }

		public void updateMetaData(Dictionary<string, object> metaData)
		{
			MetaData = metaData;
			var entries = new List<string>();
			if (metaData != null)
				foreach (var pair in metaData)
					entries.Add(pair.Key + "=" + (pair.Value is string[] tags ? "[" + string.Join(",", tags) + "]" : pair.Value));
			Record("updateMetaData " + string.Join(", ", entries));
		}
	}
}
