// Stand-in for CUDLR's console (CUDLR.Console): it keeps the lines logged to it (the last 1000),
// which the server lists at GET /.
using System.Collections.Generic;

namespace CUDLR
{
	public static class Console
	{
		const int MAX_LINES = 1000;
		static readonly List<string> _lines = new List<string>();

		public static void Log(string line)
		{
			lock (_lines)
			{
				_lines.Add(line);
				if (_lines.Count > MAX_LINES) _lines.RemoveAt(0);
			}
		}

		/// <summary>A copy of the kept lines, oldest first.</summary>
		public static string[] Lines()
		{
			lock (_lines) return _lines.ToArray();
		}
	}
}
