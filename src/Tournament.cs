using System;

/// <summary>
/// A tournament as the server describes it.
/// </summary>
[Serializable]
public class Tournament
{
    public string key;
    public int durationMinutes;
    public string type;
    public bool progressive;

    public bool IsProgressiveTournament()
    {
        return progressive;
    }
}
