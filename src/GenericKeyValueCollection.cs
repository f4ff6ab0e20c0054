using System;
using System.Collections.Generic;
using JsonFx.Json;

/// <summary>
/// Named values kept in the save. Each value is stored as its json text, so any serialisable
/// value round-trips with the save.
/// </summary>
[Serializable]
public class GenericKeyValueCollection
{
    public Dictionary<string, string> _values = new Dictionary<string, string>();

    [JsonIgnore]
    public int Count
    {
        get { return _values.Count; }
    }

    public void Set<T>(string key, T value)
    {
        _values[key] = JsonWriter.Serialize(value);
    }

    /// <summary>
    /// The value set under key; false (and the default value) when there is none.
    /// </summary>
    public bool TryGet<T>(string key, out T value)
    {
        string json;
        bool found = _values.TryGetValue(key, out json);
        value = found ? JsonReader.Deserialize<T>(json) : default(T);
        return found;
    }

    public void Remove(string key)
    {
        _values.Remove(key);
    }
}
