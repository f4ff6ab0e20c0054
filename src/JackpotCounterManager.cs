using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the jackpot counters on screen per jackpot key, and the amount a key is shown with when
/// an override is given.
/// </summary>
public class JackpotCounterManager : MonoBehaviour
{
    public static JackpotCounterManager instance;

    private Dictionary<string, List<JackpotCounter>> _counters = new Dictionary<string, List<JackpotCounter>>();
    private Dictionary<string, double> _amountOverrides = new Dictionary<string, double>();

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Registers a counter under a key; an amount of 0 or more overrides the key's amount, which
    /// every counter of the key then shows.
    /// </summary>
    public void SetCounter(string key, JackpotCounter counter, double amountOverride = -1)
    {
        List<JackpotCounter> list;
        if (!_counters.TryGetValue(key, out list))
        {
            list = new List<JackpotCounter>();
            _counters.Add(key, list);
        }

        // counters of destroyed cards drop out here
        list.RemoveAll(c => c == null);
        if (!list.Contains(counter))
        {
            list.Add(counter);
        }

        if (amountOverride >= 0)
        {
            _amountOverrides[key] = amountOverride;
        }

        double amount;
        if (_amountOverrides.TryGetValue(key, out amount))
        {
            foreach (JackpotCounter c in list)
            {
                c.SetAmount(amount);
            }
        }
    }
}
