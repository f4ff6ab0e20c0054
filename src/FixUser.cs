using System.Collections.Generic;

/// <summary>
/// Repairs applied to a loaded save.
/// </summary>
public static class FixUser
{
    /// <summary>
    /// Purchased skus are counted under their plain name: a key carrying the store prefix is
    /// merged into the key without it.
    /// </summary>
    public static void RemovePurchasedSkuPrefixes(PersistedData data)
    {
        string prefix = DynamicGameSettings.SkuPrefix;
        if (string.IsNullOrEmpty(prefix) || data.purchasedSkus == null)
        {
            return;
        }
        Dictionary<string, int> skus = new Dictionary<string, int>();
        foreach (KeyValuePair<string, int> kv in data.purchasedSkus)
        {
            string sku = kv.Key.StartsWith(prefix) ? kv.Key.Substring(prefix.Length) : kv.Key;
            int count;
            skus.TryGetValue(sku, out count);
            skus[sku] = count + kv.Value;
        }
        data.purchasedSkus = skus;
    }

    /// <summary>
    /// A free-spins round does not survive a restart, so the multiplier options left over in a
    /// save are cleared.
    /// </summary>
    public static void ResetFreeSpins(PersistedData data)
    {
        if (data.genericKeyValueCollection == null)
        {
            return;
        }
        data.genericKeyValueCollection.Remove(PersistedDataChangeInfoCustomFreeSpinsMultiplier.STARTING_OPTION_KEY);
        data.genericKeyValueCollection.Remove(PersistedDataChangeInfoCustomFreeSpinsMultiplier.BETWEEN_SPINS_OPTION_KEY);
    }
}
