using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's fixed numbers: the machines a new player has, starting keys and the Facebook
/// connection gift.
/// </summary>
public class GameConsts : MonoBehaviour
{
    public static GameConsts instance;

    public List<string> INITIAL_THEMES = new List<string>();
    public float START_KEYS;
    public string ON_CONNECTED_GIFT_GUID;
    public ulong ON_CONNECTED_COIN_BONUS;

    private void Awake()
    {
        instance = this;
    }
}
