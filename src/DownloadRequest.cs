/// <summary>
/// Tracks one downloadable file and what is built from it: an asset bundle and a texture, each
/// loaded and unloaded by coroutines run on DownloadManager. Bundle users are recorded per
/// DownloadRequestSource in _assetBundleUsage and notified through their
/// DownloadRequestCallbackGroup in _callbacks. A bundle is unloaded only once that set is empty.
/// Texture users are counted without regard to source, and the texture is destroyed two seconds
/// after the count reaches zero. Both unload paths share _isUnloading and _unloadTime, so while
/// either coroutine is pending the other path starts none of its own, and a bundle load waits for a
/// pending unload to end.
/// </summary>
public class DownloadRequest
{
	public UnityEngine.WWW      _www                = null;
	public bool                 _externalHosted     = false;
	public bool                 _isLocal            = false;
	public string               _filename;
	public string               _debug;
	public string        		_path;
	public string               _error;

	public DownloadFlags        _flags  = 0;
	public bool                 _complete;
	public bool                 _isDownloading;
	public bool                 _isUnloading;
	/// <summary>
	/// Shared by all requests: counts unloads begun but not yet finished, incremented when a
	/// texture or bundle unload is scheduled and decremented when its coroutine completes.
	/// </summary>
	public static int           _unloadRefCount;
	public float                _unloadTime;
	/// <summary>
	/// Set while LoadAssetBundleCor is fetching, so only one fetch runs at a time and
	/// UnloadAssetBundle skips unloading meanwhile.
	/// </summary>
	private bool 				_loadingAssetBundle = false;

	public string                                                               _theme                  = string.Empty;
	public System.Collections.Generic.Dictionary<DownloadRequestSource, DownloadRequestCallbackGroup> _callbacks = new System.Collections.Generic.Dictionary<DownloadRequestSource, DownloadRequestCallbackGroup>();

	public UnityEngine.AssetBundle _assetBundle;
	public System.Collections.Generic.HashSet<DownloadRequestSource> _assetBundleUsage = new System.Collections.Generic.HashSet<DownloadRequestSource>();
	public int                  _retryCount = 0;

	public bool                 _old                    = false;

	public event System.Func<DownloadRequest, bool>  _cbLoaded;   // goes away once loaded
	public event System.Action<DownloadRequest>      _cbUnloaded; // called when unloaded

	public UnityEngine.Texture2D                 _texture            = null;
	private int _textureUsageCount                = 0;

	public DownloadRequest()
	{
		_texture = null;
	}

	public DownloadRequest(string url, DownloadFlags flags, System.Func<DownloadRequest, bool> cbLoaded, System.Action<DownloadRequest> cbUnloaded = null)
	{
		_filename = url;
		_flags = flags;
		_cbLoaded = cbLoaded;
		_cbUnloaded = cbUnloaded;
		_complete = false;
	}

	public void RunCbUnloaded()
	{
		if (_cbUnloaded != null)
			_cbUnloaded(this);
		return;
	}

	public void RunCbLoaded()
	{
		_cbLoaded(this);
		_cbLoaded = null;
	}

	public void LoadAssetBundle(DownloadRequestSource source)
	{
		if (!_assetBundleUsage.Contains(source))
		{
			_assetBundleUsage.Add(source);
		}
		if (_isUnloading || _assetBundle == null)
		{//loading
			DownloadManager.instance.StartCoroutine(LoadAssetBundleCor(source));
		}
		else
		{//already loaded
			if (_callbacks.ContainsKey(source))
			{
				_callbacks[source]._assetBundleLoadedCb(this);
			}
		}
	}

