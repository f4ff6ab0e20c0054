using UnityEngine;

/// <summary>
/// Book-keeping of the asset bundles the game has loaded; DownloadRequest drops a bundle here
/// before unloading it.
/// </summary>
public class AssetBundleManager
{
	public AssetBundleManager()
	{
		// the list of loaded bundles is kept by the downloads job (issue 12)
	}

	public static void removeBundle(AssetBundle bundle)
	{
		// nothing is kept per bundle yet (downloads job, issue 12)
	}
}
