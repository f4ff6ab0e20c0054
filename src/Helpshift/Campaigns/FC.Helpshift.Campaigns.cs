using System;
using System.Collections.Generic;

namespace Helpshift.Campaigns {
	public class HelpshiftCampaigns {

		private HelpshiftCampaigns () {
		}
		
		private static HelpshiftCampaigns instance = null;
		private static HelpshiftCampaignsAndroid nativeSdk;

		/// <summary>
		/// Get the singleton instance of the campaigns API.
		/// </summary>
		public static HelpshiftCampaigns getInstance() {
			// Created on the first call together with the native bridge, so any instance this
			// returns already has nativeSdk set for the AddProperty calls.
			if (instance == null) {
				instance = new HelpshiftCampaigns();
				nativeSdk = new HelpshiftCampaignsAndroid();
			}
			return instance;
		}

		/// <summary>
		/// Add a property to the user to be used for campaign targeting with an int value.
		/// </summary>
		/// <param name='key'> Key / Property name to be added.</param>
		/// <param name='value'> Int value of the property.</param>
		public bool AddProperty(string key, int value) {
			// Every overload only forwards to the native bridge and passes its result back
			// unchanged.
			return nativeSdk.AddProperty(key, value);
		}

		/// <summary>
		/// Add a property to the user to be used for campaign targeting with a string value.
		/// </summary>
		/// <param name='key'> Key / Property name to be added.</param>
		/// <param name='value'> String value of the property.</param>
		public bool AddProperty(string key, string value) {
			return nativeSdk.AddProperty(key, value);
		}

		/// <summary>
		/// Add a property to the user to be used for campaign targeting with a bool value.
		/// </summary>
		/// <param name='key'> Key / Property name to be added.</param>
		/// <param name='value'> Bool value of the property.</param>
		public bool AddProperty(string key, bool value) {
			return nativeSdk.AddProperty(key, value);
		}

		/// <summary>
		/// Add a property to the user to be used for campaign targeting with a DateTime value.
		/// </summary>
		/// <param name='key'> Key / Property name to be added.</param>
		/// <param name='value'> DateTime value of the property.</param>
		public bool AddProperty(string key, DateTime value) {
			return nativeSdk.AddProperty(key, value);
		}

		/// <summary>
		/// Add properties to the user to be used for campaign targeting from a Dictionary value.
		/// </summary>
		/// <param name='value'> Dictionary<string, object> value.</param>
		public string[] AddProperties(Dictionary<string, object> value) {
			// Adds the whole dictionary in one native call rather than one AddProperty call per
			// key.
			return nativeSdk.AddProperties(value);
		}

	}
}
