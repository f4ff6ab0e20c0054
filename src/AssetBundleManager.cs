using UnityEngine;

/// <summary>
/// The asset bundles' manager. Each DownloadRequest keeps its own loaded bundle and tells the
/// manager here when it lets one go, before unloading it; the manager keeps no bundles itself.
/// </summary>
public class AssetBundleManager
{
	public static void removeBundle(AssetBundle bundle)
	{
		FC.Debug.Log("AssetBundleManager: removed bundle " + bundle.name);
	}
}