	private System.Collections.IEnumerator LoadAssetBundleCor(DownloadRequestSource source)
	{
		// A second call while a fetch runs does nothing; its source is still told on success if it
		// has a group in _callbacks, as completion notifies every group.
		if (!_loadingAssetBundle)
		{
			_loadingAssetBundle = true;
			while (_isUnloading)
			{
				yield return DownloadManager.instance.StartCoroutine(DownloadManager.WaitForAssetBundleUnloaded());
			}
			if (_assetBundle == null)
			{
				string prefix = DownloadManager.GetFilePrefix();

				UnityEngine.WWW www;

				// The "Global" bundle goes through Unity's disk cache with version 0; every other
				// theme is fetched with a plain WWW request.
				if (_theme == "Global")
				{
					ZENLANIX.Debug.Log("loading asset bundle from cache or download: " + prefix + _path);
					www = UnityEngine.WWW.LoadFromCacheOrDownload(prefix + _path, 0);
				}
				else
				{
					ZENLANIX.Debug.Log("loading asset bundle: " + prefix + _path);
					www = new UnityEngine.WWW(prefix + _path);
				}

				yield return www;
				// Cleared before the error check so the retry, or a later LoadAssetBundle, can
				// start a new fetch.
				_loadingAssetBundle = false;

				if (!string.IsNullOrEmpty(www.error) || www.assetBundle == null)
				{
					if (!string.IsNullOrEmpty(www.error))
					{
						ZENLANIX.Debug.Log(www.error);
					}

					ZENLANIX.Debug.Log("could not load asset bundle. we should delete it and redownload.");
					// A first failure (_retryCount 0) retries silently; a failing retry
					// (_retryCount 1 or more) also shows the error dialog.
					if (_retryCount >= 1)
					{
						Brain.instance.ShowGenericErrorMessage("Error: asset bundle download failed. Please ensure you have a working internet connection, or try clearing the app data cache / local storage.", null, "Retry");
					}

					if (_theme == "Global")
					{
						UnityEngine.Caching.CleanCache();
					}
					www.Dispose();
					// Passes the whole callback table, the flags and an incremented count to
					// DownloadManager's retry; this coroutine ends without running any loaded
					// callbacks.
					DownloadManager.instance.StartCoroutine(DownloadManager.instance.RetryDownloadCor(_filename, _theme, DownloadRequestSource.Retry, _callbacks, _flags, _retryCount + 1));
					yield break;
				}
				_assetBundle = www.assetBundle;
				www.Dispose();
			}
			_loadingAssetBundle = false;

			ZENLANIX.Debug.Log("loaded asset bundle: " + _path);
			System.Collections.Generic.HashSet<System.Action<DownloadRequest>> callbacksToRun = new System.Collections.Generic.HashSet<System.Action<DownloadRequest>>();
			foreach (var cbGroup in _callbacks.Values)
			{
				callbacksToRun.Add(cbGroup._assetBundleLoadedCb);
			}

			foreach (var cb in callbacksToRun)
			{
				cb(this);
			}
		}
	}

	#region Texture Reference Counting

	public void TextureUseStart(DownloadRequestSource source)
	{
		_textureUsageCount++;
	}

	/// <summary>
	/// When the last user leaves, destruction is scheduled two seconds out; a later TextureUseEnd
	/// pushes the deadline again, and a TextureUseStart before it keeps the texture because
	/// DestroyTex rechecks the count.
	/// </summary>
	public void TextureUseEnd(DownloadRequestSource source)
	{
		_textureUsageCount--;

		if (_textureUsageCount <= 0)
		{
			if (_texture != null)
			{
				_unloadTime = UnityEngine.Time.time + 2f;
				if (!_isUnloading)
				{
					_isUnloading = true;
					_unloadRefCount++;
					if (this == null || BrainForPausing._appIsQuitting)
					{
						return;
					}
					DownloadManager.instance.StartCoroutine(DestroyTex());
				}
			}
		}
	}

