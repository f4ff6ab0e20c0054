using UnityEngine;

/// <summary>
/// The bar above the lobby, with the options button.
/// </summary>
public class LobbyTopBar : MonoBehaviour
{
    public static LobbyTopBar instance;

    public Transform _optionsButton;

    private void Awake()
    {
        instance = this;
    }
}
