using System;

namespace ProgressivePick
{
	/// <summary>
	/// The prize in one chest.
	/// </summary>
	[Serializable]
	public class PickChestPrize
	{
		public PrizeType _type;
		public int _multiplier;
	}
}
