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
    /// <summary>
    /// The running tournament (null: none).
    /// </summary>
    public Tournament tournament;
    /// <summary>
    /// The level table: expLevels[n] is the experience needed to go from level n-1 to level n, so
    /// the highest level is expLevels.Count - 1.
    /// </summary>
    public List<double> expLevels;
    public List<string> promoSkus;
    /// <summary>
    /// The coin packages, as the text PersistedDataChangeInfoPurchase.UpdateCoinPackages reads.
    /// </summary>
    public string coinPurchaseData;
    public Dictionary<string, ThemeTagData> _overrideThemeTags;
}
