/*
 * Tracks the gap between the server's clock and the device's UTC clock, so server time can be read
 * at any moment as device time plus that offset. SetServerTime records the offset and runs queued
 * callbacks once. Coming back from pause asks RemoteSaves for a fresh time and feeds it back
 * through SetServerTime.
 */
using UnityEngine;
using System;

public class ServerTimeManager
{
    public static ServerTimeManager instance;
    public bool _hasServerTime;
    /// <summary>
    /// MinValue means no offset has been recorded; GetServerTimeUtcNow throws in that state unless
    /// safe is true.
    /// </summary>
    TimeSpan _serverUtcTimeOffset = TimeSpan.MinValue;

    public ServerTimeManager()
    {
        instance = this;
        BrainForPausing.instance.AddBackFromPauseCallback(
            delegate()
            {
                RefreshServerTime();
            }
        );
    }

    event System.Action _onSetServerTime;

    public void AddOnSetServerTimeCb(System.Action cb)
    {
        if (_hasServerTime)
        {
            cb();
            return;
        }
        // Removing the delegate first keeps only one copy of it queued; if the time is already
        // known, the callback runs at once instead.
        _onSetServerTime -= cb;
        _onSetServerTime += cb;
    }

    /// <summary>
    /// Safe version may return the player's local time, so it won't crash.
    /// </summary>
    public DateTime GetServerTimeUtcNow(bool safe = false)
    {
        if (_serverUtcTimeOffset == TimeSpan.MinValue)
        {
            if (safe)
                return DateTime.UtcNow;


            string message = "ServerTimeManager: trying to GetServerTimeUtcNow but we don't have it. tuning data downloaded = " + TuningDataManager.instance._tuningDataDownloaded;

            throw new System.Exception(message);
        }

        return DateTime.UtcNow.Add(_serverUtcTimeOffset);
    }

    public DateTime GetServerTimeLocal(bool safe = false)
    {
        DateTime utcTime = GetServerTimeUtcNow(safe);

        TimeSpan dif = DateTime.Now.Subtract(DateTime.UtcNow);
        return utcTime.Add(dif);
    }

    void RefreshServerTime()
    {
        RemoteSaves.instance.GetServerTime(SetServerTime);
    }

    /// <summary>
    /// Looks like it's called either from TuningDataManager (which is our initial server connection)
    /// or in RefreshServerTime if we got back from a pause.
    /// </summary>
    public void SetServerTime(DateTime dt)
    {
        if (HelperMethods.IsSet(dt))
        {
            // A server time of 12:00:05 against a device time of 12:00:00 gives an offset of +5
            // seconds.
            _serverUtcTimeOffset = dt.ToUniversalTime().Subtract(DateTime.UtcNow);
            _hasServerTime = true;

            if (_onSetServerTime != null)
            {
                _onSetServerTime();
                // Cleared so that each queued callback fires only once.
                _onSetServerTime = null;
            }
        }
        else
        {
            // An unset time leaves a zero offset, so later reads return device UTC instead of
            // throwing.
            _serverUtcTimeOffset = TimeSpan.Zero;
            _hasServerTime = false;
        }
    }
}
