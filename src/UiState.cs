/// <summary>
/// The screen the player is on.
/// </summary>
public enum UiState
{
    Lobby,
    SlotMachine,
}
