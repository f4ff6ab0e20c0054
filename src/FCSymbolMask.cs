using UnityEngine;

/// <summary>
/// A mask over a card's or symbol's art; masks with different ids do not cut each other.
/// </summary>
public class FCSymbolMask : MonoBehaviour
{
    public int _uniqueId;

    public void SetUniqueId(int id)
    {
        _uniqueId = id;
    }
}
