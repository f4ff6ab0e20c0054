/*
 * Holds prefab references for a card's border, locked border and card art; the class has no
 * behaviour of its own.
 */
using UnityEngine;

public class ThemeSelectorArt : MonoBehaviour
{
    public Transform _borderPrefab;
    public Transform _lockedBorderPrefab;
    public Transform _cardPrefab;

    public ThemeSelectorArt()
    {
    }
}
