using System.Text;
using UnityEngine;

/// <summary>
/// The message bar over the reels.
/// </summary>
public class InformationMessages : MonoBehaviour
{
	public static InformationMessages instance;

	public TextBoxProxy _text;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Shows the message for one winning line, e.g. "Line 9: 3 x Hi_3 pays 150", and logs it with
	/// the line's points and the colour it is drawn in (none when no line is drawn).
	/// </summary>
	public void ShowPayline(PaylineResult result)
	{
		SlotMachine machine = SlotMachine.instance;
		string what = result._match == PaylineResultMatchType.Scatter ? "Scatter" :
			result._paylineId >= 0 ? "Line " + (result._paylineId + 1) : result._accumulate + " ways";
		_text.text = string.Format("{0}: {1} x {2} pays {3:N0}", what, result._count, result._symbol, result._payOut * machine._model._lastBetAmount);

		StringBuilder points = new StringBuilder();
		foreach (Vector3 point in new PaylineSymbolPositions(result)._positions)
		{
			points.AppendFormat(" ({0:0}, {1:0})", point.x, point.y);
		}
		string color = "none";
		bool lineDrawn = result._match == PaylineResultMatchType.InARow && !machine._themeConfig._use1024Paylines;
		if (lineDrawn && PaylineController.instance is PaylineRageSpline)
		{
			color = ((PaylineRageSpline)PaylineController.instance).color.ToString();
		}
		else if (lineDrawn && PaylineController.instance is PaylineMesh)
		{
			color = ((PaylineMesh)PaylineController.instance).color.ToString();
		}
		FC.Debug.Log(string.Format("InformationMessages: {0} | points{1} | colour {2}", _text.text, points, color));
	}
}
