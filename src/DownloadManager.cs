/*
 * Keeps one file download in flight at a time and queues the rest, serving files already on disk
 * straight to their callbacks. DownloadFile is the entry point. It checks the disk cache first,
 * then merges a repeat request for the same filename into the queued or running request, and
 * otherwise starts DownloadFileCor or enqueues a new request. DownloadFileCor polls the WWW,
 * reports progress, turns the bytes into a texture or asset bundle, saves them through _disk and
 * runs success callbacks. On failure it re-enqueues the request after a delay. DownloadFileEnd
 * clears _currentDownload and hands the next queued request back to DownloadFile through
 * ProcessQueue, so the three share _currentDownload, _queue and _downloads, and Awake must run
 * first to create _disk.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class DownloadManager : MonoBehaviour
{
	public bool _dummy = false;
	/// <summary>
	/// Disk store behind every cache check, write and delete by filename; it is created in Awake,
	/// so calls made before Awake find it null.
	/// </summary>
	private FCDiskUtility _disk = null;
	/// <summary>
	/// Set in Awake to the most recently awakened component, giving static access to the manager.
	/// </summary>
	public static DownloadManager instance = null;
	
	/// <summary>
	/// The single request whose WWW is in flight; null means idle, and DownloadFileEnd resets it
	/// before the queue advances.
	/// </summary>
	public DownloadRequest _currentDownload = null;
	/// <summary>
	/// FIFO of requests waiting while another runs; ProcessQueue takes one off each time a download
	/// ends.
	/// </summary>
	public Queue<DownloadRequest> _queue = new Queue<DownloadRequest>();
	/// <summary>
	/// Requests keyed by filename that are cached or downloading; DownloadFileCor refuses to start
	/// a filename already here, so DeleteFile and DeleteDirectory must remove entries before a file
	/// can be fetched again.
	/// </summary>
	public Dictionary<string, DownloadRequest> _downloads = new Dictionary<string, DownloadRequest>();
	
	/// <summary>
	/// Raised by ProcessQueue when a download ends and nothing is waiting.
	/// </summary>
	public event Action _onEmptyQueue;

	/// <summary>
	/// Folder numbers under "packages/" removed on every Awake by DeleteOldCacheFolders.
	/// </summary>
	public static readonly int[] DELETE_PACKAGES = new int[] { 1, 2, 3, 4, 5 };

	/// <summary>
	/// Receives every progress percent of whichever request is in flight, in addition to that
	/// request's own status callbacks.
	/// </summary>
	private event Action<DownloadRequest, int> _globalDownloadStatus;
	public void AddGlobalDownloadStatusCb(Action<DownloadRequest, int> cb)
	{
		_globalDownloadStatus += cb;
	}
	public void RemoveGlobalDownloadStatusCb(Action<DownloadRequest, int> cb)
	{
		_globalDownloadStatus -= cb;
	}

	void Awake()
	{
		// _disk must exist before DeleteOldCacheFolders, because DeleteDirectory uses it.
		_disk = new FCDiskUtility(true);
		AssetBundleManager ABmanager = new AssetBundleManager();
		
		instance = this;
		DeleteOldCacheFolders();
	}

	/// <summary>
	/// Builds a path per number, for example 3 becomes "packages/3", and drops its registry entries
	/// and disk folder.
	/// </summary>
	private void DeleteOldCacheFolders()
	{
		foreach (var pack in DELETE_PACKAGES)
		{
			DeleteDirectory("packages/" + pack.ToString());
		}
	}

	public void DeletePromoFolder()
	{
		DeleteDirectory("promos-2");
	}

	/// <summary>
	/// Lowercases the theme and strips spaces, so "Ocean Blue" becomes "oceanblue". A null theme
	/// logs an error and returns an empty string, which IsThemeDownloaded treats as not downloaded.
	/// </summary>
	public static string GetThemePackageFilename(string theme)
	{
		// hide the logic for asset bundle vs assets bundle plugin here.
		if (theme != null)
		{
			return AssetBundleUtility.GetAssetBundleFileName(theme.ToLower().Replace(" ", string.Empty));
		}
		FC.Debug.LogError("Theme is null");
		return string.Empty;
	}

	public static string GetPromoPackageFilename(string promo)
	{
		// The promo name is passed unchanged, unlike themes, together with the platform and the
		// "2x" argument.
		var retVal = AssetBundleUtility.GetAssetBundleFileName(promo, null, HelperMethods.Platform, true, "2x");
		return retVal;
	}

	/// <summary>
	/// Uses the same normalization as GetThemePackageFilename so both resolve the same theme; a
	/// null theme throws here, since ToLower is called on it.
	/// </summary>
	public static string GetThemePackageDirectory(string theme)
	{
		return AssetBundleUtility.GetAssetBundleFolder(theme.ToLower().Replace(" ", string.Empty), false);
	}

	public static string GetPromoPackageDirectory(string promo)
	{
		return AssetBundleUtility.GetAssetBundleFolder(promo, true);
	}

	public bool IsThemeDownloaded(string theme)
	{
		if (string.IsNullOrEmpty(theme)) return false;
		string filename = GetThemePackageFilename(theme);
		return !string.IsNullOrEmpty(filename) ? IsFileDownloaded(filename) : false;
	}
	
	/// <summary>
	/// The path is relative to the disk store; the result is true only when _disk resolves it to an
	/// existing full path.
	/// </summary>
	public bool IsFileDownloaded(string path)
	{
		return _disk.GetFullPathIfExists(path) != null;
	}

	/// <summary>
	/// Retry the download after a delay. Try one of each type of callback based on source.
	/// </summary>
	/// <returns>The download cor.</returns>
	/// <param name="source">Source.</param>
	public IEnumerator RetryDownloadCor(string filename, string theme, DownloadRequestSource source, Dictionary<DownloadRequestSource, DownloadRequestCallbackGroup> callbacks, DownloadFlags downloadType, int retryCount)
	{
		FC.Debug.Log("RetryDownloadCor: " + theme + ", " + filename);

		// Removes both the registry entry and the file, so the re-issued request misses
		// DownloadFile's cache branch and fetches the file again.
		DeleteFile(filename);
		
		// Fixed three-second pause before the request is re-issued.
		yield return new WaitForSeconds(3f);
		foreach(var kvp in callbacks)
		{
			// Theme requests go through DownloadTheme, which rebuilds the filename from the theme
			// and resets the flags to AssetBundle|Theme; other requests keep their filename and
			// flags.
			if((downloadType & DownloadFlags.Theme) == DownloadFlags.Theme)
			{
				DownloadTheme(theme, kvp.Key, kvp.Value, retryCount);
			}
			else
			{
				DownloadFile(filename, kvp.Key, kvp.Value, downloadType, theme, retryCount: retryCount);
			}
		}
	}

	public bool IsAnythingDownloading()
	{
		return _currentDownload != null || _queue.Count > 0;
	}

	/// <summary>
	/// Searches the queue before the current download and compares _theme exactly, which holds the
	/// raw theme string passed in, not the normalized one.
	/// </summary>
	public DownloadRequest IsThemeDownloading(string theme)
	{
		foreach (var queueTheme in _queue)
		{
			if (queueTheme._theme == theme)
				return queueTheme;
		}
		if (_currentDownload != null && _currentDownload._theme == theme)
			return _currentDownload;

		return null;
	}

	/// <summary>
	/// Registers an empty callback group under the Dummy source. The Background flag lets a later
	/// foreground request clear the flag, or dispose this WWW if it is running.
	/// </summary>
	public DownloadRequest DownloadThemeInBackground(string theme, int retryCount = 0)
	{
		string filename = GetThemePackageFilename(theme);
		DownloadRequest req = DownloadFile(filename, DownloadRequestSource.Dummy, new DownloadRequestCallbackGroup(), DownloadFlags.AssetBundle | DownloadFlags.Theme | DownloadFlags.Background, theme, retryCount: retryCount);
		return req;
	}
	
	public DownloadRequest DownloadTheme(string theme, DownloadRequestSource source, DownloadRequestCallbackGroup callbacks, int retryCount = 0)
	{
		string filename = GetThemePackageFilename(theme);
		DownloadRequest req = DownloadFile(filename, source, callbacks, DownloadFlags.AssetBundle | DownloadFlags.Theme, theme, retryCount: retryCount);
		return req;
	}

	public DownloadRequest DownloadPromo(string promo, DownloadRequestSource source, DownloadRequestCallbackGroup callbacks, int retryCount = 0)
	{
		var filename = GetPromoPackageFilename(promo);

		// An empty theme leaves _theme unset, so a successful promo download never deletes a theme
		// directory.
		var req = DownloadFile(filename, source, callbacks, DownloadFlags.AssetBundle | DownloadFlags.Promo, string.Empty, retryCount: retryCount);
		return req;
	}

	private IEnumerator LoadTextureFromCache(DownloadRequest req, DownloadRequestSource source)
	{
		WWW dl = new WWW(GetFilePrefix() + req._path);
		yield return dl;

		bool success = true;
		if (!string.IsNullOrEmpty(dl.error))
		{
			success = false;
			FC.Debug.LogError("LoadTextureFromCache: error: " + dl.error);
		}
		if (success)
		{
			// Sprite-packed requests keep the WWW texture; others decode into a new non-mipmapped
			// ARGB32 texture.
			if ((req._flags & DownloadFlags.SpritePacking) == DownloadFlags.SpritePacking)
			{
				req._texture = dl.texture;
			}
			else
			{
				req._texture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
				dl.LoadImageIntoTexture(req._texture);
			}
			// Both sides must be 8 or less to fail, so 8x8 fails while 9x8 passes.
			if (req._texture.width <= 8 && req._texture.height <= 8)
			{
				success = false;
				UnityEngine.Object.Destroy(req._texture);
				req._texture = null;
			}
		}
		
		if (!success)
		{
			StartCoroutine(RetryDownloadCor(req._filename, req._theme, DownloadRequestSource.Retry, req._callbacks, req._flags, req._retryCount + 1));
		}
		else
		{
			DownloadRequestCallbackGroup callbacks = null;
			// If this source has no group, success stays true and no callback runs.
			if (req._callbacks.TryGetValue(source, out callbacks))
			{
				callbacks._startedDownloadCb(req);
				callbacks._statusCb(100);

				success = callbacks._successCb(req);
			}
			if (!success)
			{
				FC.Debug.Log("LoadTextureFromCache: success cb failed. " + req._filename);
				StartCoroutine(RetryDownloadCor(req._filename, req._theme, DownloadRequestSource.Retry, req._callbacks, req._flags, req._retryCount + 1));
			}
		}
	}

	/// <summary>
	/// Checks run in a fixed order: cache or local, then queue, then current download, and only
	/// then a new request. A cached file whose success callback fails is deleted, and the code
	/// falls through to download it afresh.
	/// </summary>
	public DownloadRequest DownloadFile(string filename, DownloadRequestSource source, DownloadRequestCallbackGroup callbacks, DownloadFlags downloadType, string theme = null, bool isLocal = false, int retryCount = 0)
	{
		FC.Debug.Log("DownloadFile: new download request. source(" + source.ToString() + ") file(" + filename + ")");

		DownloadRequest req = null;
		// The full path is computed even for missing files and stored as _path, which
		// LoadTextureFromCache later opens.
		string filenameDL = _disk.GetFullPath(filename);

		// see if it's cached
		if (isLocal || IsFileDownloaded(filename))
		{
			bool success = true;
			FC.Debug.Log(string.Format("DownloadFile: already downloaded. source({0}) file({1})", source, filename));

			// Reusing the registry entry lets repeated requests share one request and its already
			// loaded _texture.
			if (_downloads.ContainsKey(filename))
			{
				req = _downloads[filename];
			}
			else
			{
				req = new DownloadRequest();
				req._texture = null;
				req._isLocal = isLocal;
				req._filename = filename;
				req._path = filenameDL;
				req._flags = downloadType;
				req._complete = true;
				req._isDownloading = false;

				FC.Debug.Log(string.Format("DownloadFile: _downloads.add source({0}) file({1})", source, filename));

				_downloads.Add(req._filename, req);
			}
			if (!string.IsNullOrEmpty(theme)) req._theme = theme;
			// Callback groups are keyed by source: the same source replaces its earlier group,
			// while different sources accumulate.
			if (req._callbacks.ContainsKey(source))
				req._callbacks[source] = callbacks;
			else
				req._callbacks.Add(source, callbacks);
			req._retryCount = retryCount;

			// A texture that isn't loaded yet is decoded synchronously for local files. For cached
			// files it loads asynchronously, and the method returns early so the callbacks fire
			// from LoadTextureFromCache.
			if ((req._flags & DownloadFlags.Texture) == DownloadFlags.Texture &&
				req._texture == null)
			{
				if (isLocal)
				{
					TextAsset ta = (Resources.Load("download/" + req._filename, typeof(TextAsset))) as TextAsset;
					req._texture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
					success = req._texture.LoadImage(ta.bytes);
					// Keeps Unity from saving the texture with a scene or unloading it as unused.
					req._texture.hideFlags = HideFlags.DontSave;
					// The TextAsset is released once its bytes are in the texture.
					Resources.UnloadAsset(ta);
				}
				else
				{
					StartCoroutine(LoadTextureFromCache(req, source));
					return req;
				}
			}

			// Only the group passed in this call is invoked, not groups registered earlier by
			// other sources.
			if(success)
			{	// conditionally we go on to call the cb manually
				callbacks._startedDownloadCb(req);
				callbacks._statusCb(100);
				success = callbacks._successCb(req);
			}
			if (!success)
			{	// file couldn't be loaded even though it was in cache. delete it.
				FC.Debug.Log(string.Format("DownloadFile: found in cache but success cb failed. source({0}) file({1})", source, filename));
				// DeleteFile also drops the registry entry, so DownloadFileCor's duplicate check
				// passes for the fresh request built below.
				DeleteFile(req._filename);
				req = null;
			}
			else
			{
				return req;
			}
		}

		// check queue
		foreach (var queueDL in _queue)
		{
			if (queueDL._filename == filename)
			{
				FC.Debug.Log(string.Format("DownloadFile: already in queue. source({0}) file({1})", source, filename));
				if (queueDL._callbacks.ContainsKey(source))
					queueDL._callbacks[source] = callbacks;
				else
					queueDL._callbacks.Add(source, callbacks);
				if (!string.IsNullOrEmpty(theme)) queueDL._theme = theme;
				queueDL._retryCount = retryCount;
				// if this was a background dl and the new download is not, remove background flag, so we notify cbs.
				ClearBackgroundFlag(downloadType, queueDL);

				return queueDL;
			}
		}

		// check currently downloading 
		if (_currentDownload != null &&
			_currentDownload._filename == filename)
		{
			FC.Debug.Log(string.Format("DownloadFile: currently downloading this file. source({0}) file({1})", source, filename));
			if (_currentDownload._callbacks.ContainsKey(source))
				_currentDownload._callbacks[source] = callbacks;
			else
				_currentDownload._callbacks.Add(source, callbacks);
			if (!string.IsNullOrEmpty(theme)) _currentDownload._theme = theme;
			_currentDownload._retryCount = retryCount;
			// if this was a background dl and the new download is not, remove background flag, so we notify cbs.
			ClearBackgroundFlag(downloadType, _currentDownload);

			return _currentDownload;
		}

		req = new DownloadRequest();
		req._filename = filename;
		req._path = filenameDL;
		req._flags = downloadType;
		req._isLocal = isLocal;
		if (req._callbacks.ContainsKey(source))
			req._callbacks[source] = callbacks;
		else
			req._callbacks.Add(source, callbacks);
		req._retryCount = retryCount;
		if (!string.IsNullOrEmpty(theme)) req._theme = theme;

		// if the current download is a background DL cancel it.
		if (_currentDownload != null &&
			_currentDownload._www != null &&
			(_currentDownload._flags & DownloadFlags.Background) == DownloadFlags.Background)
		{
			_currentDownload._www.Dispose();
			_currentDownload._www = null;
		}

		// dl the new file
		if (_currentDownload == null)
		{
			FC.Debug.Log(string.Format("DownloadFile: starting new DL immediately. source({0}) file({1}) retries({2})", source, filename, req._retryCount));

			StartCoroutine(DownloadFileCor(req));
		}
		else
		{	// queue the new download
			// check for a background DL in the queue to discard
			bool shouldQueueDownload = true;
			// New requests are neither queued nor started while a foreground theme is downloading,
			// or while a background theme waits in the queue; the request is still returned. For
			// example, texture B requested during foreground theme A logs "NOT QUEING".
			if ((_currentDownload._flags & DownloadFlags.Theme) == DownloadFlags.Theme &&
				(_currentDownload._flags & DownloadFlags.Background) != DownloadFlags.Background)
			{
				shouldQueueDownload = false;
			}
			else
			{
				foreach (var queueDL in _queue)
				{
					if ((queueDL._flags & DownloadFlags.Theme) == DownloadFlags.Theme &&
						(queueDL._flags & DownloadFlags.Background) == DownloadFlags.Background)
					{
						shouldQueueDownload = false;
						break;
					}
				}
			}

			if(shouldQueueDownload)
			{
				FC.Debug.Log(string.Format("DownloadFile: queued DL. source({0}) file({1}) retries({2})", source, filename, req._retryCount));

				// Queued requests report an initial 0% when a status callback exists.
				if (callbacks._statusCb != null)
					callbacks._statusCb(0);
				_queue.Enqueue(req);
			}
			else
			{
				FC.Debug.Log(string.Format("DownloadFile: NOT QUEING! source({0}) file({1}) retries({2})", source, filename, req._retryCount));
			}
		}

		return req;
	}

	/// <summary>
	/// Example: queued flags AssetBundle|Theme|Background plus a foreground request become
	/// AssetBundle|Theme, so the request can no longer be cancelled and no longer blocks queueing.
	/// </summary>
	private void ClearBackgroundFlag(DownloadFlags newDownload, DownloadRequest oldDownload)
	{
		if ((newDownload & DownloadFlags.Background) != DownloadFlags.Background && 
			(oldDownload._flags & DownloadFlags.Background) == DownloadFlags.Background)
		{
			oldDownload._flags &= ~DownloadFlags.Background;
		}
	}

	/// <summary>
	/// Does nothing while a download runs. Otherwise it dequeues one request and resubmits its data
	/// once per callback source. The first resubmission starts DownloadFileCor, which sets
	/// _currentDownload synchronously, and later ones merge into it.
	/// </summary>
	private void ProcessQueue()
	{
		if (_currentDownload != null)
			return;

		if (_queue.Count > 0)
		{
			DownloadRequest req = _queue.Dequeue();
			FC.Debug.Log(string.Format("DownloadFile: got next item off queue. file({0}) retries({1})", req._filename, req._retryCount));

			foreach (var kvp in req._callbacks)
			{
				if ((req._flags & DownloadFlags.Theme) == DownloadFlags.Theme)
				{
					DownloadTheme(req._theme, kvp.Key, kvp.Value, req._retryCount);
				}
				else
				{
					DownloadFile(req._filename, kvp.Key, kvp.Value, req._flags, req._theme, req._isLocal, req._retryCount);
				}
			}
		}
		else
		{
			FC.Debug.Log("DownloadFile: queue is empty.");
			if (_onEmptyQueue != null)
				_onEmptyQueue();
		}

	}

	private IEnumerator DownloadFileCor(DownloadRequest req)
	{
		// A filename already registered as cached or in flight is not started, and the coroutine
		// ends before taking _currentDownload.
		if (_downloads.ContainsKey(req._filename))
		{
			FC.Debug.LogError("BIG PROBLEM! Download manager already has this file in the queue: " + req._filename);
			yield break;
		}
		
		// These steps run before the first yield, so _currentDownload is set before DownloadFile
		// returns and later calls merge into it.
		_currentDownload = req;
		req._isDownloading = true;
		_downloads.Add(req._filename, req);

		foreach (var kvp in req._callbacks)
		{
			kvp.Value._startedDownloadCb(req);
		}

		// A download whose theme is "Global" first clears Unity's cache.
		if (req._theme == "Global")
		{
			FC.Debug.Log("clearing cache because downloading global file");
			Caching.CleanCache();
		}
		
		float downloadStartTime = Time.time;
		string downloadUrl = req.GetDownloadUrl();
		req._www = new WWW(downloadUrl);
		FC.Debug.Log("DownloadFile: started download. " + downloadUrl);

		// The WWW is already running; only progress reporting waits for
		// DownloadRequest._unloadRefCount to reach 0.
		yield return StartCoroutine(DownloadManager.WaitForAssetBundleUnloaded());

		// The loop ends when the WWW finishes, reports an error, or is nulled by a cancellation in
		// DownloadFile.
		while (req._www != null && !req._www.isDone)
		{
			if (!string.IsNullOrEmpty(req._www.error))
				break;

			// Progress from 0 to 1 becomes a percent, so 0.456 rounds to 46.
			int percent = Mathf.RoundToInt(req._www.progress * 100f);
			foreach (var kvp in req._callbacks)
			{
				// Null groups are skipped and callback exceptions are logged, so one bad callback
				// doesn't stop the others.
				if (kvp.Value == null || kvp.Value._statusCb == null)
				{
					FC.Debug.LogError("req status cb was null");
					continue;
				}

				try
				{
					kvp.Value._statusCb(percent);
				}
				catch(System.Exception e)
				{
					FC.Debug.LogError("DownloadManager: exception in status cb: " + e.GetType().ToString() + ": " + e.Message);
				}
			}

			if (_globalDownloadStatus != null)
			{
				_globalDownloadStatus(req, percent);
			}

			// Each yield waits a frame, so progress is reported about every third frame.
			yield return 1;
			yield return 1;
			yield return 1;
		}

		if (req._www == null)
		{
			FC.Debug.Log("DownloadManager: DL cancelled! " + req._theme);
			_downloads.Remove(req._filename);
			req._isDownloading = false;
			DownloadFileEnd();
			yield break;
		}
		else
		{
			foreach (var kvp in req._callbacks)
			{
				if (kvp.Value == null || kvp.Value._statusCb == null)
				{
					FC.Debug.LogError("req status cb was null");
					continue;
				}

				try
				{
					kvp.Value._statusCb(100);
				}
				catch (System.Exception e)
				{
					FC.Debug.LogError("DownloadManager: exception in status cb: " + e.GetType().ToString() + ": " + e.Message);
				}
			}
		}

		req._isDownloading = false;
		bool success = true;
		string reportError = null;
		// Set for network errors and empty downloads; it only suppresses the error popup, and the
		// retry still happens.
		bool errorIsFatal = false;	// no retry message.
		// Local requests ignore WWW errors.
		if (!req._isLocal && !string.IsNullOrEmpty(req._www.error))
		{
			reportError = req._www.error;
		}
		
		if (!string.IsNullOrEmpty(reportError))
		{
			success = false;

			// try to see if we could sign in - only if it's not a local file
			if (RemoteSaves.instance != null)
				RemoteSaves.instance.CheckConnection(null);

			req._error = reportError;
		}
		else if (req._www.bytes == null || req._www.bytes.Length <= 0)
		{
			success = false;
			req._error = "download bytes is null or 0 length";
		}

		if (!success)
		{
			FC.Debug.Log("DownloadFile: error! file(" + downloadUrl + ") error(" + req._error + ")");

			errorIsFatal = true;
		}
		else if(!req._isLocal)
		{
			PersistedDataLog log = PersistedDataLog.GetLog();
			// Timing is reported for 2% of downloads, or whenever at least 3 days have passed
			// since lastSendFeedback, so a 4-day gap always sends.
			if(RemoteSaves.instance != null && 
			   (UnityEngine.Random.value <= 0.02f || 
				(log != null && (System.DateTime.UtcNow.Subtract(log.lastSendFeedback.ToUniversalTime())).TotalDays >= 3)))
			{
				// Seconds since the request started, including the wait for the unload ref count.
				double downloadTime = Time.time - downloadStartTime;
				TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.debug)
				{
					sub1 = TrackingEventSub1.download_time,
					sub4 = RemoteSaves._s3Server.ToString(),
					sub5 = Application.internetReachability.ToString(),
					sub6 = req._filename,
					val = downloadTime,
					cnt = 1
				}, true);
			}
		}

		if (success)
		{
			if ((req._flags & DownloadFlags.Texture) == DownloadFlags.Texture ||
				(req._flags & DownloadFlags.SpritePacking) == DownloadFlags.SpritePacking)
			{
				if ((req._flags & DownloadFlags.SpritePacking) == DownloadFlags.SpritePacking)
				{
					req._texture = req._www.texture;
				}
				else
				{
					req._texture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
					req._www.LoadImageIntoTexture(req._texture);
				}
				if (req._texture == null)
				{
					success = false;
					FC.Debug.LogError("DownloadFile: texture is null. " + req._filename + ", " + req._flags);
				}
				else if (req._texture.width <= 8 && req._texture.height <= 8)
				{
					success = false;
					UnityEngine.Object.Destroy(req._texture);
					req._texture = null;
					FC.Debug.LogError("DownloadFile: texture is invalid. " + req._filename + ", " + req._flags);
				}
			}
			else if ((req._flags & DownloadFlags.AssetBundle) == DownloadFlags.AssetBundle)
			{
				req._assetBundle = req._www.assetBundle;
			}
			else
			{
				FC.Debug.LogError("Download request: no flag for texture or asset bundle! " + req._flags);
			}
		}

		if (success)
		{
			req._complete = true;
			// The old theme directory is removed before the new bytes are added, so the new file
			// survives if it lies inside that directory.
			if (StringExtensions.IsNotEmpty(req._theme))
			{
				_disk.DeleteDirectory(GetThemePackageDirectory(req._theme));
			}
			_disk.Add(req._filename, req._www.bytes);
		}
		else
		{
			FC.Debug.Log("DownloadFile: fail! file(" + req._filename + ")");
			success = false;	// if it's a bad texture.
		}

		// One frame passes between saving the file and running the success callbacks.
		yield return 1;

		if (success)
		{
			// copy the callbacks, a success cb may change them.
			var callbacksCopy = new Dictionary<DownloadRequestSource, DownloadRequestCallbackGroup>();
			foreach (var kvp in req._callbacks)
			{
				callbacksCopy.Add(kvp.Key, kvp.Value);
			}

			foreach (var kvp in callbacksCopy)
			{
				DownloadRequestSource source = kvp.Key;
				DownloadRequestCallbackGroup callbacks = kvp.Value;
				try
				{
					// The first failing or throwing success callback sets _error and skips the
					// rest.
					success = callbacks._successCb(req);
				}
				catch (System.Exception e)
				{
					success = false;
					FC.Debug.LogError("DownloadManager: exception in success cb: " + e.GetType().ToString() + ": " + e.Message);
				}
				if (!success)
				{
					req._error = "couldn't load downloaded image. " + source;
					break;
				}
			}
		}

		if (!success)
		{	// retry download
			// Retries continue while the count is below 5. A request starting at 0 fails at counts
			// 0 to 4, is retried up to five times, and on failing at count 5 goes to the error
			// callbacks.
			bool shouldRetry = req._retryCount < 5;

			if (shouldRetry)
			{
				if (!errorIsFatal)
				{
					FC.Debug.LogError("DownloadManager: success cb failed or file was zero bytes. retrying. " + req._filename);

					// The popup appears from the second failure on, and only for texture or
					// callback failures.
					if (req._retryCount >= 1)
					{
						Brain.instance.ShowGenericErrorMessage("Error: Could not load a downloaded file. Please ensure you have a working internet connection and have free space on your device.", null, "Retry");
					}
				}
				// During this 5 to 15 second wait, _currentDownload still holds this request, so
				// other requests queue behind it.
				yield return new WaitForSeconds(UnityEngine.Random.Range(5f, 15f));

				req._retryCount++;
				// Clearing the registry entry lets DownloadFileCor's duplicate check pass when
				// ProcessQueue resubmits the request.
				DeleteFile(req._filename);
				_queue.Enqueue(req);
			}
			else
			{
				FC.Debug.LogError("DownloadManager: failed dl and no more retries. " + req._filename);

				DeleteFile(req._filename);
				foreach (var kvp in req._callbacks)
				{
					try
					{
						kvp.Value._errorCb(req);
					}
					catch (System.Exception e)
					{
						FC.Debug.LogError("DownloadManager: exception in error cb: " + e.GetType().ToString() + ": " + e.Message);
					}
				}
			}
		}

		req._www = null;
		DownloadFileEnd();
		yield break;
	}
	/// <summary>
	/// _currentDownload must be cleared first, because ProcessQueue returns at once while it is
	/// set.
	/// </summary>
	private void DownloadFileEnd()
	{
		_currentDownload = null;

		ProcessQueue();
	}

	// static wait function.
	public static IEnumerator WaitForAssetBundleUnloaded()
	{
		// Polls once per frame until the static ref count reaches 0, and returns immediately if it
		// already is.
		if (DownloadRequest._unloadRefCount > 0)
		{
			FC.Debug.Log("WaitForAssetBundleUnloaded: waiting for our unload ref count to go to 0: " + DownloadRequest._unloadRefCount.ToString("N0"));
			while (DownloadRequest._unloadRefCount > 0)
			{
				yield return 1;
			}
		}
	}

	/// <summary>
	/// After this, IsFileDownloaded is false and DownloadFile treats the filename as uncached.
	/// </summary>
	public void DeleteFile(string filename)
	{
		_downloads.Remove(filename);
		_disk.Delete(filename);
	}

	public void DeleteDirectory(string filename)
	{
		// Keys are copied first because removing from a Dictionary while enumerating it throws.
		// The trailing "/" makes "packages/1" match "packages/1/a" but not "packages/10/a".
		foreach (string file in new List<string>(_downloads.Keys))
		{
			if (file.StartsWith(filename + "/"))
				_downloads.Remove(file);
		}
		_disk.DeleteDirectory(filename);
	}

	public static string GetFilePrefix()
	{
		return "file://";
	}

	private void OnApplicationQuit()
	{
		// Stops in-flight downloads, pending retries and cache loads, since all run as coroutines
		// on this component.
		StopAllCoroutines();
	}
}
