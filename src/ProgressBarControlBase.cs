using UnityEngine;

/// <summary>
/// A progress bar: a value shown within a range.
/// </summary>
public class ProgressBarControlBase : MonoBehaviour
{
	public float _minValue = 0f;
	public float _maxValue = 1f;
	public float _value = 0f;

	public virtual void SetValueRange(float min, float max)
	{
		_minValue = min;
		_maxValue = max;
		_value = Mathf.Clamp(_value, _minValue, _maxValue);
	}

	/// <summary>
	/// Sets the value, kept within the range; immediately=false is meant to animate the fill there.
	/// </summary>
	public virtual void SetValue(float value, bool immediately)
	{
		_value = Mathf.Clamp(value, _minValue, _maxValue);
	}

	/// <summary>
	/// Called after the bar has been moved under a new parent.
	/// </summary>
	public virtual void OnReParent()
	{
	}
}
