using System;
using System.Collections.Generic;

/// <summary>
/// Tuning the server sends with the save reply.
/// </summary>
[Serializable]
public class TuningData
{
    /// <summary>
    /// Seed for Brain's secure random source.
    /// </summary>
    public int rng;
    /// <summary>
    /// The XP level tournaments unlock at (0: never).
    /// </summary>
    public int tournaments;
    public List<string> promoSkus;
    /// <summary>
    /// The coin packages, as the text PersistedDataChangeInfoPurchase.UpdateCoinPackages reads.
    /// </summary>
    public string coinPurchaseData;
    public Dictionary<string, ThemeTagData> _overrideThemeTags;
}
