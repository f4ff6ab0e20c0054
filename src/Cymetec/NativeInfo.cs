namespace Cymetec
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Net.NetworkInformation;
    using UnityEngine;

    /// <summary>
    /// Device and app facts for analytics and support, as this desktop build can know them. Ids a
    /// desktop does not have (advertising, vendor, device, Android ids) are made once and kept in
    /// PlayerPrefs under "Cymetec.Editor.*", which AnalyticsService.Uninstall deletes.
    /// With useCache, a value read before is answered again without asking the system.
    /// </summary>
    public static class NativeInfo
    {
        /// <summary>
        /// The platform and store name sent at registration by platforms without their own.
        /// </summary>
        public const string OtherPlatform = "other";

        private static readonly Dictionary<string, string> cache = new Dictionary<string, string>();

        public static string GetOSVersion(bool useCache = false)
        {
            return Read("os_version", useCache, () => SystemInfo.operatingSystem);
        }

        public static string GetAppVersion(bool useCache = false)
        {
            return Read("app_version", useCache, () => AppVersion.BaseVersion);
        }

        public static string GetAppBuildNumber(bool useCache = false)
        {
            return Read("app_build_number", useCache, () => typeof(NativeInfo).Assembly.GetName().Version.Revision.ToString());
        }

        public static string GetPackageName(bool useCache = false)
        {
            return Read("package_name", useCache, () => typeof(NativeInfo).Assembly.GetName().Name);
        }

        public static string GetLocale(bool useCache = false)
        {
            return Read("locale", useCache, () => CultureInfo.CurrentCulture.Name);
        }

        public static string GetDeviceModel(bool useCache = false)
        {
            return Read("device_model", useCache, () => SystemInfo.deviceModel);
        }

        public static string GetSerialNumber(bool useCache = false)
        {
            return Read("serial", useCache, () => Environment.MachineName);
        }

        /// <summary>
        /// The first active, non-loopback network adapter's hardware address as "AA:BB:CC:DD:EE:FF", or "" if
        /// there is none.
        /// </summary>
        public static string GetMacAddress(bool useCache = false)
        {
            return Read("mac_address", useCache, () =>
            {
                foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    byte[] address = adapter.GetPhysicalAddress().GetAddressBytes();
                    if (adapter.OperationalStatus == OperationalStatus.Up && adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback
                        && address.Length == 6 && Array.Exists(address, b => b != 0))
                    {
                        return BitConverter.ToString(address).Replace('-', ':');
                    }
                }
                return string.Empty;
            });
        }

        public static string GetIMEI(bool useCache = false)
        {
            return Read("imei", useCache, () => KeptId("Cymetec.Editor.DeviceId"));
        }

        public static string GetAndroidID(bool useCache = false)
        {
            return Read("android_id", useCache, () => KeptId("Cymetec.Editor.AndroidId"));
        }

        public static string GetAdId(bool useCache = false)
        {
            return Read("ad_id", useCache, () => KeptId("Cymetec.Editor.AdId"));
        }

        public static string GetIdForVendor(bool useCache = false)
        {
            return Read("vendor_id", useCache, () => KeptId("Cymetec.Editor.VendorId"));
        }

        private static string Read(string key, bool useCache, Func<string> read)
        {
            string value;
            if (useCache && cache.TryGetValue(key, out value))
            {
                return value;
            }
            value = read();
            cache[key] = value;
            return value;
        }

        private static string KeptId(string prefKey)
        {
            if (!PlayerPrefs.HasKey(prefKey))
            {
                PlayerPrefs.SetString(prefKey, Guid.NewGuid().ToString());
            }
            return PlayerPrefs.GetString(prefKey);
        }
    }
}
