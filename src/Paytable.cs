using System;
using UnityEngine;

/// <summary>
/// The help screen's pay table.
/// </summary>
public class Paytable : MonoBehaviour
{
	/// <summary>
	/// A theme's own pay table page.
	/// </summary>
	[Serializable]
	public class CustomPageInfo
	{
	}
}
