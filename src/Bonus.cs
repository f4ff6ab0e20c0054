using UnityEngine;

/// <summary>
/// The bonus game's view.
/// </summary>
public class Bonus : MonoBehaviour
{
    public static Bonus instance;

    private void Awake()
    {
        instance = this;
    }
}
