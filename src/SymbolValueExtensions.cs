using System.Text;

public static class SymbolValueExtensions
{
	/// <summary>
	/// The symbols in order, e.g. "[Lo_1, Hi_Wild, Lo_1]".
	/// </summary>
	public static string ToFancyString(this SymbolValue[] symbols)
	{
		if (symbols == null)
		{
			return "[]";
		}
		StringBuilder sb = new StringBuilder("[");
		for (int i = 0; i < symbols.Length; ++i)
		{
			if (i > 0)
			{
				sb.Append(", ");
			}
			sb.Append(symbols[i].ToString());
		}
		sb.Append("]");
		return sb.ToString();
	}
}
