/// <summary>
/// String helpers the game calls as extensions (s.IsNotEmpty()) and directly.
/// </summary>
public static class StringExtensions
{
	public static bool IsNotEmpty(this string s)
	{
		return !string.IsNullOrEmpty(s);
	}

	public static bool IsEmpty(this string s)
	{
		return string.IsNullOrEmpty(s);
	}
}