	/// <summary>
	/// Polls every 0.25 s until _unloadTime, e.g. TextureUseEnd at time 10 gives a deadline of 12,
	/// then destroys the texture only if no user arrived meanwhile and clears _complete.
	/// </summary>
	private System.Collections.IEnumerator DestroyTex()
	{
		if (this == null || BrainForPausing._appIsQuitting)
		{
			yield break;
		}
		while (UnityEngine.Time.time < _unloadTime)
		{
			yield return new UnityEngine.WaitForSeconds(0.25f);
			if (this == null || BrainForPausing._appIsQuitting)
			{
				yield break;
			}
		}
		if (this == null || BrainForPausing._appIsQuitting)
		{
			yield break;
		}
		if (_textureUsageCount <= 0)
		{
			if (_texture != null)
			{
				if (this == null || BrainForPausing._appIsQuitting || _texture == null)
				{
					yield break;
				}
				ZENLANIX.Debug.Log("DlMgr: Destroying texture! " + _filename);
				UnityEngine.Object.Destroy(_texture);
				_texture = null;
				_complete = false;
			}
		}
		if (this == null || BrainForPausing._appIsQuitting)
		{
			yield break;
		}
		_isUnloading = false;
		_unloadRefCount--;
	}

	#endregion

	/// <summary>
	/// Removes the source and requests an unload with no delay (_unloadTime is now); the unload
	/// still happens only if no other source remains. With no bundle loaded this does nothing, not
	/// even removing the source.
	/// </summary>
	public void DoneWithAssetBundle(DownloadRequestSource source)
	{
		if (_assetBundle == null)
		{
			return;
		}
		ZENLANIX.Debug.Log("Done with asset bundle: " + _theme + ", " + source);

		if (_assetBundleUsage.Contains(source))
		{
			_assetBundleUsage.Remove(source);
		}
		//setup for unload
		_unloadTime = UnityEngine.Time.time;
		if (!_isUnloading)
		{
			_isUnloading = true;
			_unloadRefCount++;
			DownloadManager.instance.StartCoroutine(UnloadAssetBundle());
		}
	}

	private System.Collections.IEnumerator UnloadAssetBundle()
	{
		while (UnityEngine.Time.time < _unloadTime)
		{
			yield return new UnityEngine.WaitForSeconds(0.25f);
		}

		if (_assetBundle != null && !_loadingAssetBundle)
		{
			bool unload = true;
			foreach (var src in _assetBundleUsage)
			{
				unload = false;
				ZENLANIX.Debug.Log(string.Format("UnloadAssetBundle: NO : not unloading asset bundle: {0}, {1}", _theme, src));
				break;
			}
			
			if (unload)
			{
				ZENLANIX.Debug.Log("UnloadAssetBundle: YES: unloading asset bundle: " + _theme);
				
				UnityEngine.AssetBundle ab = _assetBundle;
								
				// Clearing the field before the yields makes LoadAssetBundle see no bundle, and
				// its coroutine then waits on _isUnloading until this finishes.
				_assetBundle = null;
				AssetBundleManager.removeBundle(ab);
				
				yield return UnityEngine.Resources.UnloadUnusedAssets();

				// Unload(true) also destroys objects already loaded from the bundle; the
				// UnloadUnusedAssets calls around it free assets left unreferenced.
				ab.Unload(true);

				yield return UnityEngine.Resources.UnloadUnusedAssets();
				
				UnityEngine.Coroutine cor1 = UiManager.instance.UnloadAssets(0f, true);
				yield return cor1;

				yield return UnityEngine.Resources.UnloadUnusedAssets();

				ZENLANIX.Debug.Log("UnloadAssetBundle: done!: " + _theme);
			}
			_isUnloading = false;
			_unloadRefCount--;
		}
		else
		{
			_isUnloading = false;
			_unloadRefCount--;
		}
	}

	/// <summary>
	/// External files use _filename as the full URL; others are relative to the host, e.g.
	/// "themes/a.bundle" becomes VERSION_HOST + "/themes/a.bundle".
	/// </summary>
	internal string GetDownloadUrl()
	{
		if (_externalHosted)
		{
			return _filename;
		}
		return string.Format("{0}/{1}", RemoteSaves.VERSION_HOST, _filename);
	}
}
