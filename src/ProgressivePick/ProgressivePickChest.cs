using UnityEngine;

namespace ProgressivePick
{
	/// <summary>
	/// A chest the player picks.
	/// </summary>
	public class ProgressivePickChest : MonoBehaviour
	{
	}
}
