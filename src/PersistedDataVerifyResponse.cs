using System.Collections.Generic;

/// <summary>
/// The server's answer to a verified save change, with any extra values it sends.
/// </summary>
public class PersistedDataVerifyResponse
{
	public class AdditionalInfo : Dictionary<string, object>
	{
		/// <summary>
		/// The value under key as a bool (a bool or its text); otherwise defaultValue.
		/// </summary>
		public bool GetBoolOrDefault(string key, bool defaultValue)
		{
			object value;
			if (TryGetValue(key, out value) && value != null)
			{
				if (value is bool)
				{
					return (bool)value;
				}

				bool parsed;
				if (bool.TryParse(value.ToString(), out parsed))
				{
					return parsed;
				}
			}
			return defaultValue;
		}
	}

	public AdditionalInfo _additionalInfo;
}
