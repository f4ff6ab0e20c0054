namespace ProgressivePick
{
	/// <summary>
	/// What a chest in the progressive pick game holds; None is the default.
	/// </summary>
	public enum PrizeType
	{
		None,
		Coins,
		Skull,
		Multiplier,
		RevealAll
	}
}
