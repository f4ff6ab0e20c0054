using System.Collections.Generic;

/// <summary>
/// Once fully loaded, fetches the bundles of locked themes one at a time while nothing else
/// downloads; a theme whose download failed is not asked for again this run.
/// </summary>
public static class BackgroundThemeDownloader
{
	private static HashSet<string> _failed = new HashSet<string>();

	public static void Start()
	{
		DownloadManager.instance._onEmptyQueue += DownloadNext;
		DownloadNext();
	}

	private static void DownloadNext()
	{
		DownloadManager downloads = DownloadManager.instance;
		if (downloads.IsAnythingDownloading())
		{
			return;
		}
		foreach (SlotMachineLobbyConfig theme in GameSettings.instance._themes)
		{
			string id = theme._id;
			if (!_failed.Contains(id) && !DataPersister.instance._data.IsMachineUnlocked(id) && !downloads.IsThemeDownloaded(id))
			{
				FC.Debug.Log("BackgroundThemeDownloader: downloading " + id);
				DownloadRequest req = downloads.DownloadThemeInBackground(id);
				req._callbacks[DownloadRequestSource.Dummy]._errorCb = failed => _failed.Add(id);
				return;
			}
		}
	}
}
