/*
 * Holds one event source's objectives as a queue with a parallel queue of thresholds. Add
 * objectives before SetReady, which makes the first one current and stores the untrack delegate.
 * Each Track call compares the incoming counter with the current threshold. When it is met, Track
 * completes the objective, runs its extra action once and moves to the next. When none are left,
 * it calls the untrack delegate.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

using UnityEngine;
using JsonFx.Json;

public class TrackingItem 
{
	private Queue<TrackingObjective> _objectives = new Queue<TrackingObjective>();
	private TrackingObjective _currentObjective;

	private int _intValue;
	/// <summary>
	/// These queues run in parallel with _objectives; each dequeue from _objectives is paired with
	/// one from the matching value queue.
	/// </summary>
	private Queue<int> _intValues;

	private float _floatValue;
	private Queue<float> _floatValues;

	private Action _unTrackFunction;

	private Dictionary<TrackingObjective, Action> _extraCompleteObjectiveFunction = new Dictionary<TrackingObjective, Action>();

	public TrackingItem()
	{

	}

	public int ObjectivesLeft
	{
		get { return _objectives.Count; }
	}

	public void Destroy()
	{
		// SetReady has to have been called first; Tracking keeps only items that went through it.
		_unTrackFunction();
		_unTrackFunction = null;
	}

	public void SetReady(Action unTrackFunction)
	{
		if (_objectives.Count > 0)
		{
			_currentObjective = _objectives.Dequeue();

			FC.Debug.Log("objective ready: " + _currentObjective);

			if (_intValues != null)
			{
				_intValue = _intValues.Dequeue();
			}
			else if (_floatValues != null)
			{
				_floatValue = _floatValues.Dequeue();
			}
		}

		_unTrackFunction = unTrackFunction;
	}

	public void AddIntItem(TrackingObjective objective, int amt, Action completeObjectiveFunc = null)
	{
		if (_intValues == null)
		{
			_intValues = new Queue<int>();
		}

		_objectives.Enqueue(objective);
		_intValues.Enqueue(amt);

		if (completeObjectiveFunc != null)
		{
			// Dictionary.Add throws if the same objective is given an extra action twice.
			_extraCompleteObjectiveFunction.Add(objective, completeObjectiveFunc);
		}
	}

	public void AddFloatItem(TrackingObjective objective, float amt, Action completeObjectiveFunc = null)
	{
		if (_floatValues == null)
		{
			_floatValues = new Queue<float>();
		}
		
		_objectives.Enqueue(objective);
		_floatValues.Enqueue(amt);

		if (completeObjectiveFunc != null)
		{
			_extraCompleteObjectiveFunction.Add(objective, completeObjectiveFunc);
		}
	}

	public void Track(int counter)
	{
		FC.Debug.Log(_currentObjective + ": " + counter + " vs " + _intValue);

		// Each call completes at most one objective: with thresholds 10 then 20, a counter of 25
		// completes only the 10, and the 20 waits for the next call.
		if (counter >= _intValue)
		{
			Tracking.CompleteObjective(_currentObjective);

			if (_extraCompleteObjectiveFunction.ContainsKey(_currentObjective))
			{
				_extraCompleteObjectiveFunction[_currentObjective]();
				_extraCompleteObjectiveFunction.Remove(_currentObjective);
			}

			if (_objectives.Count > 0)
			{
				_intValue = _intValues.Dequeue();
				_currentObjective = _objectives.Dequeue();
			}
			else
			{
				FC.Debug.Log("out of objectives (" + _currentObjective + "). running untrack.");
				_unTrackFunction();
			}
		}
	}

	public void Track(float counter)
	{
		if (counter >= _floatValue)
		{
		}
	}
}
