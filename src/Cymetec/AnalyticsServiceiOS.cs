/*
 * iOS analytics service that sends the advertising ID, vendor ID and bundle version as device
 * properties, each only when it differs from the copy saved in PlayerPrefs. It also fills the
 * registration payload synchronously, with no waiting step.
 */
namespace Cymetec
{
    public class AnalyticsServiceiOS : AnalyticsService
    {
        public AnalyticsServiceiOS()
        {
        }

        protected override void CreateBatchRepository()
        {
            // Supplies the iOS-specific batch repository that the base class keeps in
            // batchRepository.
            this.batchRepository = new iOSEventBatchRepository();
        }

        protected override void TrackStandardProperties()
        {
            base.TrackStandardProperties();

            string adID = NativeInfo.GetAdId(false);

            if (adID != UnityEngine.PlayerPrefs.GetString("Cymetec.Analytics.sys.advertising_id"))
            {
                SetDeviceProperty("sys.advertising_id", adID);
                UnityEngine.PlayerPrefs.SetString("Cymetec.Analytics.sys.advertising_id", adID);
            }

            string vendorID = NativeInfo.GetIdForVendor(false);

            if (vendorID != UnityEngine.PlayerPrefs.GetString("Cymetec.Analytics.sys.vendor_id"))
            {
                SetDeviceProperty("sys.vendor_id", vendorID);
                UnityEngine.PlayerPrefs.SetString("Cymetec.Analytics.sys.vendor_id", vendorID);
            }

            string buildNumber = NativeInfo.GetAppBuildNumber(false);

            if (buildNumber != UnityEngine.PlayerPrefs.GetString("Cymetec.Analytics.sys.ios_bundle_version"))
            {
                // The build number is sent as text as-is, with no integer parsing.
                SetDeviceProperty("sys.ios_bundle_version", buildNumber);
                UnityEngine.PlayerPrefs.SetString("Cymetec.Analytics.sys.ios_bundle_version", buildNumber);
            }
        }
		
		protected override System.Collections.IEnumerator PopulateRegistrationProperties(System.Collections.Generic.Dictionary<string, object> registrationProperties)
		{
			// All keys are set before the coroutine's first step, and yield break ends it without
			// yielding, so callers see it complete on its first advance.
			registrationProperties ["sys.advertising_id"] = NativeInfo.GetAdId (false);
			registrationProperties ["sys.vendor_id"] = NativeInfo.GetIdForVendor (false);
			registrationProperties ["sys.platform"] = "ios";
			registrationProperties ["sys.store"] = "Apple";
			yield break;
		}
    }
}
