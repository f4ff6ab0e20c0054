using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Hashtable = System.Collections.Hashtable;
using System.Linq;
using Debug = FC.Debug;

// Singleton that manages promos
public class PromoManager : MonoBehaviour
{
	// Check for promos every 15 minutes
	public const float PromoCheckInterval = 900f;

	public event System.Action<Promo> _onPromoWindowClosed;	// When actions done with a promo, this is called to check for new ones

	private PromoInfo[] _fullPromoList;		// Generic full promo list from dashboard
	public bool _checkedPromos;				// True if we have successfully checked for ALL promos we need to download

	public float _nextCheckTime;			// Time of the next promo check
	private List<PromoInfo> _forcePromoList = new List<PromoInfo>(); // the forced promos
	private Dictionary<string, List<PromoInfo>> _segmentedPromoList = new Dictionary<string, List<PromoInfo>>();	// Full promo list, segmented out. Promos are sorted within their segment by priority, if priority is the same, the oldest one shows first
	private List<PromoInfo> _promosToDisplay = new List<PromoInfo>(); // A sorted list of promo infos by priority and segment. Will prioritize active promos, but show inactive promos if there are no active ones left
	public List<Promo> _promos = new List<Promo>(); // List of downloaded promos

	public static bool _testMode;
	public static bool _cancelShowingCoinStore = false;

	public static PromoManager instance;

	private List<Promo> _machineUnlockPromos = new List<Promo>(); // List of promos with the active machine unlock possibility

	// Download Requests!
	public Dictionary<string, DownloadRequest> _downloadRequests = new Dictionary<string, DownloadRequest>();	// Download requests for each promo.
	// Here is our currently loaded list of active promos
	public Dictionary<string, Promo> _loadedPromos = new Dictionary<string, Promo>();

	public event System.Action _onCheckedForActivePromos;

	public static bool PromosOn
	{
		get
		{
			if (GameLoadingManager.instance == null)
				return false;

			return true;
		}
	}

	// True if every started promo download has completed
	public bool _allPromosDownloaded
	{
		get
		{
			if (_downloadRequests != null && _downloadRequests.Count > 0)
			{
				foreach (KeyValuePair<string, DownloadRequest> pair in _downloadRequests)
				{
					if (pair.Value != null && !pair.Value._complete)
						return false;
				}
			}

			return true;
		}
	}

	// True if at least one downloaded promo is ready to show
	public bool PromosAvailableToShow
	{
		get
		{
			foreach (Promo promo in _promos)
			{
				if (promo.ReadyToShow)
					return true;
			}

			return false;
		}
	}

	void Awake()
	{
		instance = this;
		StartCoroutine(CheckForOldPromos());
	}

	#region Checking for already downloaded promos

	IEnumerator CheckForOldPromos()
	{
		yield break;
	}

	#endregion
	
	/// <summary>
	/// Add a promo to this machine's PromoManager
	/// </summary>
	public Promo AddPromo(AssetBundle bundle, string PromoID = "", PromoInfo response = null, GameObject prefab = null)
	{
        if (prefab == null)
            prefab = bundle.LoadAllAssets()[0] as GameObject;

		GameObject instance = (GameObject)Instantiate(prefab);

		instance.transform.localScale = Vector3.one;
	
		Promo promo = instance.GetComponent<Promo>();
		promo._id = PromoID;
		promo._info = response;
		promo._iapPackageDatas = response._iapPackageData;
		promo._minutesBetweenShows = response._showTime;
		promo.InitializePromo();
		AddPromo(_promos, promo);
        _promos.Sort(SortPromos);
		return promo;
	}

	public void ClearAllPromos()
	{
		_promos.Clear();
		_machineUnlockPromos.Clear();
	}

    #region New Promo Logic

    public bool ShouldRefreshPromos(bool force = false)
    {
		if ((Time.time >= _nextCheckTime && PromosOn) || force)
		{
			_nextCheckTime = Time.time + PromoCheckInterval;
			return true;
		}

		return false;
	}

