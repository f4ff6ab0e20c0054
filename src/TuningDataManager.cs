using System;

/// <summary>
/// Holds the latest tuning data and tells whoever subscribed when it arrives.
/// </summary>
public class TuningDataManager
{
    public static TuningDataManager instance;
    public static TuningData _data;

    public bool _tuningDataDownloaded;
    private event Action<TuningData> _onGotTuningData;

    public TuningDataManager()
    {
        instance = this;
    }

    /// <summary>
    /// Tuning is asked for with a save when forced or while none has arrived yet.
    /// </summary>
    public static bool ShouldDownloadTuningData(bool force)
    {
        return force || instance == null || !instance._tuningDataDownloaded;
    }

    /// <summary>
    /// A late subscriber is called at once with the data already there, and kept for later
    /// arrivals.
    /// </summary>
    public void AddOnGotTuningDataCallback(Action<TuningData> cb)
    {
        _onGotTuningData -= cb;
        _onGotTuningData += cb;
        if (_tuningDataDownloaded)
        {
            cb(_data);
        }
    }

    /// <summary>
    /// New tuning data from the server: kept, then every subscriber is called.
    /// </summary>
    public void GotTuningData(TuningData data)
    {
        if (data == null)
        {
            return;
        }
        _data = data;
        _tuningDataDownloaded = true;
        FC.Debug.Log("TuningDataManager: got tuning data");
        if (_onGotTuningData != null)
        {
            _onGotTuningData(data);
        }
    }
}
