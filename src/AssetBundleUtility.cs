/// <summary>
/// Where a theme's or promo's asset bundle lives, both on the content server and in the cache:
/// one folder per bundle, so wiping the folder drops the bundle's older files.
/// </summary>
public static class AssetBundleUtility
{
	// DownloadManager deletes the older package folders packages/1 to packages/5 on start
	private const string PACKAGES_FOLDER = "packages/6";
	// DownloadManager.DeletePromoFolder deletes this one
	private const string PROMOS_FOLDER = "promos-2";
	private const string BUNDLE_EXTENSION = ".unity3d";

	/// <summary>
	/// A theme bundle for this device's platform.
	/// </summary>
	public static string GetAssetBundleFileName(string name)
	{
		return GetAssetBundleFileName(name, null, HelperMethods.Platform, false, null);
	}

	/// <summary>
	/// folder/name_platform[_suffix].unity3d; a null folder means the bundle's own folder.
	/// </summary>
	public static string GetAssetBundleFileName(string name, string folder, string platform, bool isPromo, string suffix)
	{
		return (folder ?? GetAssetBundleFolder(name, isPromo)) + "/" + name + "_" + platform
			+ (string.IsNullOrEmpty(suffix) ? string.Empty : "_" + suffix) + BUNDLE_EXTENSION;
	}

	public static string GetAssetBundleFolder(string name, bool isPromo)
	{
		return (isPromo ? PROMOS_FOLDER : PACKAGES_FOLDER) + "/" + name;
	}
}
