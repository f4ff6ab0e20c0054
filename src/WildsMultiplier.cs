using System.Collections.Generic;

/// <summary>
/// Wilds that multiply the wins they take part in.
/// </summary>
public class WildsMultiplier : CustomMechanics
{
	public class WildEntry
	{
		public int _multiplier;
	}

	// True when this spin's wilds gave a multiplier.
	public bool _triggered;
	public List<WildEntry> _wilds = new List<WildEntry>();

	/// <summary>
	/// Applies the multiplier to the wilds of the raw results (issue 11).
	/// </summary>
	public void ApplyMultiplier(SlotMachineSpinResolverModel.RawSpinResults rawSpinResults, int multiplier)
	{
	}
}
