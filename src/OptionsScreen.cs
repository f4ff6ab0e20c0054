using UnityEngine;

/// <summary>
/// The options screen. _allowAdmin turns on admin features for admin players.
/// </summary>
public class OptionsScreen : MonoBehaviour
{
    public static bool _allowAdmin;
}