	/// <summary>
	/// Builds one list per segment, ordered by ascending priority; on a tie a promo still within
	/// its trigger window goes first, then one seen earlier goes ahead of an expired one. Invalid
	/// promos are skipped and the old dictionary is kept when the full list is null or empty.
	/// </summary>
	void GenerateSegmentedPromoList()
	{
		if (_fullPromoList != null && _fullPromoList.Length > 0)
		{
			_segmentedPromoList = new Dictionary<string, List<PromoInfo>>();

			for (int i = 0; i < _fullPromoList.Length; i++)
			{
				PromoInfo promoInfo = _fullPromoList[i];
                // The list index is the tiebreak when priorities match, so earlier server entries
                // win ties in both sort comparers below.
                promoInfo._priority2 = i; // Backup sort is by index order
                if (promoInfo.IsCurrentlyValidPromo())
				{
                    string segmentKey = _fullPromoList[i]._segmentName;
					if (_segmentedPromoList.ContainsKey(segmentKey))
					{
						List<PromoInfo> promoListInSegment = _segmentedPromoList[segmentKey];

						// Insert into priority queue by priority and a timer. First promo that was seen will be more important
						for (int j = 0 ; j < promoListInSegment.Count ; ++j)
						{
							if (promoInfo._priority < promoListInSegment[j]._priority)
							{
								promoListInSegment.Insert(j, promoInfo);
								break;
							}
							else if (promoInfo._priority == promoListInSegment[j]._priority)
							{
								// Sales propmos take priority
								// Promos which were seen first take priority.
								// We need to do this to account for the 1hr coin sales that are shown on a loop.
								// Each 1hr coin sale needs to expire for the next one to show
								PersistedDataLog log = PersistedDataLog.GetLog();
								DateTime thisPromoSeenTime = DateTime.MinValue;
								// TryGetValue leaves MinValue when the promo was never seen, so
								// its trigger end time is computed from MinValue.
								log.seenPromoLog.TryGetValue(promoInfo._id, out thisPromoSeenTime);
                                if (promoInfo.GetPromoInstanceTriggerEndTime(thisPromoSeenTime) > System.DateTime.UtcNow)
								{
									promoListInSegment.Insert(j, promoInfo);
									break;
								}

								DateTime compareToPromoSeenTime = DateTime.MinValue;
								if (log.seenPromoLog.TryGetValue(promoListInSegment[j]._id, out compareToPromoSeenTime))
								{
									if (thisPromoSeenTime < compareToPromoSeenTime)
									{
										// this promo was seen longer ago than the previous promo
                                        if (promoListInSegment[j].GetPromoInstanceTriggerEndTime(compareToPromoSeenTime) < System.DateTime.UtcNow)
                                        {
                                            // promo time has expired, put this ahead in the file
                                            promoListInSegment.Insert(j, promoInfo);
                                            break;
                                        }
									}
								}
							}

							// We're at the end of the list. Add it at the very end
							if (j+1 == promoListInSegment.Count)
							{
								promoListInSegment.Insert(j+1, promoInfo);
								break;
							}
						}

					}
					else
					{
						// The first promo of a segment starts its list; later ones are placed by
						// the loop above.
						_segmentedPromoList.Add(segmentKey, new List<PromoInfo>());
						_segmentedPromoList[segmentKey].Add(promoInfo);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Records the first-seen time, or resets it when the promo is due to retrigger, then returns
	/// the display end time from that stored time. A null info logs an error and returns
	/// DateTime.MinValue.
	/// </summary>
	public DateTime GetAndSetEndTimeForPromoId(PromoInfo info)
	{
		// Get the promo Id
		string promoId = info != null ? info._id : null;

		if (info != null)
		{
			PersistedDataLog log = PersistedDataLog.GetLog();

			// If the promoId has been saved to the log, get the time we should end showing for the promo
			if (log.seenPromoLog.ContainsKey(promoId))
			{
                // if the promo has been seen before, and should restart then update the seen time
                if (info.TimeForRetrigger(log.seenPromoLog[promoId]))
                {
					Debug.Log("PromoWindow.GetAndSetEndTimeForPromoId: TIME TO RESET VIEW TIME: " + promoId);
					log.seenPromoLog[promoId] = System.DateTime.UtcNow;
				}
			}
			else // If the promoId hasn't been saved to the log, set and save the end time to the time it's been retriggerd
			{
				Debug.Log("PromoWindow.GetAndSetEndTimeForPromoId: FIRST TIME SEEING PROMO: " + promoId);
				log.seenPromoLog.Add(promoId, System.DateTime.UtcNow);
            }

            // Finally, we want to get the instance display end time from the promo that we know has definitely been created
            return info.GetPromoInstanceDisplayEndTime(log.seenPromoLog[promoId]);
		}
		else
		{
			Debug.LogError("PromoWindow.GetAndSetEndTimeForPromoId: Error! couldn't find this promo id in our list: " + promoId);
			return System.DateTime.MinValue;
        }
	}
	
	public bool IsForcedPromo(PromoInfo promoToCheck)
	{
		if (_forcePromoList != null && _forcePromoList.Count > 0 && promoToCheck != null)
		{
			for (int i = 0; i < _forcePromoList.Count ; ++i)
			{
				if (_forcePromoList[i]._id == promoToCheck._id && _forcePromoList[i]._segmentName == promoToCheck._segmentName)
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// A non-empty forced list replaces all segment picks. Otherwise at most one promo is taken per
	/// segment: the first unseen one, or the first that is within its trigger window or due to
	/// retrigger. The latter is added only if retriggering or currently active; either way the
	/// segment stops there.
	/// </summary>
	void GenerateListOfPromosToDisplay()
	{
		PersistedDataLog log = PersistedDataLog.GetLog();
		_promosToDisplay = new List<PromoInfo>();
		
		if (_forcePromoList != null && _forcePromoList.Count > 0)
		{
			// We have a force promo, that's the only one we're showing.
			_promosToDisplay = _forcePromoList;
		}
		else
		{
			// We don't have a force promo, gather which promos we want to show
			foreach (KeyValuePair<string, List<PromoInfo>> entry in _segmentedPromoList)
			{
				List<PromoInfo> promoList = entry.Value;
				int count = promoList.Count;
				for (int j = 0; j < count; ++j)
				{
					PromoInfo promoInfo = promoList[j];
					if (log.seenPromoLog.ContainsKey(promoInfo._id))
                    {
                        // hasn't expired and isn't in it's current+delay running time
						DateTime lastSeenTime = log.seenPromoLog[promoInfo._id];
                        // it has been seen and hasn't expired
                        bool hasBeenSeen = lastSeenTime < System.DateTime.UtcNow && promoInfo.GetPromoInstanceTriggerEndTime(lastSeenTime) > System.DateTime.UtcNow;
                        // if it is in retrigger mode
                        bool retrigger = promoInfo.TimeForRetrigger(lastSeenTime);
						if (hasBeenSeen || retrigger)
						{
							// A seen, in-window promo that is not active still ends the segment,
							// so lower entries in it are not shown.
							if (retrigger || promoInfo.IsCurrentlyActivePromo())
							{
								// Add to essential download list
								_promosToDisplay.Add(promoInfo);
							}

							// Don't add anymore promos from this segment
							break;
						}
					}
					else
					{
						// Add to essential download list
						_promosToDisplay.Add(promoInfo);

						// We haven't seen this promo before and the promo should be shown (current date)
						break;
					}
				}
			}

            // Same ordering as SortPromos: priority, then server list index.
            _promosToDisplay.Sort(SortPromoInfos);
		}
		
	}

    private static int SortPromoInfos(PromoInfo a, PromoInfo b)
    {
        int ret = a._priority.CompareTo(b._priority);
        if (ret == 0)
        {
            ret = a._priority2.CompareTo(b._priority2);
        }
        return ret;
    }

    private static int SortPromos(Promo a, Promo b)
    {
        int ret = a._info._priority.CompareTo(b._info._priority);
        if (ret == 0)
        {
            ret = a._info._priority2.CompareTo(b._info._priority2);
        }
        return ret;
    }

	// This is how we use DevGui to force a promo to show!
	public void ForcePromo(string promoId, bool clearAllOldForcedPromos, string segmentId)
	{
		PromoInfo promoInfo = null;
        if (_fullPromoList == null || _fullPromoList.Length <= 0)
        {
    		Debug.LogError("NO PROMOS LOADED IN CLIENT!");
    		return;
        }

        for (int i = 0; i < _fullPromoList.Length; i++)
		{
			if (_fullPromoList[i]._id == promoId)
			{
				if (string.IsNullOrEmpty(segmentId) || _fullPromoList[i]._segmentName == segmentId)
				{
					promoInfo = _fullPromoList[i];
					Debug.Log("Found promo with id " + promoId + " on the client");
					break;
				}
			}
		}

		// Make sure we found the promo on the client side!
		if (promoInfo == null)
		{
			Debug.LogError("Could not find promo on the client! ID: " + promoId + " Full promo list: ");
			for (int i = 0; i < _fullPromoList.Length; i++)
				Debug.Log((i + 1) + ": " + _fullPromoList[i]._id);
		}
		
		// Clear out all downloaded promos
		if (_promos != null)
		{
			for (int i = _promos.Count - 1; i >= 0; i--)
			{
				bool shouldDelete = true;
				// When keeping old forced promos, a downloaded promo survives only if its id and
				// segment match a forced entry.
				if (!clearAllOldForcedPromos)
				{
					for (int j = 0 ; j < _forcePromoList.Count ; ++j)
					{
						if (_forcePromoList[j]._id == _promos[i]._id && _forcePromoList[j]._segmentName == _promos[i]._info._segmentName)
						{
							shouldDelete = false;
							break;
						}
					}
				}

				if (shouldDelete)
					_promos[i].DestroyPromo();
			}
		}

		// Get rid of previously forced promos if we aren't forcing all of them
		if (clearAllOldForcedPromos)
			_forcePromoList = new List<PromoInfo>();

		// Clear out save for promo id, will ensure it shows until the expire time
		PersistedDataLog log = PersistedDataLog.GetLog();
		if (log.seenPromoLog.ContainsKey(promoId))
			log.seenPromoLog.Remove(promoId);

		// Save to promo to the forcePromoList
		if (promoInfo != null)
			_forcePromoList.Add(promoInfo);

		// Force check ALL promos, will promo job done at the end
		CheckForActivePromos();
	}
	
	// Downloads the promos the app calls us for new promo download time.
	// Generates the essential promo list to download. Tries to make sure all essential promos get downloaded before the game continues
	void CheckForActivePromos()
	{
		if (_fullPromoList != null && _fullPromoList.Length > 0)
		{
			// Clear out all downloaded promos when we refresh the promo list
			if (_promos != null)
			{
				for (int i = _promos.Count - 1; i >= 0; i--)
				{
					_promos[i].PotentiallyDeletePromo();
				}
			}

			// Generate a segmented promo list, with all the promos sorted by priority in each
			GenerateSegmentedPromoList();

			GenerateListOfPromosToDisplay();
		
			if (_promosToDisplay != null && _promosToDisplay.Count > 0)
			{
				// Activate the promo manager
				gameObject.SetActive(true);

				for (int i = 0; i < _promosToDisplay.Count ; ++i)
				{
					bool needToAdd = true;

					for (int j = 0 ; j < _promos.Count; ++j)
					{
						// A downloaded promo with no info also blocks every download in this pass.
						if (_promos[j]._info == null || _promos[j]._id == _promosToDisplay[i]._id)
						{
							needToAdd = false;
							break;
						}
					}

					if (needToAdd)
						DownloadPromo(_promosToDisplay[i]);
				}
			}
		}

		// Listeners hear this only after GotNewPromos has set _checkedPromos.
		OnCheckedForActivePromos();

		// No popups to check unless we downloaded at least 1
		if (_promosToDisplay == null || _promosToDisplay.Count == 0)
		{
			OnPromoWindowClosed(null);
		}
	}

	public void OnCheckedForActivePromos()
	{
		if (_checkedPromos && _onCheckedForActivePromos != null)
		{
			_onCheckedForActivePromos();
		}
	}
	
	// Callback when we get the full list of promos from the server
	public IEnumerator GotNewPromos(PromoInfo[] promos)
	{
		// Set first so ShouldRefreshPromos does not request again while this coroutine waits.
		_nextCheckTime = Time.time + PromoCheckInterval;
		
		// Wait until save is loaded
		while (!DataPersister.instance._loadedData || string.IsNullOrEmpty(DataPersister.instance._data.guid) || !Brain._fullyLoaded || !TuningDataManager.instance._tuningDataDownloaded)
		{
			yield return 1;
		}
		
		// Wait one extra second for complete safety
		while (Time.time < 1f)
		{
			yield return 1;
		}

		// Read before setting, so lobby popups are tried only after the first completed list.
		bool promoCheckWasCompleted = _checkedPromos;
		_checkedPromos = true;
		
		// Wait until SKUs are downloaded, don't show a promo for a sale if the SKUs are no downloaded.
		if (!IAPManager.instance._billingSupported &&
			!IAPManager.IsFreeIap())
		{
			Debug.LogWarning("Waiting for the SKUs to download before we process promos!");

			while (!IAPManager.instance._billingSupported &&
				!IAPManager.IsFreeIap())
			{
				yield return 1;
			}
		}
		
		// The new list is stored only after SKUs are ready, so sale promos are not built without
		// prices.
		_fullPromoList = promos;
		CheckForActivePromos();

		// Make sure we check if we can show the daily gift when we finish the first promo check
		if (!promoCheckWasCompleted)
		{
			instance.TryShowingLobbyPopUps();
		}
	}
	
	public PromoInfo[] GetFullPromoList()
	{
		return _fullPromoList;
	}


	//
	// Called for all essential promos
	// Downloads from the passed DownloadURLs member the most appropriate file.
	void DownloadPromo(PromoInfo promoToDownload)
	{
		DownloadRequestCallbackGroup callbackGroup = new DownloadRequestCallbackGroup();
		callbackGroup._successCb = OnPromoDownloaded;
		callbackGroup._assetBundleLoadedCb = OnBundleLoaded;
		callbackGroup._errorCb = OnPromoDownloadError;
		DownloadRequest request = DownloadManager.instance.DownloadPromo(promoToDownload._url, DownloadRequestSource.Promo, callbackGroup, 0);

		// Delete previously downloaded versions of the promo
		foreach(KeyValuePair<string, DownloadRequest> pair in _downloadRequests)
		{
			if (pair.Value._filename == request._filename)
			{
				// Removing inside foreach is followed by break, so the enumerator is not advanced
				// after the change.
				_downloadRequests.Remove(pair.Key);
				break;
			}
		}

		if (_downloadRequests.ContainsKey(promoToDownload.GetUniqueId()))
		{
			_downloadRequests[promoToDownload.GetUniqueId()] = request;
		}
		else
		{
			_downloadRequests.Add(promoToDownload.GetUniqueId(), request);
		}
		
	}

	void OnPromoDownloadError(DownloadRequest downloadRequest)
	{
		OnPromoWindowClosed(null);
	}
	
	//Called when a new promo is downloaded
	public bool OnPromoDownloaded(DownloadRequest request)
	{
		Debug.Log("Attempted to downloaded promo " + request + " with path " + request._path);
		request.LoadAssetBundle(DownloadRequestSource.Promo);
		return true;
	}
	
	//Instantiate downloaded promo assets
	public void OnBundleLoaded(DownloadRequest request)
	{
		foreach (KeyValuePair<string, DownloadRequest> pair in _downloadRequests)
		{
            if (pair.Value._filename == request._filename)
            {
				// Have to do this because there might have been a newsave since we started the download. This prevents us from resending the download request for a promo
				_downloadRequests[pair.Key] = request;

				PromoInfo promoInfo = null;
				for (int i = 0; i < _promosToDisplay.Count ; ++i)
				{
					if (_promosToDisplay[i].GetUniqueId() == pair.Key)
					{
						promoInfo = _promosToDisplay[i];
					}
				}
				
				if (promoInfo == null)
				{
					Debug.LogError("Error! Couldn't find promo info for downloaded promo! " + request._filename);
					return;
				}

				// Add the promo to our promo manager
				Promo promo = instance.AddPromo(request._assetBundle, promoInfo._id, promoInfo);

				// Any earlier promo loaded under this id is destroyed before the new one is
				// stored.
				if (_loadedPromos.ContainsKey(promoInfo._id))
				{
					_loadedPromos[promoInfo._id].DestroyPromo();
				}

				_loadedPromos.Add(promoInfo._id, promo);
				
				// Destroy the bundle & remove it from the download request
				request._assetBundle.Unload(false);
				request._assetBundle = null;

				if (promo != null)
				{
					if (promo.IsThemeUnlockPromo() && !UiManager.instance.IsThemeValidForGame(promo._validTheme)) // We aren't ready to show this promo, we don't want to show it again at least for a while, so force it to get deleted.
					{
						// Ban future showings in the save data
						PersistedDataLog log = PersistedDataLog.GetLog();
						// Five times the retrigger time, in minutes. For example a 60 minute
						// retrigger pushes the seen time 300 minutes ahead, keeping the theme
						// promo out of the display list that long.
						double banFutureShowTime = promo._info._retriggerTime * 5; // banning for longer than the time for it to show lifetime, and give a mild retrigger back off
						if (log.seenPromoLog.ContainsKey(promo._id))
							log.seenPromoLog[promo._id] = log.seenPromoLog[promo._id].AddMinutes(banFutureShowTime);
						else
							log.seenPromoLog.Add(promo._id, System.DateTime.UtcNow.AddMinutes(banFutureShowTime));

						// Destory and check if we have new promos to show
						promo.DestroyPromo();
						// Rebuilds the display list so another promo from this segment can replace
						// the banned one.
						CheckForActivePromos();
					}
				}
				else
				{
					Debug.LogError("Promo is null! This should never happen!");
				}

                return;
            }
        }

		Debug.LogError("Could not find download request for downloaded promo! Filename: " + request._filename);
    }

    #endregion

    #region Functions to handle promo actions

    public void ProcessNewPromo(Promo promo)
    {
        for (int i = 0; i < promo._promoActions.Length; i++)
        {
            switch (promo._promoActions[i])
            {
                case PromoActionType.BonusXp:
                    Debug.LogError("BONUS XP PROMO CURRENTLY NOT SUPPORTED");
                    break;

                case PromoActionType.ThemeUnlock:
                    if (!DataPersister.instance._data.IsMachineUnlocked(promo._validTheme))
                    {
                        AddPromo(_machineUnlockPromos, promo);

                        // Try to recolor the current machine if necessary
                        if (UILobby.instance != null)
                        {
                            UILobby.instance.SetThemeUnlockPromo();
                        }
                    }
                    break;

                case PromoActionType.ChangeSlotTuning:
                    Debug.LogError("CHANGE SLOT TUNING PROMOS NOT SUPPORTED");
                    break;

                case PromoActionType.NewCoinStore:
                    //Do nothing, the coin store promos just use Promo._promoAction to show the green banner
                    break;
            }
        }

    }

    public void ProcessDeletedPromo(Promo promo)
    {
        for (int i = 0; i < promo._promoActions.Length; i++)
        {
            switch (promo._promoActions[i])
            {
                case PromoActionType.BonusXp:
                    Debug.LogError("BONUS XP PROMO CURRENTLY NOT SUPPORTED");
                    break;

                case PromoActionType.ThemeUnlock:
                    RemovePromo(_machineUnlockPromos, promo);

                    // Try to recolor current machine if necessary
                    if (UILobby.instance != null)
                    {
                        UILobby.instance.SetThemeUnlockPromo();
                    }
                    break;

                case PromoActionType.ChangeSlotTuning:
                    Debug.LogError("CHANGE SLOT TUNING PROMOS NOT SUPPORTED");
                    break;

                case PromoActionType.NewCoinStore:
                    //Do nothing, the coin store promos just use Promo._promoAction to show the green banner
                    break;
            }
        }

        if (_loadedPromos.ContainsKey(promo._id))
        {
            _loadedPromos.Remove(promo._id);
        }
        RemovePromo(_promos, promo);
    }

    #endregion

    //Clears the extra login event promo log, causing all active promos to show on the next game login
    public static void ResetPromos()
	{
        Debug.Log("Removing all active and inactive promos");
		PersistedDataLog.GetLog().seenPromoLog.Clear();
        instance._promos.Clear();
        instance._fullPromoList = new PromoInfo[0];
        DownloadManager.instance.DeletePromoFolder();
	}

    // We only do this when we need new promos
    public static void RefreshPromos()
    {
        Debug.Log("Grabbing new promos from the server with our current promo save");
        ResetCheckTime();
        DataPersister.instance.SaveData();
    }

    /// <summary>
    /// Replaces an entry with the same id and segment in place, otherwise appends, so each list
    /// holds one promo per id and segment.
    /// </summary>
    private void AddPromo(List<Promo> promoList, Promo promo)
    {
        for (int i = 0; i < promoList.Count; ++i)
        {
            if (promoList[i]._info._id == promo._info._id && promoList[i]._info._segmentName == promo._info._segmentName)
            {
                promoList[i] = promo;
                return;
            }
        }
        promoList.Add(promo);
    }

    private void RemovePromo(List<Promo> promoList, Promo promo)
    {
        promoList.Remove(promo);
    }
	
	//Force lobby to recheck for promos
	public static void ResetCheckTime()
	{
		if (instance != null) instance._nextCheckTime = 0f;
	}

    #region Functions to handle tile promos: coin store and sale

    public Promo GetSalePromo()
    {
        if (_promos != null && _promos.Count > 0)
        {
            for (int i = 0; i < _promos.Count; ++i)
            {
                if (_promos[i]._info.IsSalePromo() || _promos[i]._info.IsCoinStorePromo())
                {
                    if (_promos[i]._info.IsCurrentlyActivePromo())
                    {
                        return _promos[i];
                    }
                }
            }
        }

        return null;
    }

    public Promo GetCoinStorePromo()
    {
        if (_promos != null && _promos.Count > 0)
        {
            for (int i = 0; i < _promos.Count; ++i)
            {
                if (_promos[i]._info.IsCoinStorePromo() && _promos[i]._info.IsCurrentlyActivePromo())
                {
                    return _promos[i];
                }
            }
        }
        return null;
    }

    public bool ContainsValidPromoWithTheme(List<Promo> list, string themeId)
    {
        if (list == null || list.Count == 0)
        {
            return false;
        }
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i]._validTheme == themeId)
            {
                // Only the first promo with this theme is checked; a later active one for the same
                // theme is not considered.
                return list[i]._info.IsCurrentlyActivePromo();
            }
        }
        return false;
    }

    public bool IsThemeUnlocked(string themeId)
    {
        return ContainsValidPromoWithTheme(_machineUnlockPromos, themeId);
    }

    public bool PromoTileClicked(Transform tile)
    {
        for (int i = 0; i < _promos.Count; ++i)
        {
            if (_promos[i]._info.IsSalePromo() || _promos[i]._info.IsCoinStorePromo())
            {
                if (_promos[i]._info.IsCurrentlyActivePromo())
                {
                    return UiManager.instance.ShowPromoPopup(_promos[i], null, "lobby_tile", tile);
                }
            }
        }

        return false;
    }

    //if noPurchaseCloseCb is not null, then they will get this callback.
    //Otherwise they do not get any callback if they close the modal w/o making a purchase.

    public bool ShowSalePromo(System.Action noPurchaseCloseCb = null)
    {
        Promo salePromo = GetSalePromo();
        // An active coin store sale that is also valid gets no close callback.
        if (salePromo != null && UiManager.instance.ShowPromoPopup(salePromo, (salePromo._info.IsCoinStorePromo() && salePromo._info.IsCurrentlyValidPromo()) ? null : noPurchaseCloseCb, "auto", null))
            return true;

        return false;
    }

    public bool ShowCoinStorePromo()
    {
        Promo storePromo = GetCoinStorePromo();
        if (storePromo != null && UiManager.instance.ShowPromoPopup(storePromo, null, "auto", null))
            return true;

        return false;
    }
    #endregion


    //Determines if a popup can be shown. If it can, show it; else initiate the next possible popup
    public bool TryShowingLobbyPopUps(bool fromBackToLobby = false)
	{
        bool brainFullyLoaded = Brain.FullyLoaded;
        // Restart player settings => Gallery/Getting a newsave
        // Wait until save is loaded! We're not ready to show dialogs until then
        if (!brainFullyLoaded) { return false; }
        // True if we are recieving an entirely new save
        if (UiManager.instance._getNewestSave) { return false; }
        // Not in lobby
        if (!UiManager.IsInLobby()) { return false; }
        // Wait for tuning data to finish before showing popups, they might be the result of new promo SKUs
        if (!TuningDataManager.instance._tuningDataDownloaded) { return false; }
        // Entering lobby animations need to finish before we can show pop ups
        if (UiManager.instance._enteringLobbyAnimationsPlaying) { return false; }

        if (IncentivizedPush.TryShow(false, true)) { return true; }

        // Did the player end up in live tournaments with no ranking results
        if (TournamentDataManager.instance.TryShowTournamentResults()) { return true; }

        //Criteria for showing new VIP popup.
        VipManagerModel vipManager = Brain.instance._vipManagerModel;
        if (vipManager.ConditionallyShowVipSyncPopUp()) { return true; }

        // Show daily gift!
        if (DailyGiftController.instance._IsGiftReady)
		{
			UiManager.instance.ShowDailyBonusWindow();
            return true;
        }

        // Wait until first time mystery gift is over!
        if (ShouldShowPromo())
        {
            // Trigger a check for promos that we already downloaded
            CheckForActivePromos();

            foreach (Promo p in _promos)
            {
                if (p.TryShowFullScreenWindow())
                {
                    return true;
                }
            }
        }

        // For now, only show the gift box on Classic
        if (GameSettings.instance._isClassic)
        {
            // Should we show gift box?

            if (FreeGiftManager.instance._freeGifts.Any(gift => !gift.Value.claimed))
            {
                UiManager.instance.ShowGiftBoxWindow();
                return true;
            }
        }

        OnPromoWindowClosed(null);
        return false;
	}

	public static bool ShouldShowPromo()
	{
        // Needs the daily bonus check done, plus either more than one session or a slot machine id
        // set (none before the first machine is made).
        return (DailyGiftController.instance._checkedDailyBonus && (DataPersister.instance._data.numSessions > 1 || !string.IsNullOrEmpty(HelperMethods.CurrentSlotMachineName)));		
    }

    public void OnPromoWindowClosed(Promo promo)
    {
        if (_onPromoWindowClosed != null)
        {
            _onPromoWindowClosed(promo);
        }
    }
	
	//Got 0 promos, make sure we're not waiting for more
	public static void OnNoPromosRecieved()
	{
		if (instance != null)
		{
			ResetCheckTime();
            instance.OnCheckedForActivePromos();
			// Clearing the check time makes the next ShouldRefreshPromos call return true.
			instance.OnPromoWindowClosed(null); //could have switched to a no downloads promo window
		}
	}
}
