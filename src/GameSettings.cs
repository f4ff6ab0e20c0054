/*
 * Holds the game settings the scene sets, on a MonoBehaviour that publishes itself through the
 * static instance in Awake, so other code reads them as GameSettings.instance. Many lobby values
 * come in pairs: a bool that turns a custom value on, then the value itself, often with separate
 * phone and tablet variants.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's settings as the scene holds them: starting coins, the machines and the lobby
/// layout.
/// </summary>
public class GameSettings : MonoBehaviour
{
    [System.Serializable]
    public class Footprint
    {
        public string tiledLobbyGameSpecificObject = string.Empty;
        public string lobbyProggressiveCounter;
    }

    public static GameSettings instance;

    public double startCoins;
    public bool _allThemesUnlocked;
    public bool _isClassic;
    public bool _isSlotsVacation;
    public GameObject[] _customGameObjects;
    /// <summary>
    /// HelperMethods.GetLastMachineOrHighestPlayable walks this array in order and falls back to
    /// the first entry when no machine is unlocked; the empty default keeps Length reads from
    /// failing.
    /// </summary>
    public SlotMachineLobbyConfig[] _themes = new SlotMachineLobbyConfig[0];
    public Footprint _footprint = new Footprint();

    // lobby
    public GameObject _tiledLobbyTagsProvider;
    public ThemeTagOverride[] _tagOverrides = new ThemeTagOverride[0];
    public Vector2 _tagPos;
    public int _itemsPerColumn = 1;
    public LobbyMovementSettings _lobbyMovementSettingsPhone;
    public LobbyMovementSettings _lobbyMovementSettingsTablet;
    public bool _useTiledLobbyCustomCellSize;
    public Vector2 _tiledLobbyCustomCellSize;
    public bool _useTiledLobbyCustomPadding;
    public RectOffset _tiledLobbyCustomPadding;
    public bool _useTiledLobbyCustomScale;
    public Vector2 _tiledLobbyCustomScale = Vector2.one;
    public bool _useTiledLobbyCustomScaleTablet;
    public Vector2 _tiledLobbyCustomScaleTablet = Vector2.one;
    public Vector2 _tiledLobbySpacing;
    public bool _useTiledLobbyCustomSpacingTablet;
    public Vector2 _tiledLobbySpacingTablet;
    public bool _useTiledLobbyYPos;
    public float _tiledLobbyYPos;
    public bool _useTiledLobbyHeight;
    public float _tiledLobbyHeight;
    public bool _useTiledLobbyTabletYPos;
    public float _tiledLobbyTabletYPos;
    public bool _useTiledLobbyTabletHeight;
    public float _tiledLobbyTabletHeight;

    private void Awake()
    {
        // Each Awake overwrites the instance, so a second GameSettings in the scene replaces the
        // first.
        instance = this;
    }
}
