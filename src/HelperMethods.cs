using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Globalization;
using System.Text;
using UnityEngine;
using JsonFx.Json;

/// <summary>
/// Small helpers shared by the game: the device id, the validating-message hash and the text the
/// hashes are taken over (AppendSpecial), and extension methods on dates, strings and collections.
/// </summary>
public static class HelperMethods
{
    private const string DEVICE_ID_KEY = "deviceId";
    private static string _deviceId;

    /// <summary>
    /// Made once per machine and kept in PlayerPrefs, so it stays the same across starts.
    /// </summary>
    public static string DeviceId
    {
        get
        {
            if (string.IsNullOrEmpty(_deviceId))
            {
                _deviceId = PlayerPrefs.GetString(DEVICE_ID_KEY, string.Empty);
                if (string.IsNullOrEmpty(_deviceId))
                {
                    _deviceId = Guid.NewGuid().ToString("N");
                    PlayerPrefs.SetString(DEVICE_ID_KEY, _deviceId);
                }
            }
            return _deviceId;
        }
    }

    public static string OperatingSystem
    {
        get
        {
#if UNITY_ANDROID
            return "android";
#elif UNITY_IOS
            return "ios";
#else
            return "standalone";
#endif
        }
    }

    /// <summary>
    /// The platform name content files are built for.
    /// </summary>
    public static string Platform
    {
        get { return OperatingSystem; }
    }

    public static string CurrentSlotMachineName
    {
        get { return SlotMachine.instance != null ? SlotMachine.instance._id : null; }
    }

    /// <summary>
    /// A date is set when it is not the default (DateTime.MinValue, also after a time zone shift).
    /// </summary>
    public static bool IsSet(this DateTime dt)
    {
        return dt.Year > 1;
    }

