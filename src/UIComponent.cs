using UnityEngine;

/// <summary>
/// Base of the UI pieces that slide in and out from where they were placed.
/// </summary>
public class UIComponent : MonoBehaviour
{
	[HideInInspector]
	public Transform _t;
	// Where the component was placed, read in Awake.
	protected Vector3 _startPosition;

	public virtual void Awake()
	{
		_t = transform;
		_startPosition = _t.localPosition;
	}
}
