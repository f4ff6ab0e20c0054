using UnityEngine;

/// <summary>
/// The first scene's root object: it builds and joins the game's objects.
/// </summary>
public class GameLoadingManager : MonoBehaviour
{
    public static GameLoadingManager instance;
    public static bool _loaded;

    public ReelSpinManager _reelSpinManager;
    public Sprite[] _tournamentGuestSprites = new Sprite[0];

    private void Awake()
    {
        instance = this;
        FC.Debug.Log("GameLoadingManager: loading started");
    }
}
