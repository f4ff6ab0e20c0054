/*
 * Runs Google Play in-app billing for the game: it starts the billing plugin, queries the store
 * inventory for the tuning-data packages plus promo and unlock SKUs, runs purchases and consumes,
 * and reports each outcome to registered success, fail and inventory callbacks. One state field,
 * _iapStoreState, allows a single store operation at a time; a request that arrives while another
 * is in flight is parked in the _pending* fields and replayed by RunPendingIapCommand after every
 * success, failure or inventory result. A completed consume records the SKU as owed in persisted
 * data and saves at once, so goods can be claimed later, and owed or unconsumed SKUs drive the
 * pending-purchase dialogs. Inventory queries need both tuning data and the billing-supported
 * event, so whichever of the two arrives second starts the first query. Purchase counts, verified
 * USD spend and a ring of recent receipts are kept in the persisted data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;


public class IAPManager
{
    public const string REAL_SKU_PREFIX = "com.dortarex.slotsvacation.";
    /// <summary>
    /// Empty, so the prefixed lookup in IsValidSku is skipped and only the plain SKU is checked.
    /// </summary>
    public const string SKU_PREFIX = "";
    public const string OTHER_PLATFORM_SKU_PREFIX = "com.dortarex.slotsvacation.";

	/// <summary>
	/// Capacity of the persisted receipt list; once it is full, AddReceipt overwrites entries in a
	/// ring using iapRIdx.
	/// </summary>
	public const int IAP_RECEIPT_LIST_SIZE = 100;

	/// <summary>
	/// Assigned by the constructor, so the most recently constructed manager is the one
	/// GetPackageData and GetPackageDataSize read from.
	/// </summary>
	public static IAPManager instance;

	/// <summary>
	/// Starts as the default packages and is replaced when tuning data arrives; each non-null
	/// package SKU is included in every inventory query.
	/// </summary>
	public IAPPackageData[] _packageData;

	/// <summary>
	/// Localized store price strings keyed by SKU, filled by QueryInventoryEvent; the first price
	/// received for a SKU is kept and never overwritten.
	/// </summary>
	public Dictionary<string, string> _skuPrices = new Dictionary<string, string>();

    /// <summary>
    /// Set to true when BillingSupportedEvent() is called.
    /// </summary>
    private bool _billingPreSupported = false;

    /// <summary>
    /// Set to true when the inventory query succeeds.
    /// Set to false when billing is not supported or the inventory query fails.
    /// </summary>
    public bool _billingSupported = false;
    /// <summary>
    /// In-memory total of verified USD added by AddPurchasedSkuVerified; the constructor sets it to
    /// zero.
    /// </summary>
    public float _USDSpendToday = 0.0f;

    /// <summary>
    /// SKUs the store reports as purchased but not yet consumed; rebuilt on each successful
    /// inventory query, cleared on data load, and an entry is removed when its consume succeeds.
    /// </summary>
    public HashSet<string> _unconsumedPurchases = new HashSet<string>();

	/// <summary>
	/// The store operation in flight; every completion or failure handler puts it back to nothing
	/// so the next command can start.
	/// </summary>
	private IapStoreState _iapStoreState = IapStoreState.nothing;

	/// <summary>
	/// Set by RestorePurchases so the next inventory result forces pending dialogs and reports when
	/// nothing was found; cleared once that result or a failure arrives.
	/// </summary>
	private bool _restorePurchasesAttempt = false;

    /// <summary>
    /// When true, the next successful purchase is left unconsumed and the state goes straight back
    /// to idle.
    /// </summary>
    private bool _dontConsumeNext = false;
	
	/// <summary>
	/// Inventory queries are skipped until tuning data has supplied the package list.
	/// </summary>
	private bool _gotTuningData = false;

	/// <summary>
	/// A command that could not start because the store was busy; replayed by RunPendingIapCommand
	/// once the state is nothing.
	/// </summary>
	private IapStoreState _pendingIapCommand = IapStoreState.nothing;
	private string _pendingIapSku = null;
	/// <summary>
	/// Force flag for a parked inventory query, passed through to RefreshPurchaseData on replay.
	/// </summary>
	private bool _pendingIapForceQueryInventory = false;
	/// <summary>
	/// Earliest Time.time at which an unforced inventory query may run; each query pushes it 30
	/// seconds ahead.
	/// </summary>
	private float _nextQueryInventoryTime = 0.0f;
    /// <summary>
    /// Earliest Time.time at which an unforced pending-purchase dialog may show again; each shown
    /// check pushes it 5 minutes ahead.
    /// </summary>
    private float _pendingSkuMessageNextTime = 0f;

	/// <summary>
	/// Tracking events handed back to a parked purchase when it is replayed.
	/// </summary>
	private List<TrackingEvent> _pendingTrackingEvents = null;

    /// <summary>
    /// Used both for the operation in flight and for the kind of parked command.
    /// </summary>
    enum IapStoreState
    {
        nothing = 0,
        doingPurchase = 1,
        doingConsume = 2,
        doingQueryInventory = 3
    };

    /// <summary>
    /// Last purchase failure text; ConsumePurchasedFailEvent reports it in preference to the
    /// consume error, and a successful purchase clears it.
    /// </summary>
    private string _purchaseError;

	/// <summary>
	/// SKU of the purchase or consume in flight, used to re-park that SKU when the store reports a
	/// retryable failure.
	/// </summary>
	private string _purchaseSku;

    /// <summary>
    /// Consecutive inventory failures; QueryInventoryFailedEvent retries while it is at most 4, so
    /// five retries run before the fail callback fires.
    /// </summary>
    private int _queryInventoryRetries = 0;

    /// <summary>
    /// Error from the last failed inventory query, shown in purchase and consume failure messages
    /// while billing is unsupported.
    /// </summary>
    private string _billingInitError;

	/// <summary>
	/// Tracking events for the purchase in flight; handed to the signature check when the consume
	/// succeeds and then set to null.
	/// </summary>
	private List<TrackingEvent> _eventsToUploadOnReceiptVerification;

    /// <summary>
    /// Created per purchase; Verify is called on it from the verification and consume handlers, and
    /// it is dropped once Verify returns true.
    /// </summary>
    private IapSignatureCheck _currentIapCheck = null;


    public IAPManager()
    {
        instance = this;

		_billingPreSupported = false;
		_billingSupported = false;
		_USDSpendToday = 0.0f;

		// Use default packages until we get data. Get data from the tuning data later.
		_packageData = PersistedDataChangeInfoPurchase._defaultPackages;
        // Registers for save-data loads so stale unconsumed SKUs are dropped when new data
        // arrives.
        DataPersister.instance.AddOnDataLoadedCallback(OnDataLoaded);

        // The plugin events are static; every store result comes back through these handlers,
        // which return _iapStoreState to nothing.
        GoogleIABManager.billingSupportedEvent += BillingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += BillingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent += QueryInventoryEventAndroid;
        GoogleIABManager.queryInventoryFailedEvent += QueryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += PurchaseCompleteAwaitingVerificationEvent;        
        GoogleIABManager.purchaseSucceededEvent += PurchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += PurchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += ConsumePurchasedEventAndroid;
        GoogleIABManager.consumePurchaseFailedEvent += ConsumePurchasedFailEvent;

        _queryInventoryRetries = 0;

		if(_billingSupported == true)
		{
			FC.Debug.Log( "IAPManager: init but _billingSupported, so not doing anything" );
		}
		else if(_billingPreSupported == true)
		{
			// Already received BillingSupportedEvent.
			// But maybe I didn't get any data from the server.
			FC.Debug.Log( "IAPManager: init but _billingPreSupported, so calling BillingSupportedEvent()" );
			// Replays the supported event so that an inventory query runs with the current data.
			BillingSupportedEvent();
		}
        else
        {
            // Turns plugin logging off, enables automatic signature checks and starts billing
            // setup; the outcome arrives later as BillingSupportedEvent or
            // BillingNotSupportedEvent.
            GoogleIAB.enableLogging(false);
            GoogleIAB.setAutoVerifySignatures(true);
            GoogleIAB.init( "YOUR_BASE64_RSA_PUBLIC_KEY" );
        }
    }

    /// <summary>
    /// Loaded save data replaces the player's state, so the unconsumed set is emptied until the
    /// next inventory query rebuilds it.
    /// </summary>
    void OnDataLoaded(PersistedData persistedData)
    {
        _unconsumedPurchases.Clear();
    }

    /// <summary>
    /// Invoked by RunQueryInventoryCb after each inventory result, and also when
    /// RefreshPurchaseData finds the requested SKU already owed or unconsumed.
    /// </summary>
    private event Action _queryInventoryCb;

    /// <summary>
    /// Registered through AddCallbacks; RunFailCb blanks user-cancel messages before invoking it.
    /// </summary>
    private event Action<string> _failCb;

    /// <summary>
    /// Receives the SKU when a consume completes or when Purchase finds the SKU already owed.
    /// </summary>
    private event Action<string> _successCb;

    /// <summary>
    /// Raised by RunSuccessCb after the success listeners, before any receipt verification has
    /// finished.
    /// </summary>
    public event Action _afterSuccessCbUnverified;

    /// <summary>
    /// Raised by AddPurchasedSkuVerified after verified spend has been recorded.
    /// </summary>
    public event Action _afterSuccessCbVerified;

    /// <summary>
    /// Until the tuning-data callback registered here runs, _gotTuningData stays false and no
    /// inventory query is sent.
    /// </summary>
    public void AfterLoaded()
    {
        TuningDataManager.instance.AddOnGotTuningDataCallback(GotTuningData);
    }

	public int GetPackageDataSize()
	{
		return instance._packageData.Length - 1;
	}

	/// <summary>
	/// Searches GetPackageData, so while a coin-store promo is active its packages are searched
	/// instead of the tuning packages; logs an error and returns null when nothing matches.
	/// </summary>
	public IAPPackageData GetPackageDataBySku( string sku )
	{
		IAPPackageData[] data = GetPackageData();
		if( data != null && data.Length > 0 )
		{
			for( int i = 0, iMax = data.Length; i < iMax; ++i )
			{
				if( data[i].sku == sku )
				{
					return data[i];
				}
			}
		}
		else
		{
			FC.Debug.LogError( "IapManager.GetPackageDataBySku: no data" );
		}

		FC.Debug.LogError( "IapManager.GetPackageDataBySku: can't find package for sku " + sku );

		return null;
	}

	/// <summary>
	/// Reads _packageData directly, ignoring any promo override; an out-of-range index throws.
	/// </summary>
	public IAPPackageData GetPackageDataByIndex( int index )
	{
		return _packageData[index];
	}

	/// <summary>
	/// Callers get the promo's package list whenever PromoManager reports a coin-store promo,
	/// otherwise the tuning packages.
	/// </summary>
	public IAPPackageData[] GetPackageData()
	{
		// Coin Store promo packages take priority over our tuning data
		Promo promo = PromoManager.instance.GetCoinStorePromo();

		if( promo != null )
		{
			return promo._info._iapPackageData;
		}

		return instance._packageData;
	}

	/// <summary>
	/// Tuning-data callback registered in AfterLoaded.
	/// </summary>
	private void GotTuningData(TuningData obj)
	{
		_gotTuningData = true;

		// Unconditionally update packages from the tuning file.
		string oldDataString = string.Empty;
		// Passing an empty old-data string makes the update unconditional; the new array is
		// written straight into _packageData.
		PersistedDataChangeInfoPurchase.UpdateCoinPackages( oldDataString, obj.coinPurchaseData, out _packageData );
		// If billing came up before tuning data, that earlier query was skipped by
		// QueryInventory's tuning check, so it is replayed now.
		if( _billingPreSupported == true )
		{
			BillingSupportedEvent();
		}
	}

	public static bool IsFreeIap()
	{
        return false;
	}

	/// <summary>
	/// A SKU is valid only if an inventory query returned a price for it; null or empty is never
	/// valid.
	/// </summary>
	public bool IsValidSku( string sku )
	{
		if( String.IsNullOrEmpty( sku ) )
		{
			return false;
		}

		if( _skuPrices != null )
		{
			// Hard code hack to normal sku
			if( _skuPrices.ContainsKey( sku ) ||
				(String.IsNullOrEmpty( SKU_PREFIX ) == false && _skuPrices.ContainsKey( SKU_PREFIX + sku )) )
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Owed or unconsumed goods take priority and get a forced dialog; otherwise both billing flags
	/// must be set, and the restore flag makes QueryInventoryEvent report what it found.
	/// </summary>
	public void RestorePurchases()
	{
        string pendingSku = HasOwedOrUnconsumedSku();
        if( !String.IsNullOrEmpty( pendingSku ) )
        {
            // User has something owed. Show message directing them where to claim it.
            ShowPendingSkuDialog(pendingSku, force:true, showNoPurchasesToRestoreForPromo:true);
            return;
        }
        
		if( _billingPreSupported == false || _billingSupported == false )
		{
			UiManager.instance.ShowGenericDialog( "Restore Purchases Failed",
												  "Restore Purchases failed: billing is not supported. \nRestarting the app or your phone might fix this.",
												  null, "Ok", "No" );
			return;
		}

        _restorePurchasesAttempt = true;

        RefreshPurchaseData();
	}

	/// <summary>
	/// A SKU already owed or unconsumed skips the store and runs the inventory callbacks directly;
	/// otherwise retries and the stored init error are reset and a query is attempted, which does
	/// nothing until billing has been reported supported.
	/// </summary>
	public void RefreshPurchaseData( string sku = null, bool force = true )
    {
        if( !String.IsNullOrEmpty( sku ) && HasUnconsumedSku( sku ) )
		{
            RunQueryInventoryCb(); // so that the dialog to consume can pop up
		}
		else if( !String.IsNullOrEmpty( sku ) && HasOwedSku( sku ) )
		{
            RunQueryInventoryCb();
		}
        else if( _billingPreSupported == true )
        {
            _billingInitError = null;
            _queryInventoryRetries = 0;
            QueryInventory(force);
        }
    }

	/// <summary>
	/// Raised by the plugin and replayed from the constructor and GotTuningData; always forces a
	/// query so the throttle cannot skip it.
	/// </summary>
	void BillingSupportedEvent()
	{
		_billingPreSupported = true;

		FC.Debug.Log( "IAPManager: BillingSupportedEvent, got tuning data = " + _gotTuningData );

		QueryInventory( true );
	}

	/// <summary>
	/// IAPManager is a plain class, so the coroutine is started on Brain.
	/// </summary>
	private void QueryInventory( bool force = true )
	{
		if( _gotTuningData == true )
		{
			Brain.instance.StartCoroutine( QueryInventoryCor( force ) );
		}
	}

	/// <summary>
	/// Three gates: while busy, the query is parked unless a query is already in flight; before
	/// billing support it is dropped; and an unforced query within 30 seconds of the last is
	/// skipped. Example: a forced query at time 0 sets the next time to 30, so an unforced call at
	/// time 10 only logs.
	/// </summary>
	private IEnumerator QueryInventoryCor( bool force )
	{
		if( _iapStoreState != IapStoreState.nothing )
		{
			FC.Debug.Log( "IAPManager: QueryInventoryCor: not querying inventory because we're already doing something: " + _iapStoreState.ToString() );

			if( _iapStoreState != IapStoreState.doingQueryInventory )
			{
				_pendingIapCommand = IAPManager.IapStoreState.doingQueryInventory;
				_pendingIapForceQueryInventory = force;
			}

			yield break;
		}

		if( _billingPreSupported == false )
		{
			FC.Debug.Log( "IAPManager: QueryInventoryCor: not querying inventory because _billingPreSupported = false" );
			yield break;
		}

		if( force == true || Time.time >= _nextQueryInventoryTime )
		{
			_nextQueryInventoryTime = Time.time + 30.0f;
			QueryInventoryInternal();
		}
		else
		{
			FC.Debug.Log( "IAPManager: QueryInventoryCor: not querying inventory because time. " + Time.time.ToString() + " vs " + _nextQueryInventoryTime );
		}
	}

	/// <summary>
	/// Builds the SKU list from non-null package SKUs, the tuning promo SKUs and three unlock SKUs,
	/// each mapped through GetOverrideSku.
	/// </summary>
	private void QueryInventoryInternal()
	{
		if( _gotTuningData == false )
		{
			return;
		}

		List< string > skus = new List< string >();
		
		foreach (IAPPackageData packageData in _packageData)
		{
			if( packageData.sku != null )
			{
                skus.Add(GetOverrideSku(packageData.sku));
			}
		}

		if (TuningDataManager._data.promoSkus != null)
		{
			foreach (string sku in TuningDataManager._data.promoSkus)
			{
				skus.Add(GetOverrideSku(sku));
			}
		}

        // vip unlocks sku
        skus.Add(GetOverrideSku("unlock1_99"));
        skus.Add(GetOverrideSku("unlock2_99"));
        skus.Add(GetOverrideSku("unlock4_99"));

		// If busy, the query is parked as forced so the replay bypasses the 30-second throttle.
		if( _iapStoreState != IapStoreState.nothing )
		{
			FC.Debug.Log( "IAPManager: QueryInventoryInternal: not querying inventory because we're already doing something: " + _iapStoreState.ToString() );

			_pendingIapCommand = IAPManager.IapStoreState.doingQueryInventory;
			_pendingIapForceQueryInventory = true;

			return;
		}


		// The waiter is started before the plugin call; RunQueryInventoryCb and RunFailCb cancel
		// it.
		Brain.instance.RunIapQueryInventoryWaiter();
        
        _iapStoreState = IapStoreState.doingQueryInventory;
		FC.Debug.Log( "IAPManager: QueryInventoryInternal: querying inventory with " + skus.Count.ToString("N0") + " skus. Skus: " + string.Join( ", ", skus.ToArray() ) );


        GoogleIAB.queryInventory( skus.ToArray() );
    }

    /// <summary>
    /// Returns the SKU unchanged; every SKU sent to the store passes through here, so store and
    /// game SKUs are the same.
    /// </summary>
    public static string GetOverrideSku( string sku )
    {
        return sku;
    }

    /// <summary>
    /// Inverse of GetOverrideSku for SKUs coming back from the store; also unchanged.
    /// </summary>
    public static string GetNormalSku( string sku )
    {
        return sku;
    }

    /// <summary>
    /// Clears _billingSupported and the busy state but leaves _billingPreSupported as it was.
    /// </summary>
    void BillingNotSupportedEvent(string error)
    {
        _billingSupported = false;
        _iapStoreState = IapStoreState.nothing;

		FC.Debug.Log( "IAPManager: BillingNotSupportedEvent" );
		FC.Debug.Log( error );
    }

    void BillingNotSupportedEvent()
    {
        BillingNotSupportedEvent("Can not get items from Amazon Store.");
    }

	#region Android Stuff

    // When I query inventory these events get sent.
    void QueryInventoryEventAndroid(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
        List<GenericStoreProduct> storeProducts = new List<GenericStoreProduct>();
		foreach( GoogleSkuInfo info in skus )
        {
            storeProducts.Add(new GenericStoreProduct() { productId = GetNormalSku(info.productId), price = info.price});
        }

        List<GenericStoreProduct> storePurchaseProducts = new List<GenericStoreProduct>();
        foreach( GooglePurchase info in purchases )
        {
            storePurchaseProducts.Add(new GenericStoreProduct() { productId = GetNormalSku(info.productId), purchaseState = info.purchaseState });
        }

        QueryInventoryEvent(storeProducts, storePurchaseProducts);
	}

    /// <summary>
    /// On success, retries reset, billing becomes supported and the state goes idle before prices
    /// and purchases are processed.
    /// </summary>
    void QueryInventoryEvent(List<GenericStoreProduct> skus, List<GenericStoreProduct> purchases)
    {
		FC.Debug.Log( string.Format( "IAPManager: QueryInventoryEvent success. got {0} skus.", skus.Count ) );

		_queryInventoryRetries = 0;
        _billingSupported = true;
        _iapStoreState = IapStoreState.nothing;

		foreach( var item in skus )
		{
			if( _skuPrices.ContainsKey( item.productId ) == false )
			{
				_skuPrices.Add( item.productId, item.price );
			}

			FC.Debug.Log(string.Format("IAPManager: got product. sku({0}) price({1})", item.productId, item.price));
		}

		bool ownSomething = false;
		string lastPromoSku = null;
		// Rebuilt from scratch, so a SKU consumed elsewhere drops out here.
		_unconsumedPurchases.Clear();
		foreach (GenericStoreProduct purchase in purchases)
		{
            if (purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
			{
				FC.Debug.Log(string.Format("got unconsumed purchase. saving it. sku({0}) status({1})", purchase.productId, purchase.purchaseState));
				_unconsumedPurchases.Add(purchase.productId);

				// Promo dialogs are deferred: a non-promo purchase resets lastPromoSku, so one is
				// shown only for a promo seen after the last non-promo. Example: for [promoA,
				// coin1] only coin1's dialog runs; for [coin1, promoA] both run.
				if (purchase.productId.Contains("promo") == true)
				{
					lastPromoSku = purchase.productId;
				}
				else
				{
					// Unforced calls share the 5-minute throttle, so with several purchases
					// usually only the first dialog appears unless this is a restore.
					ShowPendingSkuDialog(purchase.productId, force: _restorePurchasesAttempt);
					lastPromoSku = null;
				}
				ownSomething = true;
			}
		}

		if (String.IsNullOrEmpty(lastPromoSku) == false)
		{
			ShowPendingSkuDialog(lastPromoSku, force: _restorePurchasesAttempt);
		}

		if (DataPersister.instance._data.owedSkus != null)
		{
			// Only the first owed SKU enumerated gets a dialog because of the break; it counts as
			// owning something for the restore report.
			foreach (string sku in DataPersister.instance._data.owedSkus)
			{
				ShowPendingSkuDialog(sku);
				ownSomething = true;
				break;
			}
		}
        
		if( _restorePurchasesAttempt == true )
		{
            _restorePurchasesAttempt = false;
			if( ownSomething == false )
			{
				ShowNoPurchasesToRestoreDialog();
			}
		}

        // Runs inventory listeners and then any parked command.
        RunQueryInventoryCb();
    }

	public void ShowNoPurchasesToRestoreDialog()
	{
		UiManager.instance.ShowGenericDialog( "Restore Purchases Failed", "We couldn't find any purchases to be restored.", null, "OK", string.Empty );
	}

	/// <summary>
	/// Throttled to one check every 5 minutes unless forced; promo SKUs never show a dialog but
	/// still push the timer forward when they get past the throttle.
	/// </summary>
	public void ShowPendingSkuDialog(string sku, bool force = false, bool showNoPurchasesToRestoreForPromo = false )
	{
		bool showDialog = false;
        if (force == true || Time.time >= _pendingSkuMessageNextTime)
		{
			showDialog = true;
			_pendingSkuMessageNextTime = Time.time + 5 * 60.0f; // 5 minutes

			string helpString = null;
			if (sku.Contains("promo") == true)
			{
                helpString = "To get your on-sale purchase, open up the sale window again.\n";
				showDialog = false; // don't show dialog for promo. just restore it automatically 
			}
            else if (sku.Contains("unlock") == true)
            {
                helpString = "To claim your unlock, enter any locked machine.\n";
            }
			else
			{
				helpString = "To get your coins, open up the Coin Store.\n";
			}

			if( showDialog == true )
			{
				string message = string.Format("You have a purchase waiting for you: {0}.\n{1}  If you need additional help, contact us from the Options screen.", sku, helpString);
				UiManager.instance.ShowGenericDialog("Found Pending Purchase!", message,
					null, "OK", string.Empty);
			}
		}
	}

    /// <summary>
    /// Marks billing unsupported, records the error and goes idle; a pending restore reports its
    /// failure immediately.
    /// </summary>
    public void QueryInventoryFailedEvent(string error)
    {
		FC.Debug.Log( "IAPManager: QueryInventoryFailedEvent" );
		FC.Debug.Log( error );

        _billingInitError = error;
        _iapStoreState = IapStoreState.nothing;
		_billingSupported = false;
		if( _restorePurchasesAttempt == true )
        {
			_restorePurchasesAttempt = false;
            UiManager.instance.ShowGenericDialog( "Restore Purchases Failed",
                "Restore Purchases failed: could not query the store. "+error,
                null, "OK", string.Empty);
        }

        // Retries call QueryInventoryInternal directly, bypassing the 30-second throttle; after
        // the fifth retry the fail callbacks run instead.
        if (_queryInventoryRetries <= 4)
        {
            _queryInventoryRetries++;
            QueryInventoryInternal();
        }
        else
        {
            RunFailCb(error);
        }
    }

    void QueryInventoryFailedEvent()
    {
        QueryInventoryFailedEvent("Can't get list of Amazon items.");
    }
	#endregion //Android Stuff

    /// <summary>
    /// Returns "???" for any SKU without a store price, including null or empty.
    /// </summary>
    public string GetPriceForSku(string sku)
    {
        if (!String.IsNullOrEmpty(sku) && _skuPrices != null && _skuPrices.ContainsKey(sku))
        {
			return _skuPrices[sku];
        }
		return "???";
    }

	/// <summary>
	/// Finds the first package cheaper than the SKU's parsed price and uses the package before it
	/// (or the first package if that is index 0); if none is cheaper it uses index 5, so the list
	/// needs at least six entries then. Example: lower package 100 points at 4.99, SKU price 9.99
	/// gives 100 / 4.99 * 9.99, about 200.2 points.
	/// </summary>
	public float GetVipPointsForSku( Brain brain, string sku )
	{
		float dollars = GetUsdPriceForSku( sku );

		IAPPackageData lowerPackage = null;
		for( int i = 0, iMax = _packageData.Length; i < iMax; ++i )
		{
			if( _packageData[i].dollarPrice < dollars )
			{
				if (i==0)
				{
					lowerPackage = _packageData[0];
					break;
				}
				lowerPackage = _packageData[i-1];
				break;
			}
		}
		if( lowerPackage == null )
		{//more than the largest package size
			lowerPackage = _packageData[5];
		}
		float pointsPerDolar = (lowerPackage.vipPoints / lowerPackage.dollarPrice);
		float vipPoints = pointsPerDolar * dollars;
		return vipPoints;
	}

	/// <summary>
	/// Reads the price from the SKU itself: digits are kept, each underscore becomes a decimal
	/// point, everything else is dropped. Example: "coin9_99" becomes "9.99" and returns 9.99;
	/// "unlock1_99" returns 1.99.
	/// </summary>
	public float GetUsdPriceForSku(string sku)
	{
		if (String.IsNullOrEmpty(sku))
		{
            RemoteSaves.instance.UploadUserError("MAT", string.Format("GetUsdPriceForSku: sku is null or empty)", sku), false);
			// Null or empty SKUs are reported as a user error and return this fixed value.
			return 12.34f;
		}

		StringBuilder numOnly = new StringBuilder();
		int len = sku.Length;
		for (int i = 0; i < len; ++i)
		{
			char character = sku[i];
			if (Char.IsDigit(character))
			{
				numOnly.Append(character);
			}
			else if (character == '_')
			{
				numOnly.Append(".");
			}
		}

		string numOnlyString = numOnly.ToString();
		if (!String.IsNullOrEmpty(numOnlyString))
		{
			float num = 0;
			if (float.TryParse(numOnlyString, out num))
			{
				return num;
			}
		}

        // Reached when the filtered text is empty or not a single number, such as text with two
        // decimal points; returns 0 after reporting.
        RemoteSaves.instance.UploadUserError("IAP", String.Format("GetUsdPriceForSku: missing sku: {0}", sku), false);
		return 0.0f;
	}

    /// <summary>
    /// Registers only a fail listener and buys with a coin amount of 0.
    /// </summary>
    public void PurchaseWithoutConsume(string sku)
    {
        AddCallbacks( null, PurchaseWithoutConsumeFailCallback, null );
		Purchase( new PurchaseRequest( sku, TreasurePrizeType.None, 0 ), null );
        // Set after the call because Purchase clears this flag before it starts a store purchase.
        _dontConsumeNext = true;
    }

    /// <summary>
    /// Removes itself so it handles only one failure.
    /// </summary>
    void PurchaseWithoutConsumeFailCallback(string errorMsg)
    {
		RemoveCallbacks( null, PurchaseWithoutConsumeFailCallback, null );
		FC.Debug.Log("IAPManager: PurchaseWithoutConsume error: " + errorMsg);
    }

	/// <summary>
	/// The event list must be non-null because its Count is read; the coin amount is truncated to
	/// int and written with the VIP bonus into every event.
	/// </summary>
	public void Purchase( IAPPackageData package, List<TrackingEvent> eventsToUploadOnReceiptVerification )
    {
		int coinAmount = (int)package.FinalCoinAmount( Brain.instance._vipManagerModel );

		// Add special things to events
		for( int i = 0, iMax = eventsToUploadOnReceiptVerification.Count; i < iMax; ++i )
		{
			TrackingEvent ev = eventsToUploadOnReceiptVerification[i];
			ev.coin_source = (ulong)coinAmount;
			ev.vip_bonus = (ulong)package.GetVipAddCoinAmount( Brain.instance._vipManagerModel );
		}

		Purchase( new PurchaseRequest( package.sku, TreasurePrizeType.None, coinAmount ), eventsToUploadOnReceiptVerification );
    }

	/// <summary>
	/// Checks run in order: a missing guid fails, an owed SKU succeeds at once, an unconsumed SKU
	/// is consumed, a newer save fails, a busy store parks the purchase, and unsupported billing
	/// fails and re-queries; only then does a store purchase start.
	/// </summary>
	public void Purchase(PurchaseRequest pr, List<TrackingEvent> eventsToUploadOnReceiptVerification)
    {
		string sku = GetNormalSku( pr._sku );

		FC.Debug.Log( "IAPManager: Purchase: " + sku );

		if (DataPersister.instance == null || DataPersister.instance._data == null || 
			String.IsNullOrEmpty(DataPersister.instance._data.guid))
		{
			FC.Debug.Log("IAPManager: Purchase: guid is not set yet.");
			RunFailCb( "We're still setting up your game. Please try your purchase in a couple of minutes." );

			return;
		}

		// Make sure we don't ask about an unconsumed purchase.
		// This would happen if we have an owedSku and a new sku comes along.
		if (HasOwedSku( sku ) == true)
		{
			FC.Debug.Log( "IAPManager: Purchase: already own sku. " + sku );
			_eventsToUploadOnReceiptVerification = eventsToUploadOnReceiptVerification;
			RunSuccessCb(sku);
			return;
		}

		if (HasUnconsumedSku(sku) == true)
		{
			FC.Debug.Log( "IAPManager: Purchase: already own sku, but need to consume it. " + sku );
			_eventsToUploadOnReceiptVerification = eventsToUploadOnReceiptVerification;
            ConsumeSku(sku);
            return;
        }

        // Cleared here; PurchaseWithoutConsume sets it again after this method returns.
        _dontConsumeNext = false;

        if (UiManager.instance._getNewestSave == true)
        {
            // need to show a dialog to pushers to go back to the lobby. The dialog is currently shown
            // by a function which is only called on updating the ui
            RunFailCb("Error: you have a newer save available. Please return to the lobby.");
            return;
        }

        // Parked purchases are replayed by RunPendingIapCommand with a coin amount of 0; only a
        // busy state other than querying also reports a failure.
        if (_iapStoreState != IapStoreState.nothing)
        {
			if (_iapStoreState == IapStoreState.doingQueryInventory)
			{
				// no error. Just query inventory might be out of date, doing it later
				// technically RunFailCb should only be called when we receive an error from the store.
			}
			else
			{
				// real error
				RunFailCb("Error: invalid state for purchase: " + _iapStoreState.ToString());
			}

			_pendingIapCommand = IAPManager.IapStoreState.doingPurchase;
			_pendingIapSku = sku;
			_pendingTrackingEvents = eventsToUploadOnReceiptVerification;
            return;
        }

        if( _billingSupported == false )
        {
			if( String.IsNullOrEmpty( _billingInitError ) )
			{
				RunFailCb("Error: Store initialization failed.");
			}
			else
			{
				RunFailCb("Store error: " + _billingInitError);
			}

			// Starts a fresh inventory query so billing can recover for a later attempt.
			RefreshPurchaseData();
            return;
        }

        _iapStoreState = IapStoreState.doingPurchase;

		_purchaseSku = sku;
        _eventsToUploadOnReceiptVerification = eventsToUploadOnReceiptVerification;

        Brain.instance.RunIapStoreWaiter();

        // Paired with SetPortraitDisabled in the success and failure handlers.
        SocialNetworkFacebook.SetPortraitEnabled();

        // A new signature check for each purchase, used later by the verification and consume
        // handlers.
        _currentIapCheck = new IapSignatureCheck();

        // normal purchase
		GoogleIAB.purchaseProduct( GetOverrideSku( _purchaseSku ), DataPersister.instance._data.guid );
    }

    /// <summary>
    /// Same gating as Purchase: a newer save fails, unsupported billing fails and re-queries, and a
    /// busy store parks the consume.
    /// </summary>
    public void ConsumeSku(string sku)
    {
        sku = GetNormalSku(sku);

        if (UiManager.instance._getNewestSave == true)
        {
            RunFailCb("Error: you have a newer save available. Please return to the lobby.");
            return;
        }

        FC.Debug.Log( "IAPManager: ConsumeSku: " + sku );

        if (_billingSupported == false)
        {
			if( String.IsNullOrEmpty( _billingInitError ) )
			{
				RunFailCb("Error: Store initialization failed.");
			}
			else
			{
				RunFailCb("Store error: " + _billingInitError);
			}

			RefreshPurchaseData();

            return;
        }

        if (_iapStoreState != IapStoreState.nothing)
        {
			if (_iapStoreState == IapStoreState.doingQueryInventory)
			{
				// no error. Just query inventory might be out of date, doing it later
				// technically RunFailCb should only be called when we receive an error from the store.
			}
			else if (_iapStoreState == IapStoreState.doingConsume  &&  _pendingIapSku == sku)
			{
				// already working on it. good.
			}
			else
			{
				RunFailCb("Error: invalid state for consume: " + _iapStoreState.ToString());
			}

			_pendingIapCommand = IAPManager.IapStoreState.doingConsume;
			_pendingIapSku = sku;
            return;
        }

        _iapStoreState = IapStoreState.doingConsume;
        _purchaseSku = sku;


        Brain.instance.RunIapStoreWaiter();
        
        GoogleIAB.consumeProduct(GetOverrideSku(_purchaseSku));
    }

    /// <summary>
    /// A missing product marks the player shady and takes the generic failure path with code 0;
    /// otherwise the purchase goes on to be consumed.
    /// </summary>
    void PurchaseSucceededEvent(GooglePurchase purchase)
    {
        SocialNetworkFacebook.SetPortraitDisabled();

		if (purchase == null || String.IsNullOrEmpty(purchase.productId))
		{
            // we won't have an accurate picture of spend. Let's just say they cheated.
            RemoteSaves.instance.UploadUserError("IAP", "error: GooglePurchase or productId is null", false);
            DataPersister.instance._data.shady = true;
            PurchaseFailedEvent("Store error. Please try again.", 0);
			return;
		}

        PurchaseSucceededAndReceiptVerifiedEvent(new GenericStoreProduct() {productId = GetNormalSku(purchase.productId)});
    }

    /// <summary>
    /// Receives the raw purchase json and signature; a check is created if the purchase started
    /// without one, and it is dropped once Verify returns true.
    /// </summary>
    void PurchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
    {
		FC.Debug.Log( string.Format( "Purchase complete. awaiting verification. json({0}) sig({1})", purchaseData, signature ) );

        if (_currentIapCheck == null)
        {
            _currentIapCheck = new IapSignatureCheck();
        }

        if (_currentIapCheck.Verify(purchaseData, signature) == true)
        {
            _currentIapCheck = null;
        }
    }

    /// <summary>
    /// Seeing an order id a second time flags the player as shady and returns false.
    /// </summary>
    public bool IsUniqueReceipt(string receipt)
    {
        if (DataPersister.instance._data.iapReceipts.Contains(receipt) == true)
        {
            DataPersister.instance._data.shady = true;
            return false;
        }

        return true;
    }

    /// <summary>
    /// Example: with 100 stored receipts and iapRIdx at 103, slot 3 is replaced and the index
    /// becomes 104.
    /// </summary>
    public void AddReceipt(string receipt)
    {
        List<string> receipts = DataPersister.instance._data.iapReceipts;
        if (receipts.Count < IAP_RECEIPT_LIST_SIZE)
        {
            receipts.Add(receipt);
        }
        else
        {
            receipts[DataPersister.instance._data.iapRIdx % IAP_RECEIPT_LIST_SIZE] = receipt;
            ++DataPersister.instance._data.iapRIdx;
        }
    }

    /// <summary>
    /// Unless _dontConsumeNext is set, consumes right away with a waiter running; the result
    /// arrives in ConsumePurchasedEventAndroid or ConsumePurchasedFailEvent.
    /// </summary>
    void PurchaseSucceededAndReceiptVerifiedEvent(GenericStoreProduct purchase)
    {
        FC.Debug.Log( "IAPManager: Purchase success. Now consuming product: " + purchase.productId );

        _purchaseError = null;
        
        if (_dontConsumeNext == true)
        {
            _dontConsumeNext = false;
            _iapStoreState = IapStoreState.nothing;
        }
        else
        {
            _iapStoreState = IapStoreState.doingConsume;

            Brain.instance.RunIapStoreWaiter();
            
            GoogleIAB.consumeProduct(GetOverrideSku(purchase.productId));
        }
    }


    /// <summary>
    /// Code -1 means only the error text is matched against the special cases.
    /// </summary>
    public void PurchaseFailedEvent(string error)
	{
		PurchaseFailedEvent( error, -1 );
    }

    // Called if they dismiss the purchase dialog OR if they try to buy something they shouldn't have. (not consumed, so the store complains but doesn't refund.)
    public void PurchaseFailedEvent(string error, int responseCode)
    {
        FC.Debug.Log("IAPManager: PurchaseFailedEvent: " + responseCode + ", " + error);

		if (responseCode == -1002 || error.Contains("-1002:Bad response received"))
		{
			// Keep the current command pending so it can be run again later.
			_pendingIapCommand = _iapStoreState;
			_pendingIapSku = _purchaseSku;
			_pendingTrackingEvents = _eventsToUploadOnReceiptVerification;

			return;
		}
		else if (responseCode == 7 || error.Contains("7:Item Already Owned"))
        {
            // do a special consume call
			_pendingIapCommand = IAPManager.IapStoreState.doingConsume;
			_pendingIapSku = _purchaseSku;
			return;
        }

		// Other failures pass the purchase's events to SendEvents, go idle and run the fail
		// callbacks.
		SendEvents( false, _eventsToUploadOnReceiptVerification );

        SocialNetworkFacebook.SetPortraitDisabled();

        _purchaseError = error;
        _iapStoreState = IapStoreState.nothing;
        RunFailCb(error);
    }

	/// <summary>
	/// Starts the fail waiter with a cancel message; RunFailCb and RunSuccessCb cancel that waiter
	/// if the store answers first.
	/// </summary>
	public void OnResumePause()
	{
		// when purchase dialog goes away, we need an update from the store, so that happens onresume
		Brain.instance.RunIapFailWaiter( "Purchase cancelled." );
	}

	/// <summary>
	/// Goes idle and reports the error, which also replays any parked command.
	/// </summary>
	public void AfterFailWait( string error )
	{
		FC.Debug.Log( "IAPManager: PurchaseFailedEvent - AfterFailWait: " + error );

		SocialNetworkFacebook.SetPortraitDisabled();

		_purchaseError = error;
		_iapStoreState = IapStoreState.nothing;

		RunFailCb( error );
	}
    
    /// <summary>
    /// Consume success: validates the product, normalizes the SKU, removes it from the unconsumed
    /// set and rejects a repeated order id before any goods are granted.
    /// </summary>
    void ConsumePurchasedEventAndroid(GooglePurchase purchase)
    {

		if (purchase == null || String.IsNullOrEmpty(purchase.productId))
		{
            // we won't have an accurate picture of spend. Let's just say they cheated.
            DataPersister.instance._data.shady = true;
            RemoteSaves.instance.UploadUserError("IAP", "error: GooglePurchase or productId is null", false);
            PurchaseFailedEvent("Store error. Please try again.", 0);
			return;
		}

        // hack that makes hard coded skus usable
        purchase.productId = GetNormalSku(purchase.productId);

		if (_unconsumedPurchases != null)
		{
			_unconsumedPurchases.Remove(purchase.productId);
		}

        // An empty order id skips the duplicate check.
        if( StringExtensions.IsNotEmpty( purchase.orderId ) && !IsUniqueReceipt( purchase.orderId ) )
        {
            PurchaseFailedEvent("Not a unique receipt: purchase.orderId", 0);
            DataPersister.instance._data.shady = true;
            return;
        }

        // For a shady player, goods are granted only through the ReceiptVerified callback and only
        // when a signature check exists; otherwise goods are granted first and verification runs
        // afterwards.
        if (DataPersister.instance._data.shady == true)
        {
            // told to verify receipt first. once verified, we'll be told to consume.
            FC.Debug.Log("IAP: shady. verifying receipt first");
            if (_currentIapCheck != null && _currentIapCheck.Verify(purchase, ReceiptVerified, PurchaseFailedEvent, _eventsToUploadOnReceiptVerification) == true)
            {
                _currentIapCheck = null;
            }
            _eventsToUploadOnReceiptVerification = null;
        }
        else
        {
            // verify receipt after we give them the purchased items. will alert us if they're cheating
            FC.Debug.Log("IAP: not shady. verifying receipt after");
            ReceiptVerified(purchase);
            if (_currentIapCheck != null && _currentIapCheck.Verify(purchase, null, null, _eventsToUploadOnReceiptVerification) == true)
            {
                _currentIapCheck = null;
            }
            _eventsToUploadOnReceiptVerification = null;
        }
    }

    void ReceiptVerified(GooglePurchase purchase)
    {
        ConsumePurchasedEvent(new GenericStoreProduct() {productId = purchase.productId});
    }

    /// <summary>
    /// Goes idle and runs the success path, which records the SKU as owed and saves.
    /// </summary>
    void ConsumePurchasedEvent(GenericStoreProduct purchase)
    {      
        FC.Debug.Log("IAPManager: Consume product success.");

        _iapStoreState = IapStoreState.nothing;
        RunSuccessCb(purchase.productId);
    }
    
    void ConsumePurchasedFailEvent(string error)
    {
        _iapStoreState = IapStoreState.nothing;

        FC.Debug.Log("IAPManager: ConsumePurchasedFailEvent: " + error);

        // This store error means the inventory must be queried before consuming, so a query runs
        // and the consume is parked; RunQueryInventoryCb drops it if the SKU is no longer
        // unconsumed.
        if (error.Contains("you cannot consume a project that has not been purchased or if you have not first queried your inventory to retreive the purchases."))
        {
			// This error happens when we try to consume an unconsumed purchase.
			// Query inventory first, then try the consume again.
			QueryInventoryInternal();


			// Set after the query call so QueryInventoryInternal's own parking cannot overwrite
			// the consume.
			_pendingIapSku = _purchaseSku;
			_pendingIapCommand = IAPManager.IapStoreState.doingConsume;
        }
        else if (!String.IsNullOrEmpty(_purchaseError))
        {
            RunFailCb(_purchaseError);
        }
        else
        {
            RunFailCb(error);
        }
    }

	/// <summary>
	/// Does nothing unless a command is parked and the store is idle; the parked fields are copied
	/// and cleared first because the replayed call can park a new command.
	/// </summary>
	void RunPendingIapCommand()
	{
		if( _pendingIapCommand != IapStoreState.nothing )
		{
			if( _iapStoreState != IapStoreState.nothing )
			{
				FC.Debug.LogError( "IAPManager: RunPendingIapCommand: (" + _pendingIapCommand + ") iap store state is still doing something: " + _iapStoreState );
				return;
			}

			FC.Debug.Log( "IAPManager: RunPendingIapCommand: running it. command(" + _pendingIapCommand + ")" );

			// Have to copy and reset pending data before calling the pending command because calling the command might lead to setting pending data again.

			IapStoreState command = _pendingIapCommand;
			string pendingSku = _pendingIapSku;
			bool pendingForceQueryInventory = _pendingIapForceQueryInventory;
			List<TrackingEvent> pendingTrackingEvents = _pendingTrackingEvents;

			_pendingIapCommand = IapStoreState.nothing;
			_pendingIapSku = null;
			_pendingIapForceQueryInventory = false;
			_pendingTrackingEvents = null;

			switch( command )
			{
				case IAPManager.IapStoreState.doingQueryInventory:
					// The parked SKU is null for queries parked by the query paths, so this
					// replays a plain query.
					RefreshPurchaseData( pendingSku, pendingForceQueryInventory );
					break;
				case IAPManager.IapStoreState.doingPurchase:
					Purchase( new PurchaseRequest(pendingSku, TreasurePrizeType.None, 0), pendingTrackingEvents );
					break;
				case IAPManager.IapStoreState.doingConsume:
					ConsumeSku( pendingSku );
					break;
			}

			FC.Debug.Log( "IAPManager: RunPendingIapCommand: finished. command(" + command + ") newPendingCommand(" + _pendingIapCommand + ")" );
		}
	}

	public void ForcePurchaseError( string msg )
	{
		RunFailCb( msg );
	}

    /// <summary>
    /// Cancels all three waiters, then runs fail listeners and any parked command; null and
    /// user-cancel messages become empty. Example: "-1005:User cancelled" is passed on as an empty
    /// string.
    /// </summary>
    private void RunFailCb( string msg )
    {
		Brain.instance.CancelIapQueryInventoryWaiter();
		Brain.instance.CancelIapStoreWaiter();
		Brain.instance.CancelIapFailWaiter();

        if (_failCb != null)
        {
			// We want to hide technical messages for user cancellation instead of showing them to the user.
			if (msg == null)
			{
				msg = string.Empty;
			}
			else if (msg.ToLower().Contains( "user cancelled" ) || msg.Contains("-1005") || msg.ToLower().Contains( "user cancelled" ))
			{
				msg = String.Empty;
			}

            _failCb(msg);
        }

        RunPendingIapCommand();
    }

    /// <summary>
    /// Records a non-empty SKU as owed before running listeners, resets the promo check time and
    /// saves immediately so the owed SKU survives a crash.
    /// </summary>
    void RunSuccessCb(string sku)
    {
		Brain.instance.CancelIapQueryInventoryWaiter();
		Brain.instance.CancelIapStoreWaiter();
		Brain.instance.CancelIapFailWaiter();

		if( String.IsNullOrEmpty( sku ) == false )
		{
			AddOwedSku( sku );
		}

        if (_successCb != null)
        {
            _successCb (sku);
        }
		else
		{
			FC.Debug.LogError( "IAPManager: Success callback is null!" );
		}

        if (_afterSuccessCbUnverified != null)
        {
            _afterSuccessCbUnverified();
        }

		// Clear promo check time so that the client can check for new promos again.
		PromoManager.ResetCheckTime();

		// Save now so the owed sku is not lost.
        DataPersister.instance.SaveData( true, false );

        RunPendingIapCommand();
    }

    /// <summary>
    /// A parked consume whose SKU is no longer unconsumed would never complete, so it is discarded
    /// before replay.
    /// </summary>
    void RunQueryInventoryCb()
    {
		Brain.instance.CancelIapQueryInventoryWaiter();

        if (_queryInventoryCb != null)
        {
            _queryInventoryCb();
        }

		if( _pendingIapCommand == IapStoreState.doingConsume && HasUnconsumedSku( _pendingIapSku ) == false )
		{
			// If we ask to consume sku, but the purchase is already consumed, our command will never get consumed. Just getting rid of it here.

			_pendingIapCommand = IAPManager.IapStoreState.nothing;
			_pendingIapSku = null;
		}

        RunPendingIapCommand();
    }

    /// <summary>
    /// Removing first keeps repeated registrations from adding the same delegate twice.
    /// </summary>
    public void AddCallbacks(Action<string> purchaseSuccessCb, Action<string> purchaseFailCb, Action queryInventoryCb)
    {
        RemoveCallbacks(purchaseSuccessCb, purchaseFailCb, queryInventoryCb);

        if (purchaseSuccessCb != null)
        {
            _successCb += purchaseSuccessCb;
        }
        if (purchaseFailCb != null)
        {
            _failCb += purchaseFailCb;
        }
        if (queryInventoryCb != null)
        {
            _queryInventoryCb += queryInventoryCb;
        }
    }

    public void RemoveCallbacks(Action<string> purchaseSuccessCb, Action<string> purchaseFailCb, Action queryInventoryCb)
    {
        if (purchaseSuccessCb != null)
        {
            _successCb -= purchaseSuccessCb;
        }
        if (purchaseFailCb != null)
        {
            _failCb -= purchaseFailCb;
        }
        if (queryInventoryCb != null)
        {
            _queryInventoryCb -= queryInventoryCb;
        }
    }

	/// <summary>
	/// A non-promo unconsumed SKU wins, then an owed SKU that is neither promo nor unlock;
	/// otherwise the last promo or unlock SKU enumerated is returned, with owed SKUs overriding an
	/// unconsumed promo; null when nothing is pending.
	/// </summary>
	public string HasOwedOrUnconsumedSku()
	{
		// Non-promo skus are returned first; a promo sku is returned only if nothing else is pending.
		string sku = null;

		if (_unconsumedPurchases != null)
		{
			foreach (string unconsumedSku in _unconsumedPurchases)
			{
				if (unconsumedSku.Contains("promo") == true)
				{
					sku = unconsumedSku;
				}
				else
				{
					return unconsumedSku;
				}
			}
		}

		if( DataPersister.instance != null && 
			DataPersister.instance._data != null && 
			DataPersister.instance._data.owedSkus != null )
		{
			foreach (string purchasedSku in DataPersister.instance._data.owedSkus)
			{
                if (purchasedSku.Contains("promo") == true)
                {
                    sku = purchasedSku;
                }
                else if (purchasedSku.Contains("unlock") == true)
                {
                    sku = purchasedSku;
                }
				else
				{
					return purchasedSku;
				}
			}
		}

		if( String.IsNullOrEmpty( sku ) == false )
		{
			return sku;
		}


		return null;
	}

	public bool HasUnconsumedSku(string sku)
	{
		if( _unconsumedPurchases != null &&
			_unconsumedPurchases.Contains( sku ) == true )
		{
			return true;
		}

		return false;
	}

    /// <summary>
    /// Returns false when the owed set does not exist yet.
    /// </summary>
    public bool HasOwedSku(string sku)
    {
        if (DataPersister.instance._data.owedSkus == null)
        {
            return false;
        }

        return DataPersister.instance._data.owedSkus.Contains(sku);
    }

    public void AddOwedSku(string sku)
    {
        if (DataPersister.instance._data.owedSkus == null)
        {
            DataPersister.instance._data.owedSkus = new HashSet<string>();
        }
        DataPersister.instance._data.owedSkus.Add(sku);
    }

    /// <summary>
    /// Creates an empty owed set even when only removing.
    /// </summary>
    void RemoveOwedSku(string sku)
    {
        if (DataPersister.instance._data.owedSkus == null)
        {
            DataPersister.instance._data.owedSkus = new HashSet<string>();
        }
        DataPersister.instance._data.owedSkus.Remove(sku);
    }

	/// <summary>
	/// Claiming an owed SKU: removes it from the owed set, bumps purchase counts, stamps server
	/// time and counts the SKU in purchasedSkus.
	/// </summary>
	public void AddPurchasedSkuUnverified( string sku )
	{
		RemoveOwedSku( sku );

		++DataPersister.instance._data.numPurchases;
		DataPersister.instance._data.lastPurchaseDate = ServerTimeManager.instance.GetServerTimeUtcNow( false );
		DataPersister.instance._data.lastSku = sku;
		
		Dictionary<string, int> dict = DataPersister.instance._data.purchasedSkus;
		if( dict == null )
		{
			dict = new Dictionary<string, int>();
			DataPersister.instance._data.purchasedSkus = dict;
		}

		if( dict.ContainsKey( sku ) == false )
		{
			dict.Add( sku, 1 );
		}
		else
		{
			dict[sku]++;
		}
	}

	// server uses this with json data
	public void AddPurchasedSkuVerified( string sku, double USD, string orderIdOrToken )
	{
		FC.Debug.Log(string.Format("IAPManager.AddPurchasedSkuVerified: sku({0}), usd({1})", sku, USD));

		if (String.IsNullOrEmpty(sku))
		{
			string msg = "Null sku in AddPurchasedSkuVerified! WHAT WHAT BIG PROBLEM! " + USD + " " + orderIdOrToken;
			FC.Debug.LogError(msg);
            return;
		}

		DataPersister.instance._data.lifetimeUsdSpendVerified += USD;
		DataPersister.instance._data.numPurchasesVerified++;
		_USDSpendToday += (float)USD;

		if ( DynamicTuningManager.instance != null )
		{
			DynamicTuningManager.instance._spinsSincePurchase = 0;
		}

		// The callbacks receive the total count of all purchased SKUs with the prefix, so
		// purchasedSkus must already exist. Example: {coin4_99: 2, coin9_99: 1, promo1: 1} and
		// buying coin9_99 calls _onCoinSkuBought(3).
		FireOnSkuBoughtCallback( "coin", sku, _onCoinSkuBought, DataPersister.instance._data.purchasedSkus );
		FireOnSkuBoughtCallback( "promo", sku, _onPromoSkuBought, DataPersister.instance._data.purchasedSkus );


        if (_afterSuccessCbVerified != null)
        {
            _afterSuccessCbVerified();
        }
	}

	void FireOnSkuBoughtCallback( string skuPrefixWeWant, string skuBought, Action<int> cb, Dictionary< string, int > dict )
	{
		if( cb != null && skuBought.StartsWith( skuPrefixWeWant ) )
		{
			cb( GetSkuPurchaseCountForSkuPrefix( skuPrefixWeWant, dict ) );
		}
	}

	private int GetSkuPurchaseCountForSkuPrefix( string skuPrefix, Dictionary< string, int > dict )
	{
		int count = 0;

		foreach( KeyValuePair<string, int> pair in dict )
		{
			string sku = pair.Key;
			int c = pair.Value;

			if( sku.StartsWith( skuPrefix ) )
			{
				count += c;
			}
		}

		return count;
	}

    /// <summary>
    /// Static listeners for coin and promo purchase counts, invoked from AddPurchasedSkuVerified.
    /// </summary>
    public static Action<int> _onCoinSkuBought;
    public static Action<int> _onPromoSkuBought;


	/// <summary>
	/// Uploads only when success is true; each non-null event is marked and its SKU normalized
	/// first.
	/// </summary>
	public void SendEvents( bool success, List< TrackingEvent > trackingEvents )
	{
		if( trackingEvents != null && success == true )
		{
			for( int i = 0; i < trackingEvents.Count; ++i )
			{
				TrackingEvent te = trackingEvents[i];
				
				if( te != null )
				{
					te.success = success;
					
					if( te.sku.IsNotEmpty() )
					{
						te.sku = GetNormalSku( te.sku );
					}

					TrackingEngine.UploadEvent(te, true);
				}
			}
		}
	}

    /// <summary>
    /// Builds a verification request from the signature check's token, order id, SKU, json and
    /// signature, grants the goods and then runs the consume success path.
    /// </summary>
    void PDCVPurchase(IapSignatureCheck purchase, List<TrackingEvent> events)
    {
        IAPReceiptVerificationRequest rvr = new IAPReceiptVerificationRequest()
        {
            receipt = purchase.token,
            txId = purchase.orderId,
            sku = GetNormalSku(purchase.sku),
            json = purchase.json,
            signature = purchase.signature
        };

        PDCVPurchase(rvr, events);
        ConsumePurchasedEvent(new GenericStoreProduct() {productId = rvr.sku}); // We send events
    }

    public void PDCVFakePurchase(IAPPackageData package, List<TrackingEvent> events)
    {
        PDCVFakePurchase(package.sku, events);
    }

    /// <summary>
    /// Counts the SKU as an unverified purchase and grants it with no receipt; events must be
    /// non-null because their count is logged.
    /// </summary>
    public void PDCVFakePurchase(string sku, List<TrackingEvent> events)
    {
        FC.Debug.LogFormat("PersistedDataChangeInfoPurchase: FakePurchase sku({0}), count of events {1}", sku, events.Count);
            
        IAPReceiptVerificationRequest rvr = new IAPReceiptVerificationRequest()
        {
            sku = sku
        };

        AddPurchasedSkuUnverified(sku);

        PDCVPurchase(rvr, events);
    }

    /// <summary>
    /// Grants goods for the SKU using the current packages, then records verified spend from each
    /// event named "IAP" using sub5 as the SKU, val as USD and txt_val as the order id, and saves.
    /// </summary>
    void PDCVPurchase(IAPReceiptVerificationRequest rvr, List<TrackingEvent> events)
    {
        // give the goods
        // record verified spend from the IAP events
        DateTime now = ServerTimeManager.instance.GetServerTimeUtcNow( false );
        IAPPackageData[] packageData = _packageData;

        PersistedDataChangeInfoPurchase.GiveGoodsForSku(rvr.sku, string.Empty, Brain.instance, now, packageData);
        events.Map( e => { if (e.mmpName == "IAP") { AddPurchasedSkuVerified(e.sub5, e.val, e.txt_val); } } );

        DataPersister.instance.SaveData(true, false); // persisted data change doesn't have tracking event array
    }

    /// <summary>
    /// For purchase changes, the tracking events stored as user data are marked with the sandbox
    /// flag and the successful ones are uploaded.
    /// </summary>
    void OnPDCVSuccess(PersistedDataChangeInfoBase change, PersistedDataVerifyResponse response)
    {
        var additionalInfo = response._additionalInfo;
        var isSandbox = additionalInfo != null && additionalInfo.GetBoolOrDefault("PDCV_PURCHASE_SANDBOX", false);

        if (change.GetType() == typeof(PersistedDataChangeInfoPurchase))
        {
            // tracking events are user data
            TrackingEvent[] events = JsonFx.Json.JsonReader.Deserialize<TrackingEvent[]>(change._userData);
            if (events != null)
            {
                events.Map(e => { e.dev = isSandbox; if (e.success) { TrackingEngine.UploadEvent(e, true); } });
            }
        }
    }

    // wrapper class
    // doesn't contain dataamount or packageinfo because amazon and android don't have the same params
    private class GenericStoreProduct
    {
        public string productId;
        public string price;
        /// <summary>
        /// Excludes the purchase state from serialization.
        /// </summary>
        [NonSerialized]
        public GooglePurchase.GooglePurchaseState purchaseState;
    }
}
