using UnityEngine;

/// <summary>
/// The first scene's root object: it builds and joins the game's objects, as the scene and its
/// prefabs would, in code and in their plainest form (blank art).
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

    /// <summary>
    /// The lobby's objects: scroll rect, grid, tile prefab, loading and middle triggers.
    /// </summary>
    private void BuildLobby()
    {
    }

    /// <summary>
    /// The slot machine prefab: SlotMachine and the components it holds.
    /// </summary>
    private void BuildSlotMachine()
    {
    }
}
