using System;
using System.Text;
using UnityEngine;
using MATSDK;

namespace Cymetec
{

	// Handles the format of the User ID in very specific way to combine a User ID and a
	// Device Token to provide a more complete User ID that can be used by advertisers
	// and affilitates in a way that is more trackable and also more flexible if account
	// information needs to change.
	internal class MATUserIdUtil
	{
		string _userId = String.Empty;
		string _deviceToken = String.Empty;
		
		public MATUserIdUtil ()
		{
		}

		public bool UserIdIsSet {
			get {
				return !String.IsNullOrEmpty(_userId);
			}
		}

		public bool DeviceTokenIsSet {
			get {
				return !String.IsNullOrEmpty(_deviceToken);
			}
		}

		public string UserId {
			// Null or empty clears this part, and every assignment re-sends the combined value.
			set {
				_userId = value;
				CommitMATValue();
			}
		}

		public string DeviceToken {
			set {
				_deviceToken = value;
				CommitMATValue();
			}
		}

		/// <summary>
		/// With neither part set, an empty string is still sent, replacing any earlier value.
		/// </summary>
		void CommitMATValue(){
			
			StringBuilder userIdStringBuilder = new StringBuilder();
			if(!String.IsNullOrEmpty(_userId) && !String.IsNullOrEmpty(_deviceToken)){
				userIdStringBuilder.Append("user_id=" + _userId);
				userIdStringBuilder.Append("&");
				userIdStringBuilder.Append("device_token=" + _deviceToken);
			} else if(!String.IsNullOrEmpty(_userId)){
				userIdStringBuilder.Append("user_id=" + _userId);
			} else if(!String.IsNullOrEmpty(_deviceToken)){
				userIdStringBuilder.Append("device_token=" + _deviceToken);
			}
			
			FC.Debug.Log("Attribution - CommitMATValue (for UserId field):" + userIdStringBuilder.ToString());
			// The whole string is escaped, so "=" and "&" are sent as %3D and %26. For example,
			// "user_id=42&device_token=ab" becomes "user_id%3D42%26device_token%3Dab".
			MATBinding.SetUserId(Uri.EscapeDataString(userIdStringBuilder.ToString()));
		}
	}
}