    /// <summary>
    /// The checksum of a message: the first 6 bytes of its SHA-256, as 12 hex characters.
    /// </summary>
    public static string GetValidatingMessageHash(string message)
    {
        using (SHA256 sha = SHA256.Create())
        {
            byte[] bytes = sha.ComputeHash(Encoding.UTF8.GetBytes(message ?? string.Empty));
            StringBuilder sb = new StringBuilder(12);
            for (int i = 0; i < 6; i++)
            {
                sb.Append(bytes[i].ToString("x2"));
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Returns default(T) when the json does not parse.
    /// </summary>
    public static T ParseJson<T>(string json)
    {
        try
        {
            return JsonReader.Deserialize<T>(json);
        }
        catch (Exception e)
        {
            FC.Debug.LogError(string.Format("ParseJson<{0}> failed: {1}: {2}", typeof(T).Name, e.Message, json));
            return default(T);
        }
    }

    /// <summary>
    /// The machine played last if it is still unlocked, otherwise the last unlocked machine in the
    /// lobby's order (the first machine when none is).
    /// </summary>
    public static string GetLastMachineOrHighestPlayable()
    {
        PersistedDataLog log = PersistedDataLog.GetLog();
        PersistedData data = DataPersister.instance != null ? DataPersister.instance._data : null;
        if (log != null && data != null && !string.IsNullOrEmpty(log.lastSlotMachine) && data.IsMachineUnlocked(log.lastSlotMachine))
        {
            return log.lastSlotMachine;
        }

        SlotMachineLobbyConfig[] themes = GameSettings.instance._themes;
        string highest = themes.Length > 0 ? themes[0]._id : null;
        for (int i = 0; i < themes.Length; i++)
        {
            if (data != null && data.IsMachineUnlocked(themes[i]._id))
            {
                highest = themes[i]._id;
            }
        }
        return highest;
    }

    /// <summary>
    /// 950 gives "950", 1500 gives "1.5K", 2000000 gives "2M", 3100000000 gives "3.1B".
    /// </summary>
    public static string ConvertToShortNumberNotation(float number)
    {
        if (number >= 1000000000f)
            return (number / 1000000000f).ToString("0.#") + "B";
        if (number >= 1000000f)
            return (number / 1000000f).ToString("0.#") + "M";
        if (number >= 1000f)
            return (number / 1000f).ToString("0.#") + "K";
        return number.ToString("0");
    }

    public static void Shuffle<T>(List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
    }

    public static void Map<T>(this IEnumerable<T> items, Action<T> action)
    {
        foreach (T item in items)
        {
            action(item);
        }
    }

    /// <summary>
    /// The value under key when it is there and of type T, otherwise default(T).
    /// </summary>
    public static T SafeGet<T>(this Dictionary<string, object> dict, string key)
    {
        object value;
        if (dict != null && dict.TryGetValue(key, out value) && value is T)
        {
            return (T)value;
        }
        return default(T);
    }

    // The AppendSpecial overloads write values in one fixed, culture-free form, so a message hashed
    // here hashes the same wherever it is checked. Entries are separated by ';', keys from values by
    // ':'. A null collection appends nothing.

    /// <summary>
    /// UTC to the second, e.g. "20240131235959". A local time is converted to UTC first.
    /// </summary>
    public static StringBuilder AppendSpecial(this StringBuilder sb, DateTime dt)
    {
        DateTime utc = dt.Kind == DateTimeKind.Local ? dt.ToUniversalTime() : dt;
        return sb.Append(utc.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture));
    }

    public static StringBuilder AppendSpecial(this StringBuilder sb, HashSet<int> set, bool sort)
    {
        if (set == null)
            return sb;
        List<int> items = new List<int>(set);
        if (sort)
            items.Sort();
        return sb.AppendSpecial(items);
    }

    public static StringBuilder AppendSpecial(this StringBuilder sb, HashSet<string> set, bool sort)
    {
        if (set == null)
            return sb;
        List<string> items = new List<string>(set);
        if (sort)
            items.Sort(StringComparer.Ordinal);
        return sb.AppendSpecial(items);
    }

    public static StringBuilder AppendSpecial(this StringBuilder sb, List<int> list)
    {
        return AppendEach(sb, list, (b, i) => b.Append(i.ToString(CultureInfo.InvariantCulture)));
    }

    public static StringBuilder AppendSpecial(this StringBuilder sb, List<string> list)
    {
        return AppendEach(sb, list, (b, x) => b.Append(x));
    }

    public static StringBuilder AppendSpecial(this StringBuilder sb, List<DateTime> list)
    {
        return AppendEach(sb, list, (b, dt) => b.AppendSpecial(dt));
    }

    public static StringBuilder AppendSpecial(this StringBuilder sb, Dictionary<string, int> dict)
    {
        return AppendEach(sb, dict, (b, kv) => b.Append(kv.Key).Append(":").Append(kv.Value.ToString(CultureInfo.InvariantCulture)));
    }

    public static StringBuilder AppendSpecial(this StringBuilder sb, Dictionary<string, double> dict)
    {
        return AppendEach(sb, dict, (b, kv) => b.Append(kv.Key).Append(":").Append(kv.Value.ToString("r", CultureInfo.InvariantCulture)));
    }

    public static StringBuilder AppendSpecial(this StringBuilder sb, Dictionary<string, DateTime> dict)
    {
        return AppendEach(sb, dict, (b, kv) => b.Append(kv.Key).Append(":").AppendSpecial(kv.Value));
    }

    public static StringBuilder AppendSpecial(this StringBuilder sb, GenericKeyValueCollection collection)
    {
        return AppendEach(sb, collection == null ? null : collection._values, (b, kv) => b.Append(kv.Key).Append(":").Append(kv.Value));
    }

    private static StringBuilder AppendEach<T>(StringBuilder sb, IEnumerable<T> items, Action<StringBuilder, T> append)
    {
        if (items == null)
            return sb;
        bool first = true;
        foreach (T item in items)
        {
            if (!first) sb.Append(";");
            first = false;
            append(sb, item);
        }
        return sb;
    }
}
