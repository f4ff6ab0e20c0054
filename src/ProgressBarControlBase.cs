using UnityEngine;

/// <summary>
/// A progress bar: a value shown within a range. The fill drawn (_shownValue) moves to the value
/// over ANIM_TIME seconds, or at once.
/// </summary>
public class ProgressBarControlBase : MonoBehaviour
{
	public const float ANIM_TIME = 2f;

	public float _minValue = 0f;
	public float _maxValue = 1f;
	public float _value = 0f;
	public float _shownValue = 0f;

	public virtual void SetValueRange(float min, float max)
	{
		_minValue = min;
		_maxValue = max;
		_value = Mathf.Clamp(_value, _minValue, _maxValue);
		_shownValue = Mathf.Clamp(_shownValue, _minValue, _maxValue);
	}

	/// <summary>
	/// Sets the value, kept within the range; immediately=false animates the fill there.
	/// </summary>
	public virtual void SetValue(float value, bool immediately)
	{
		_value = Mathf.Clamp(value, _minValue, _maxValue);
		if (immediately)
		{
			_shownValue = _value;
		}
	}

	void Update()
	{
		float step = (_maxValue - _minValue) * Time.deltaTime / ANIM_TIME;
		_shownValue = Mathf.Clamp(_value, _shownValue - step, _shownValue + step);
	}

	/// <summary>
	/// Called after the bar has been moved under a new parent.
	/// </summary>
	public virtual void OnReParent()
	{
	}
}
