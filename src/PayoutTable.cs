using System;
using System.Collections.Generic;

/// <summary>
/// What each symbol (or group of symbols) pays for a run of 1, 2, ... n of them.
/// </summary>
[Serializable]
public class PayoutTable
{
	[Serializable]
	public class Entry
	{
		public SymbolValue _symbol;
		// Set for a group entry, which pays for any mix of the group's symbols.
		public string _groupName;
		// _payouts[0] pays one symbol, _payouts[1] two, and so on.
		public float[] _payouts;

		/// <summary>
		/// count is 1-based: GetPayout(3) is the payout for three in a row.
		/// </summary>
		public float GetPayout(int count)
		{
			return _payouts[count - 1];
		}
	}

	public List<Entry> _entries = new List<Entry>();

	/// <summary>
	/// The symbol's own entry (not a group's), or null.
	/// </summary>
	public Entry GetPayout(SymbolValue symbol)
	{
		for (int i = 0; i < _entries.Count; ++i)
		{
			if (string.IsNullOrEmpty(_entries[i]._groupName) && _entries[i]._symbol == symbol)
			{
				return _entries[i];
			}
		}
		return null;
	}

	public Entry GetPayoutForGroup(string groupName)
	{
		for (int i = 0; i < _entries.Count; ++i)
		{
			if (!string.IsNullOrEmpty(_entries[i]._groupName) && _entries[i]._groupName == groupName)
			{
				return _entries[i];
			}
		}
		return null;
	}
}
