using UnityEngine;

/// <summary>
/// The running tournament. Tournaments belong to the server job; until then there is none.
/// </summary>
public class TournamentDataManager : MonoBehaviour
{
    public static TournamentDataManager instance;
    public static Tournament _data;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The type of the tournament with this key, or null when it is not known.
    /// </summary>
    public static string GetTournamentTypeForKey(string key)
    {
        return null;
    }

    /// <summary>
    /// Shows results of a finished tournament; returns whether it did.
    /// </summary>
    public bool TryShowTournamentResults()
    {
        return false;
    }
}
