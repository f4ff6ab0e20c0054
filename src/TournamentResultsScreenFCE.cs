using UnityEngine;

/// <summary>
/// The tournament results screen; while it counts up XP or coins the game does not save.
/// </summary>
public class TournamentResultsScreenFCE : MonoBehaviour
{
    public static TournamentResultsScreenFCE instance;

    public bool _xpSpewing;
    public bool _coinsSpewing;

    private void Awake()
    {
        instance = this;
    }
}
