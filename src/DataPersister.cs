/*
 * Loads, checks, rotates and uploads the player's save. Start reads a log naming the current save
 * slot and loads that slot, migrating the old key format. If that fails, it scans every slot for
 * the one with the most actions, and creates fresh data if none loads.
 * ReplaceDataWithDownloadedSave swaps in a cloud copy and can revert to the local one. Both paths
 * end in OnDataLoaded, which normalises the data, hands it to Brain, enables saving and fires the
 * loaded callbacks. SaveData then writes the log, bumps the action counter and writes
 * checksum-prefixed json to one of five rotating slots, uploading at most every 30 seconds unless
 * forced.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using FC;
using JsonFx.Json;
using IO = System.IO;
using System.Linq;
using Debug = FC.Debug;


public class DataPersister
{
	/// <summary>
	/// Set by the constructor to the most recently created persister.
	/// </summary>
	public static DataPersister instance;

	/// <summary>
	/// Seconds between throttled server uploads in SaveToServer; forced uploads ignore it.
	/// </summary>
	private const float SAVE_FREQUENCY = 30f;
	/// <summary>
	/// Stamped into the log on each successful load and on new setup; the stored log version is
	/// compared against fixed thresholds to choose how files are read.
	/// </summary>
	private const int MAJOR_VERSION = 65;
	public delegate void DataLoadedCallback ( PersistedData data );

	public PersistedData _data;
	public PersistedDataLog _log;

	/// <summary>
	/// Last serialised or loaded save json, without its checksum prefix; TryLoadingDataFile
	/// overwrites it and SaveToServer refreshes it before hashing.
	/// </summary>
	private string _json;

	public static int _clientGameVersionOverride = 0;
	/// <summary>
	/// Stays false until the very end of OnDataLoaded; WriteData refuses to write before then, and
	/// AddOnDataLoadedCallback uses it to call late subscribers at once.
	/// </summary>
	public bool _loadedData;
	public static bool _upgradeFromOldSV = false;
	public float _cloudSyncLastTime;
	public int _cloudSyncCount;
	/// <summary>
	/// Unscaled startup time from which the next non-forced upload may go out; because it starts at
	/// zero, the first upload always passes.
	/// </summary>
	private float _nextServerSaveTime;
	/// <summary>
	/// Turned on in OnDataLoaded; SaveData and WriteData do nothing while it is false.
	/// </summary>
	private bool _allowSaves;
	private static bool _isAdmin = false;

	public static bool IsAdmin
	{
		// Both the options switch and the id match made in OnDataLoaded must hold; the setter only
		// changes the id-match half.
		get { return OptionsScreen._allowAdmin && _isAdmin; }
		set { _isAdmin = value; }
	}
	/// <summary>
	/// Facebook user ids that OnDataLoaded checks first when deciding admin status.
	/// </summary>
	public static HashSet<string> _adminFbIds = new HashSet<string>() { //fb ids
		"100000000000001",
		"100000000000002",
		"100000000000003",
		"100000000000004",
		"100000000000005",
		"100000000000006",
		"100000000000007",
		"100000000000008",
		"100000000000009",
		"100000000000010",
		"100000000000011",
		"100000000000012",
		"100000000000013",
		"100000000000014",
		"100000000000015",
		"100000000000016",
		"100000000000017",
		"100000000000018",
		"100000000000019",
		"100000000000020",
		"100000000000021",
		"100000000000022",
		"100000000000023",
	};
	/// <summary>
	/// Compared with HelperMethods.DeviceId in OnDataLoaded when the Facebook id gives no match.
	/// </summary>
	public static HashSet<string> _adminDeviceIds = new HashSet<string>() { //device ids
		"a-1382fa5ee4cf303cec88093ae38163ea",
		"i-13575D5C-3F82-49C1-ACB2-AA7D4451EC82",
		"i-86BFE06B-C205-4A16-B6C2-27B4E13654D8",
		"a-6bbb79a7be490e4da83ae637dfac7dc1",
		"i-2BB48EBC-FE8D-403F-80AE-5F7624BAAD40",
		"a-8e8527f090f344fc2eecad7ef220cb64",
		"a-a7e9a202e7282add187c7c4e21be8450",
		"i-FA1563D9-0C6C-4A15-88D7-467CC2EDBBF6",
		"i-EF25DC7D-E906-4F37-B53C-7750ABD7558C",
		"a-2480bd1b53e0c3dba56bb033c556a83b",
		"a-614b9131c780960d27fc6e488d6c32b4",
		"i-20CB5750-6269-4B4F-9F27-3955986E01BC", 
		"i-D43FA0C8-41DC-471C-9312-F718118324F2",
		"a-5ccefd43400e82fb38913eceb1ca4a0f",
		"i-0039D501-9B04-47C1-8F9D-233CEF37307B", 
		"a-41487bc2a38c9c2fcb4f08c1bae133e9", 
		"i-4116DA10-BB45-4A33-ABE1-CE4DE1DA08EA", 
		"i-67E09F89-04AB-480A-9959-1159D21D9AD4", 
		"i-9E2A8403-A08C-431E-AE1B-11977BBE0326", 
		"a-5d63a5c76ee74b97f10917c4a51812bf", 
		"i-2DD22A06-B31C-4441-BCF7-9A692D0C6DB3", 
		"i-A2E0FF43-A6D8-436F-B43A-C3B94BDE5F9C", 
		"a-7254bf90faa1f625f7d62035db51e09a", 
		"i-AC1DF3CB-0DF5-46FE-9C65-A8121E268397", 
		"a-a14d153b41a04381f757f9982b4b3133", 
		"i-16189EBD-0159-4E6E-8120-0B11516F51AF", 
		"i-BB6FF9B4-AC18-4FE8-BFD8-A7740B23BBE9", 
		"i-6E458777-92B1-43A7-9569-E7E6486D9B88", 
		"i-E81E7BD9-DDD4-4072-8C68-04A5AC362CC4", 
		"i-B87E1384-C49B-4EEB-A5F7-B118111FA141", 
		"i-B1365F7D-A363-426B-9A9E-1E29AD7D10AE", 
		"i-4F0ADA89-1368-4DF3-87B6-38221E16D797", 
		"i-AC770BE7-D1A5-4D62-8A5D-4A044410263D", 
		"a-b689d0fad18dbfb7e71a458536e83ce0", 
		"a-4868dd9b437baddcefa02cc6ea7b00c2", 
		"a-5bd877acbc2c2bfedbe0c44830575711", 
		"a-05e2a443dfa34cf3fd5745d4034c3a25", 
		"a-bcc7ae4ec65a733767f1421ab5e6ee76", 
		"a-9aa9048eb5ddc1145134acbb5b7e80ee", 
		"a-045389cd5f9b7adf853859f1ebc1d188", 
		"a-dc6bcb7924f158940793ad1379762aec", 
	};
	
	/// <summary>
	/// Null both when the log is missing and when the stored name is empty, so callers need only a
	/// null check.
	/// </summary>
	public string _FirstName		{ get { if (_log != null && !String.IsNullOrEmpty(_log.firstName)) { return _log.firstName; } return null; } }
	public string _FacebookUserId	{ get { return _data.fbUserId; }
		// Clearing the id only stores it. A non-empty id also resets the next Facebook connection
		// time to DateTime.MinValue, uploads a tracking event and registers the id with the remote
		// save service, so _log must already exist.
		set
		{
			Debug.Log(String.Format("Facebook: setting fb user id to {0}", value ?? "null"));

			if (!string.IsNullOrEmpty(value))
			{
				_log.fbConxNextTime = DateTime.MinValue;
			}
			_data.fbUserId = value;
			if (!string.IsNullOrEmpty(value))
			{
				TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.channel) { sub1 = TrackingEventSub1.fb_connect, cnt = 1 });
				RemoteSaves.instance.RegisterSocialNetworkId(_data.fbUserId, SocialNetworkType.Facebook, RegisterSocialNetworkIdCallback);
			}
		}
	}

	/// <summary>
	/// Only logs the outcome; none of the three responses changes local data.
	/// </summary>
	void RegisterSocialNetworkIdCallback(RemoteSaves.RegisterSocialNetworkResponse response)
	{
		if (response == RemoteSaves.RegisterSocialNetworkResponse.Error)
		{
			Debug.LogError("OnFbConnected: error");
			return;
		}
		else if (response == RemoteSaves.RegisterSocialNetworkResponse.FoundExistingGuid)
		{
			FC.Debug.Log("OnFbConnected: found existing guid");
		}
		else if (response == RemoteSaves.RegisterSocialNetworkResponse.RegisteredGuid)
		{
			FC.Debug.Log("OnFbConnected: registered our current guid");
		}
	}

	public DataPersister()
	{
		instance = this;
	}

	private event Action<PersistedData> _onDataLoaded;
	/// <summary>
	/// A callback added after loading is run at once with the current data and stays subscribed for
	/// later loads, such as a downloaded save.
	/// </summary>
	public void AddOnDataLoadedCallback( Action<PersistedData> cb )
	{
		_onDataLoaded += cb;
		if ( _loadedData )
		{
			cb( _data );
		}
	}
	
	public void RemoveOnDataLoadedCallback( Action<PersistedData> cb )
	{
		_onDataLoaded -= cb;
	}

	/// <summary>
	/// Must run before anything reads _data: every path leaves _data and _log set, from disk or
	/// from SetupNewData, and ends in OnDataLoaded.
	/// </summary>
	public void Start()
	{
		bool success = false;
		string errMsg;


		//load log file regardless of whether we're uploading check cksum or not
		success = TryLoadingLogFile(out errMsg);
		// errMsg stays null when the log file simply does not exist, so a first run reports
		// nothing.
		if (!success && errMsg != null) { RemoteSaves.instance.UploadUserError("LoadSave", errMsg); }

		bool runChecksum = true;
		if (success)
		{
			if (_log.memoryWarnings > 0)
			{
				Debug.Log("Startup: detected memory warnings in last run: " + _log.memoryWarnings);
				TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.debug) { sub1 = TrackingEventSub1.memory_warning_startup, cnt = _log.memoryWarnings, txt_val = Brain.instance.GetMemoryDebugMessage() });
				// Reset so the next run's count starts from zero.
				_log.memoryWarnings = 0;
			}

			if (!runChecksum)
			{
				RemoteSaves.instance.UploadUserError("LoadChecksum", String.Format("Load checksum was disabled. oldVersion({0}) newVersion({1})", _log.version, MAJOR_VERSION));
			}

			// Older logs point at files read as PersistedDataOld and converted; _upgradeFromOldSV
			// records that a migration happened.
			if (_log.version < 52) //json keys in persisted data changed from longFormatt
			{
				PersistedDataOld old;
				success = TryLoadingDataFile<PersistedDataOld>(_log.fileId, out old, out errMsg, null, runChecksum);
				if (!success && errMsg != null) { RemoteSaves.instance.UploadUserError("LoadSave", errMsg); }
				else
				{
					_data = Migrations.UpgradeFromOldSaveFile(old);
					_upgradeFromOldSV = true;
				}
			}
			else
			{
				success = TryLoadingDataFile<PersistedData>(_log.fileId, out _data, out errMsg, null, runChecksum);
				if (!success && errMsg != null) { RemoteSaves.instance.UploadUserError("LoadSave", errMsg); }
			}
		}

		// Fallback when the log or its slot failed: a fresh log is made and all five slots are
		// tried.
		if (!success)
		{
			_log = new PersistedDataLog();
			_log.numActions = 0;
			_log.fileId = 0;
			Debug.Log("loading all possible data files to check for best one.");
			int bestNumActions = 0;
			PersistedData bestData = null;
			// Keeps the slot with the highest numActions; because the comparison is strictly
			// greater than a start of 0, a slot with numActions 0 is never chosen. Example: slots
			// holding 40, 42, 38, 39 and 41 actions pick slot 1, and _log.fileId follows it.
			for (int i=0; i<FILE_HISTORY_SIZE; i++)
			{
				success = TryLoadingDataFile<PersistedData>(i, out _data, out errMsg, null, runChecksum);
				if (success && _data.numActions > bestNumActions)
				{
					bestData = _data;
					bestNumActions = _data.numActions;
					_log.fileId = i;
				}
			}
			if (bestData != null)
			{
				_data = bestData;
				Debug.Log(string.Format("found a working data file: level({0}) xp({1}) numActions({2})", _data.xpLevel, _data.xpAmount, _data.numActions));
				success = true;
			}
		}

		if (success)
		{
			Debug.Log("complete success. loaded: " + GetFilename(_log.fileId));
			// Stamping the current version makes the next startup read the slots through the
			// checksum-prefix path.
			_log.version = MAJOR_VERSION;
		}
		else
		{
			SetupNewData();
		}
		OnDataLoaded();
   	}

	/// <summary>
	/// The downloaded json must carry the same 12-character checksum prefix that WriteToDisk
	/// writes. A sync counter and time are recorded, the result is pushed through OnDataLoaded, and
	/// a forced save follows.
	/// </summary>
	public bool ReplaceDataWithDownloadedSave(string json, string newGuid, int expectedRandomId, Action cb = null)
	{
		//save new data file
		this._cloudSyncCount++;
		this._cloudSyncLastTime = Time.time;

		string old = null;
		// Serialising the current data first gives a copy to revert to if the downloaded json is
		// bad. The copy is plain json; its checksum is put in front when it is loaded.
		if (string.IsNullOrEmpty(this._json))		{	WriteData(false);			}
		if (string.IsNullOrEmpty(this._json))		{	Debug.LogError("ReplaceDataWithDownloadedSave _json IS STILL NULL!");	}
		else                                        {	old = string.Copy(_json);	}

		bool success = false;
		string errMsg = null;
		// Empty input or the literal text null skips parsing and goes straight to the revert path.
		if (json != null && json != "null" && json != string.Empty)
		{
			success = TryLoadingDataFile(-1, out _data, out errMsg, json, true, expectedRandomId);
		}

		if (!success)
		{
			if (errMsg != null) { UnityEngine.Debug.LogError(errMsg); RemoteSaves.instance.UploadUserError("LoadSave", errMsg); }
			Debug.Log("error loading downloaded save:");
			Debug.Log(errMsg);
			//revert back to old
			if (string.IsNullOrEmpty(old) || !TryLoadingDataFile(-1, out _data, out errMsg, HelperMethods.GetValidatingMessageHash(old) + old, true))
			{
				if (errMsg != null) { RemoteSaves.instance.UploadUserError("LoadSave", errMsg); }
				Debug.Log("error loading 'working' json too. creating new data. error: " + errMsg);
				// Neither the download nor the saved copy loaded, so fresh data is created;
				// numSessions is lowered by one after setup.
				SetupNewData();
				_data.numSessions--;
				success = true;
			}
			else
			{
				Debug.Log("################ reverted to 'working' json #####################");
				// The reverted local data is given the guid passed in rather than keeping its own.
				_data.guid = newGuid; 
				if (_data.guid == null) { _data.guid = string.Empty; } //for postInstantMessage 
				success = true;
			}
		}
		else
		{
			Debug.Log("loaded ##remote## save successfully");
		}

		// Runs the full normalisation and subscriber calls on whichever data won, including the
		// forced upload inside OnDataLoaded.
		OnDataLoaded();

		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.debug) { sub1 = TrackingEventSub1.cloud_sync, sub6 = success ? TrackingEventSub6.success.ToString() : TrackingEventSub6.fail.ToString(), val = 1, cnt = 1, txt_val = UiManager.instance.GetCloudSyncSaveInfoString("loaded save") });
		if (cb != null)
		{
			cb();
		}
		// A further forced upload after the callback; it goes through SaveData's guards, so it is
		// skipped until Brain reports fully loaded.
		instance.SaveData(true, true);
		return success;

	}

	/// <summary>
	/// Any failure leaves _log null, which Start then replaces with a fresh log.
	/// </summary>
	private bool TryLoadingLogFile(out string errMsg)
	{
		_log = LoadFromFile<PersistedDataLog>(GetLogFilename(), out errMsg);
		return _log != null;
	}
	
	/// <summary>
	/// Returns null for a missing, empty or unparsable file. errMsg stays null for a missing file,
	/// and for an empty one when logError is false; callers use that to decide whether to report.
	/// </summary>
	public T LoadFromFile<T>(string path, out string errMsg, bool logError = true) where T : class
	{
		bool success = false;
		errMsg = null;
		T data = null;

		if ( IO.File.Exists( path ) )
		{
			using IO.StreamReader reader = new IO.StreamReader( path );
			String json = reader.ReadToEnd();
			reader.Close();

			if ( json.Length > 0 )
			{
				try
				{
					data = JsonReader.Deserialize<T>( json );
				}
				catch ( Exception e )
				{
					success = false;
					Debug.Log(e.ToString());
					Debug.Log(json);

					errMsg = "failed parsing input file json: JsonFx exception: " + e.Message + ", " + path + " => " + json;
				}

				// Also reached after a thrown parse, since data is still null then; the null-input
				// message replaces the exception text.
				if ( data == null )
				{
					success = false;
					Debug.Log(json);
					errMsg = "failed parsing input file json: input is null: " + path + " => " + json;
				}
				else
				{
					success = true;
				}
			}
			else
			{
				success = false;
				if ( logError )
				{
					errMsg = "read data from input file but it was empty: " + path;
				}
			}

		}
		else
		{
			success = false;
			Debug.Log( "no saved input file data: " + path );
		}

		if ( !success && errMsg != null )
		{
			Debug.LogError( errMsg );
		}
		return data;
	}

	/// <summary>
	/// Reads json from the given string or from slot fileId, parses it as T and checks it, leaving
	/// the payload in _json. A string always has its first 12 characters taken as a checksum. A
	/// file does only when T is PersistedData and the log version is 0 or at least 63; otherwise
	/// the whole file is json, and the save's own hash is validated with expectedRandomId.
	/// </summary>
	private bool TryLoadingDataFile<T>(int fileId, out T data, out string errMsg, string json = null, bool runChecksum = true, int expectedRandomId = 0) where T: PersistedDataSaveFile
	{
		bool success = true;
		errMsg = null;
		data = null;

		string checksum = null;

		if (json != null && json != "null" && json != string.Empty)
		{
			// The checksum is assumed to be exactly the first 12 characters.
			this._json = json;
			checksum = json.Substring(0, 12);
			this._json = json.Substring(12);
		}
		else
		{
			var fileName = GetFilename(fileId);
			if ( IO.File.Exists( fileName ) )
			{
				if (typeof(T) == typeof(PersistedData) && (_log.version == 0 || _log.version >= 63))
				{
					try
					{
						using IO.StreamReader reader = new IO.StreamReader(fileName);
						var cks = new char[12];
						reader.ReadBlock(cks, 0, 12);
						checksum = new string(cks);
						this._json = reader.ReadToEnd();
						reader.Close();

						// With version 0 the prefix is not known to exist, so it is kept only when
						// the rest begins with the hash key; otherwise the file is re-read below
						// as plain json.
						if (_log.version == 0 && !_json.StartsWith("{\"hash\":"))
						{
							Debug.Log("I thought the json had the checksum in it, but I was wrong. " + checksum);
							success = false;
						}

					}
					catch (Exception e)
					{
						if (_log.version == 0)
						{
							success = false;
						}
						else
						{
							Debug.LogError(string.Format("Could not read checksum+json from save file. {0} {1}",e.GetType(),e.Message));
							success = false;
						}
					}
				}
				else
				{
					success = false;
				}

				// Fallback for older versions, other types and failed prefix reads: the whole file
				// is treated as json with no checksum.
				if (!success)
				{
					success = true;
					checksum = null;
					using IO.StreamReader reader2 = new IO.StreamReader(fileName);
					this._json = reader2.ReadToEnd();
					reader2.Close();
				}
			}
			else
			{
				success = false;
				Debug.Log("no saved data.");
			}
		}

		// Every read failure reaches the else branch with the empty-data message, including a
		// missing file.
		if ( success && this._json.Length > 0 )
		{
			try
			{
				data = JsonReader.Deserialize<T>(this._json);
			}
			catch(Exception e)
			{
				success = false;
				Debug.Log(e.ToString());
				errMsg = String.Format("failed parsing json: JsonFx exception: {0}, {1}",e.Message,this._json);
			}

			// As in LoadFromFile, a thrown parse leaves data null and this message replaces the
			// exception text.
			if (data == null)
			{
				success = false;
				errMsg = "failed parsing json: data is null: " + this._json;
			}
			else if (checksum.IsEmpty() && string.IsNullOrEmpty(data.hash))
			{
				// Without a checksum prefix the save must carry its own hash for the validation
				// below.
				success = false;
				errMsg = "failed parsing json: data.hash is null or empty: " + this._json;
			}
			else
			{
				success = true;
				Debug.Log(String.Format("loaded data successfully: ({0})", data.GetSaveInfo()));
			}
		}
		else
		{
			success = false;
			errMsg = "read data from data file but it was empty";
		}
		if (success)
		{
			// A prefix checksum is verified against the json text; otherwise the save checks its
			// embedded hash against expectedRandomId.
			if (runChecksum )
			{
				if (checksum.IsNotEmpty())
				{
					if (ValidatingMessage.ValidateMessage(this._json, checksum) == false)
					{
						errMsg = String.Format("failed validation: json({0}) ### checksum({1})", this._json, checksum);
							success = false;
					}
				}
				else
				{
					if (data.ValidateMessage(expectedRandomId) == false)
					{
						errMsg = String.Format("failed validation: json({0}) ### hash({1}) ### rid({2})", this._json, data.GetHashMessage(), expectedRandomId);
							success = false;
					}
				}
			}
			// A save without a guid is rejected even when it parsed and validated.
			if (data.GetGuid() == null || data.GetGuid() == string.Empty)
			{
				errMsg = "loaded save succesfully but the guid was null so not going to use it.";
				success = false;
			}
		}
		return success;
	}

	/// <summary>
	/// Shared tail of every load path. It normalises _data, decides admin status and binds the data
	/// to Brain. It then enables saves, forces an upload and fires the subscribers, and sets
	/// _loadedData last.
	/// </summary>
	public void OnDataLoaded()
	{
		_clientGameVersionOverride = 0;

		//old saves from whatever reason had some different keys names in the timed activity dictionary, 
		//so just wipe them all out and refill it later on, we only lose the symbols locked statuses 
		//if user was using an old save version after they have that bug with any purchase and now restored from new save
		_data.timedActivityCounts = null;

		string facebookId = instance._data.fbUserId; //store this locally bc brain.awake might be called and brain.awake can overwrite _pd with a new datapersister
		if (!string.IsNullOrEmpty(facebookId) && _adminFbIds.Contains(facebookId))
		{
			_isAdmin = true;
		}
		else if (_adminDeviceIds.Contains(HelperMethods.DeviceId))
		{
			_isAdmin = true;
		}
		else
		{
			_isAdmin = false;
		}

		// Brain now holds the same PersistedData object, so edits through either side change the
		// same data.
		Brain.instance._pd = _data;
		if ( _data.guid == null )
		{
			_data.guid = string.Empty;
		}

		if (_data.unlockedMachines == null) { _data.unlockedMachines = new HashSet<string>(); }
		// When settings unlock all themes, the stored unlock list is emptied.
		if (GameSettings.instance._allThemesUnlocked)
		{
			_data.unlockedMachines.Clear();
		}
		FixUser.RemovePurchasedSkuPrefixes(_data);
		FixUser.ResetFreeSpins(_data);
		
		if (_data.iapReceipts == null) { _data.iapReceipts = new List<string>(100); }


		// Replace strips every occurrence anywhere in the sku, not only at the ends. Example with
		// prefix "p." and suffix "_s": "p.gold_s" becomes "gold_s" in the first pass, then "gold"
		// and finally "p.gold" in the second. With only a prefix configured, it is stripped and
		// not restored.
		if (_data.owedSkus != null && _data.owedSkus.Count > 0)
		{
			if (!string.IsNullOrEmpty(DynamicGameSettings.SkuPrefix))
			{
				// remove prefix
				HashSet<string> newOwedSkus = new HashSet<string>();
				foreach (var sku in _data.owedSkus)
				{
					newOwedSkus.Add(sku.Replace(DynamicGameSettings.SkuPrefix, string.Empty));
				}
				_data.owedSkus = newOwedSkus;
			}
			if (!string.IsNullOrEmpty(DynamicGameSettings.SkuSuffix))
			{
				// remove suffix
				HashSet<string> newOwedSkus = new HashSet<string>();
				foreach (var sku in _data.owedSkus)
				{
					string newSku = sku.Replace(DynamicGameSettings.SkuSuffix, string.Empty);
					// put prefix back exclusively
					newSku = string.Format("{0}{1}", DynamicGameSettings.SkuPrefix, newSku);
					newOwedSkus.Add(newSku);
				}
				_data.owedSkus = newOwedSkus;
			}
		}

		// for some legacy users, they started playing date can be empty.
		// we will put a default value for it, based on time.
		if (!_data.startedDate.IsSet())
		{
			// The fix waits for server time, so the date is filled in once ServerTimeManager
			// reports it rather than now.
			ServerTimeManager.instance.AddOnSetServerTimeCb(
				() =>
				{
					_data.FixStartedPlayingDate();
				}
			);
		}

		// remember app version
		PersistedDataChangeInfoSetAppVersion.Commit(_data);

		// The server type comes from the log, not from the save data.
		RemoteSaves.instance.SetServerType((RemoteSaves.ServerType)_log.serverTypeOverride);

		

		// Saves are enabled before the upload below, which goes only to the server and writes
		// nothing to disk.
		_allowSaves = true;
		SaveToServer(true, false, true);
		if ( _onDataLoaded != null )
		{
			_onDataLoaded( _data );
		}
		Debug.Log( "_onDataLoaded done" );

		SocialNetworkFacebook.FacebookInit();
		// Set last, so WriteData still refuses during the subscriber calls above.
		_loadedData = true;
	}

	public static int GetPlatform()
	{
		return 2;
	}

	/// <summary>
	/// Replaces both _data and _log; the log gets the current version, a Facebook connection time
	/// of now and empty promo collections. Callers run OnDataLoaded afterwards, as Start and
	/// ReplaceDataWithDownloadedSave do.
	/// </summary>
	public void SetupNewData()
	{
		FC.Debug.Log( "SetupNewData" );

		_data = PersistedData.SetupNewData();

		_log 						= new PersistedDataLog();
		_log.version				= MAJOR_VERSION;
		_log.fbConxNextTime			= DateTime.UtcNow;
		_log.purchasedPromos		= new HashSet< string >();
		_log.lastPromoIdL			= new List<string>();
		_log.lastPromoSeenTimeL 	= new List<DateTime>();
		_log.lastPromoSeenTimesL	= new List<int>();
		_log.firstPromoSeenTimeL	= new List<DateTime>();
		_log.seenAgeGateScreen		= false;
	}

	/// <summary>
	/// Number of rotating save slots; WriteData picks slot numActions modulo this, and Start scans
	/// all of them when the log fails.
	/// </summary>
	public const int FILE_HISTORY_SIZE = 5;
	/// <summary>
	/// Slot ids 0 to 4 map to separate files under Application.persistentDataPath.
	/// </summary>
	private string GetFilename(int id)
	{
		return String.Format( "{0}/Save_{1}.exe", Application.persistentDataPath, id );
	}

	
	private string GetLogFilename()
	{
		return String.Format( "{0}/Save_Log.exe", Application.persistentDataPath );
	}

	private string GetChangeLogFilename()
	{
		return String.Format( "{0}/CL.exe", Application.persistentDataPath );
	}

	/// <summary>
	/// Runs only when the UI exists, data is loaded with a non-empty guid, no newest-save download
	/// is pending and saves are allowed. Example: numActions 12 gives slot 2; the log records slot
	/// 2 and 12, then the data is written to Save_2 with numActions 13, so the next save uses slot
	/// 3. With writeData false only the log is written.
	/// </summary>
	public void WriteData(bool forceUploadSave = false, bool writeData = true, bool forceGetTuningData = false)
	{
		if (UiManager.instance == null)
		{
			return;
		}
		if (!_loadedData)
		{
			return;
		}
		if ( _data == null || _data.guid == null || _data.guid == string.Empty )
		{
			return;
		}
		if (UiManager.instance._getNewestSave)
		{
			//this is here to try to fix a bug about corrupt saves by preventing stray saves from getting saved that were probably cached 
			//in the case of a 'download a different save'/"loaded save" use case
			return;
		}

		if (_allowSaves == false)
		{
			return;
		}
		
		int fileId = _data.numActions % FILE_HISTORY_SIZE;
		_log.fileId = fileId;
		_log.numActions = _data.numActions;

		WriteToDisk(GetLogFilename(), JsonWriter.Serialize(_log));

		if (writeData)
		{
			_data.numActions++;

			// Every fifth action unloads unused assets and runs a garbage collection; every 33rd
			// action checks the connection.
			if (_data.numActions % FILE_HISTORY_SIZE == 0)
			{
				Resources.UnloadUnusedAssets();
				System.GC.Collect();
			}

			if (_data.numActions % 33 == 0)
			{
				RemoteSaves.instance.CheckConnection();
			}
			// The disk write goes to the slot just recorded in _log.fileId.
			SaveToServer(forceUploadSave, true, forceGetTuningData);
		}
	}

	/// <summary>
	/// Each call draws a new random rid and clears hash before serialising, so the hash computed
	/// here covers the fresh json. The disk copy is hash followed by json, while the upload sends
	/// json, rid and hash separately. Uploads are throttled to one per SAVE_FREQUENCY seconds
	/// unless forced, and any upload pushes the timer back.
	/// </summary>
	public void SaveToServer(bool forceUploadSave, bool writeToDisk, bool forceGetTuningData)
	{
		_data.rid = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
		_data.hash = null;

		CreateJsonData();
		var hash = HelperMethods.GetValidatingMessageHash(_json);

		if (writeToDisk)
		{
			WriteToDisk(GetFilename(_log.fileId), _json, hash);
		}
		if (forceUploadSave || Time.realtimeSinceStartup >= _nextServerSaveTime)
		{
			_nextServerSaveTime = Time.realtimeSinceStartup + SAVE_FREQUENCY;
			// The caller's flag goes through TuningDataManager, which makes the final decision.
			forceGetTuningData = TuningDataManager.ShouldDownloadTuningData(forceGetTuningData);
			RemoteSaves.instance.Save(_json, _data.rid, hash, forceGetTuningData);
		}
	}

	/// <returns>The until next server save in seconds.</returns>
	public float SecondsUntilNextServerSave()
	{
		return _nextServerSaveTime - Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Deletes any existing file, then writes hash, when given, followed by contents. A failed
	/// delete is reported and the write is still tried; a failed write shows a retry dialog that
	/// calls SaveData.
	/// </summary>
	public void WriteToDisk(string path, string contents, string hash = null)
	{
		IO.FileInfo fileInfo = new IO.FileInfo(path);
		if ( fileInfo == null )
		{
			Debug.LogError( "WriteData() get file info for writing failed: " + path );
		}
		else
		{
			try
			{
				if ( fileInfo.Exists )
				{
					fileInfo.Delete();
				}
			}
			catch ( Exception exception )
			{
				String exceptionMessage = exception.ToString();
				Debug.Log( "Delete dir problems in save data " + exceptionMessage );
				RemoteSaves.instance.UploadUserError("deleting_data", exceptionMessage.Substring(0, Mathf.Min(exceptionMessage.Length, 200)));
			}
		}

		try
		{
			using IO.StreamWriter sw = IO.File.CreateText( path );
			if ( sw == null )
			{
				Debug.LogError( "WriteData() opening file for writing failed: " + path );
			}
			if (hash != null)
			{
				sw.Write(hash);
			}
			sw.Write( contents );
			sw.Close();
		}
		catch ( Exception e )
		{
			// Three outcomes: out of space, permission denied, or any other error, whose message
			// is cut to 150 characters for display and 200 for the report.
			if (e.Message.Contains("Disk full"))
			{
				Brain.instance.ShowGenericErrorMessage("Error: Your device is out of storage space. Free up some space to save your progress.", SaveData, "Retry");
				RemoteSaves.instance.UploadUserError("saving_data", "device out of storage space");
			}
			else if (e is UnauthorizedAccessException)
			{
				Brain.instance.ShowGenericErrorMessage("Error: Slots Vacation couldn't save your progress to " + Application.persistentDataPath + ".  Your progress will not be saved.", SaveData, "Retry");
				RemoteSaves.instance.UploadUserError("saving_data", "write permission denied");
				Debug.Log(e.ToString());
			}
			else
			{
				Brain.instance.ShowGenericErrorMessage("Error: " + e.Message.Substring(0,Mathf.Min(e.Message.Length,150)), SaveData, "Retry");
				Debug.Log(e.ToString());
				RemoteSaves.instance.UploadUserError("saving_data", e.Message.Substring(0, Mathf.Min(e.Message.Length, 200)));
			}
		}
	}

	public void SaveData()
	{
		SaveData(false);
	}

	/// <summary>
	/// Saves only when saving is allowed, Brain is fully loaded and no tournament results animation
	/// is running. Coin totals are rounded to whole numbers, and maxCoinsEver is raised to today's
	/// maximum before writing.
	/// </summary>
	public void  SaveData( bool forceUploadSave, bool forceGetTuningData = false )
	{
		if (_allowSaves == false)
		{
			return;
		}
		if (!Brain._fullyLoaded)
		{
			Debug.Log("DataPersister.SaveData: not saving, because Brain._fullyLoaded == false");
			return;
		}

		if (TournamentResultsScreenFCE.instance != null)
		{
			if (TournamentResultsScreenFCE.instance._xpSpewing || TournamentResultsScreenFCE.instance._coinsSpewing)
			{
				return;
			}
		}

		RemoteSaves.instance.ReportDau();
		_data.maxCoinsToday = Math.Round( _data.maxCoinsToday );
		_data.maxCoinsYesterday = Math.Round( _data.maxCoinsYesterday );
		_data.maxCoinsEver = Math.Max( _data.maxCoinsEver, _data.maxCoinsToday );
		_data.totalCoinsBet = Math.Round( _data.totalCoinsBet );

		WriteData( forceUploadSave, true, forceGetTuningData);
	}

	/// <summary>
	/// Serialises all of _data into _json with no checksum prefix.
	/// </summary>
	public void CreateJsonData()
	{
		_json = JsonFx.Json.JsonWriter.Serialize( _data );
	}
}
