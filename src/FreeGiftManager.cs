using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's free gifts, by gift guid. Claims on the server belong to the server job; until
/// then they are logged.
/// </summary>
public class FreeGiftManager : MonoBehaviour
{
    public static FreeGiftManager instance;

    public Dictionary<string, FreeGifts> _freeGifts = new Dictionary<string, FreeGifts>();

    private void Awake()
    {
        instance = this;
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
    }
}
