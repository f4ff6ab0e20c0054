using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's free gifts, by gift guid: asked of the server once the player has a guid and then
/// every GIFT_CHECK_SECONDS; claims go to the server.
/// </summary>
public class FreeGiftManager : MonoBehaviour
{
    public static FreeGiftManager instance;

    private const float GIFT_CHECK_SECONDS = 60f;

    public Dictionary<string, FreeGifts> _freeGifts = new Dictionary<string, FreeGifts>();
    private float _nextGiftCheckTime;

    private void Awake()
    {
        instance = this;
    }

    private void Update()
    {
        DataPersister persister = DataPersister.instance;
        if (Time.time >= _nextGiftCheckTime && persister != null && persister._loadedData && persister._data.guid.IsNotEmpty())
        {
            _nextGiftCheckTime = Time.time + GIFT_CHECK_SECONDS;
            RemoteSaves.instance.GetFreeGifts(GotFreeGifts);
        }
    }

    /// <summary>
    /// Keeps the server's gifts that the save does not list as claimed.
    /// </summary>
    public void GotFreeGifts(FreeGiftResponse response)
    {
        PersistedData pd = DataPersister.instance._data;
        if (pd.claimedGifts == null)
        {
            pd.claimedGifts = new List<string>();
        }
        if (response.freeGifts != null)
        {
            foreach (FreeGifts gift in response.freeGifts)
            {
                if (!gift.claimed && !pd.claimedGifts.Contains(gift.giftGuid))
                {
                    _freeGifts[gift.giftGuid] = gift;
                }
            }
        }
        FC.Debug.Log("FreeGiftManager: gifts from the server: " + (response.freeGifts == null ? 0 : response.freeGifts.Count));
    }

    public void ClaimTournamentGift(FreeGifts gift)
    {
        FC.Debug.Log("FreeGiftManager.ClaimTournamentGift: " + gift.giftGuid);
    }

    /// <summary>
    /// A client-only gift is gone once claimed.
    /// </summary>
    public void RemovePendingClientGift(FreeGifts gift)
    {
        if (gift.giftGuid != null)
        {
            _freeGifts.Remove(gift.giftGuid);
        }
    }

    public void ClaimFreeGiftOnServer(string giftGuid, ulong quantity)
    {
        FC.Debug.Log(string.Format("FreeGiftManager.ClaimFreeGiftOnServer: {0} x{1}", giftGuid, quantity));
        RemoteSaves.instance.ClaimFreeGift(giftGuid, quantity, GotFreeGifts);
    }
}
