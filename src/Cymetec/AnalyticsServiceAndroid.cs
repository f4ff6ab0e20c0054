/*
 * Android analytics service that sends device identifiers as device properties and fills the
 * registration payload. TrackStandardProperties runs the base tracking first, then reads each
 * identifier from NativeInfo and sends it only when it differs from the copy saved in PlayerPrefs.
 * PopulateRegistrationProperties is a coroutine: it fills the identifiers at once, then waits for
 * CymetecPlatform's Google Play advertising ID before finishing.
 */
namespace Cymetec
{
    public class AnalyticsServiceAndroid : AnalyticsService
    {
        public AnalyticsServiceAndroid()
        {
        }

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void CreateBatchRepository()
        {
            // Supplies the Android-specific batch repository that the base class keeps in
            // batchRepository.
            this.batchRepository = new AndroidEventBatchRepository();
        }

        protected override void TrackStandardProperties()
        {
            base.TrackStandardProperties();

            // Each identifier follows the same pattern: compare with the last value saved under
            // "Cymetec.Analytics." plus the property key, and only on a difference send it and
            // save it, so an unchanged value is not resent on every launch.
            string imei = NativeInfo.GetIMEI(false);

            if (imei != UnityEngine.PlayerPrefs.GetString("Cymetec.Analytics.sys.imei"))
            {
                SetDeviceProperty("sys.imei", imei);
                UnityEngine.PlayerPrefs.SetString("Cymetec.Analytics.sys.imei", imei);
            }

            string serialNumber = NativeInfo.GetSerialNumber(false);

            if (serialNumber != UnityEngine.PlayerPrefs.GetString("Cymetec.Analytics.sys.serial"))
            {
                SetDeviceProperty("sys.serial", serialNumber);
                UnityEngine.PlayerPrefs.SetString("Cymetec.Analytics.sys.serial", serialNumber);
            }

            string androidID = NativeInfo.GetAndroidID(false);

            if (androidID != UnityEngine.PlayerPrefs.GetString("Cymetec.Analytics.sys.android_id"))
            {
                SetDeviceProperty("sys.android_id", androidID);
                UnityEngine.PlayerPrefs.SetString("Cymetec.Analytics.sys.android_id", androidID);
            }

            string macAddress = NativeInfo.GetMacAddress(false);

            if (macAddress != UnityEngine.PlayerPrefs.GetString("Cymetec.Analytics.sys.mac_address"))
            {
                SetDeviceProperty("sys.mac_address", macAddress);
                UnityEngine.PlayerPrefs.SetString("Cymetec.Analytics.sys.mac_address", macAddress);
            }

            string versionCode = NativeInfo.GetAppBuildNumber(false);

            if (versionCode != UnityEngine.PlayerPrefs.GetString("Cymetec.Analytics.sys.android_version_code"))
            {
                int code = 0;

                // Sent as an int when the text parses, for example "42" becomes 42; otherwise the
                // raw text is sent. PlayerPrefs always keeps the raw string, so the next
                // comparison is on text.
                if (int.TryParse(versionCode, out code) == true)
                {
                    SetDeviceProperty("sys.android_version_code", code);
                }
                else
                {
                    SetDeviceProperty("sys.android_version_code", versionCode);
                }

                UnityEngine.PlayerPrefs.SetString("Cymetec.Analytics.sys.android_version_code", versionCode);
            }
        }
		
		protected override System.Collections.IEnumerator PopulateRegistrationProperties(System.Collections.Generic.Dictionary<string, object> registrationProperties)
		{
			registrationProperties["sys.imei"] = NativeInfo.GetIMEI(false);
			registrationProperties["sys.serial"] = NativeInfo.GetSerialNumber(false);
			registrationProperties["sys.android_id"] = NativeInfo.GetAndroidID(false);
			registrationProperties["sys.mac_address"] = NativeInfo.GetMacAddress(false);
			registrationProperties["sys.store"] = "Google";

			// Polls once per frame for the ad ID and gives up once Time.time has advanced more
			// than 10 seconds, logging a warning; registration then goes ahead without the ID.
			float begin = UnityEngine.Time.time;	
			while (CymetecPlatform.Instance.GooglePlayAdId == null)
			{
				yield return null;
				if ((UnityEngine.Time.time - begin) > 10)
				{
					FC.Debug.LogWarning("Timeout waiting for Google Play Ad Id");
					break;
				}
			}
			
			// The ID is added only when it is non-null, non-empty and not "none", so after a
			// timeout the key is absent rather than null.
			if (CymetecPlatform.Instance.GooglePlayAdId != null
 				&& CymetecPlatform.Instance.GooglePlayAdId.Length > 0
 				&& CymetecPlatform.Instance.GooglePlayAdId != "none")
			{
				registrationProperties["sys.google_advertising_id"] = CymetecPlatform.Instance.GooglePlayAdId;
			}
			registrationProperties["sys.platform"] = "android";
		}
    }
}
