/*
 * Holds a vertical layout column that counts its child transforms against a capacity and can be
 * resized.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Column.
/// </summary>
[System.Serializable]
[RequireComponent(typeof(VerticalLayoutGroup))]
public class UIColumn : MonoBehaviour
{
    public bool _isReserved = false;
    public int _maxItems = 2;
    /// <summary>
    /// A reserved column counts as full. Otherwise it is full once it has _maxItems children, so
    /// with the default of 2, two children fill it.
    /// </summary>
    public bool _isFull { get { return _isReserved ? true : (_childs < _maxItems ? false : true); } }
    public int _childs { get { return _cachedTransform.childCount; } }
    RectTransform _trans;
    public RectTransform _cachedTransform { get { if (_trans == null) { _trans = this.transform as RectTransform; } return _trans; } }
    public VerticalLayoutGroup _vGroup;

    void Awake()
    {
        _vGroup = GetComponent<VerticalLayoutGroup>();
    }

    public void Resize()
    {
        // Passes half the current height, truncated to an int.
        Resize((int)(_cachedTransform.sizeDelta.y / 2));
    }

    public void Resize(int height)
    {
        // The layout group runs only at height 0, so any other height switches it off.
        _vGroup.enabled = height == 0;

        Vector2 size = new Vector2(_cachedTransform.sizeDelta.x, height);
        _cachedTransform.sizeDelta = size;
    }
}
