using System;
using UnityEngine;

namespace ProgressivePick
{
	/// <summary>
	/// The progressive pick bonus game: rounds of chest picks, with a hint box and a middle banner.
	/// </summary>
	public class ProgressivePickGame : MonoBehaviour
	{
		public int currentRound;

		// The texts the hint box and the middle banner show.
		public string _hintText;
		public string _middleText;

		// Raised with the chest picked, its prize and the amount won.
		public event Action<ProgressivePickGame, ProgressivePickChest, PickChestPrize, double> OnChestPick;
		public event Action<ProgressivePickGame> OnRoundStart;

		public void SetHintText(string text)
		{
			_hintText = text;
		}

		public void ShowMiddleText(string text)
		{
			_middleText = text;
		}
	}
}
