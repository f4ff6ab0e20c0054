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
    /// Free spins left over in a save; the free-spins job fills this in.
    /// </summary>
    public static void ResetFreeSpins(PersistedData data)
    {
    }
}
