/*
 * Holds serialized settings for one reel-spin stage; HasCut is true when _cut is set or _cutTime
 * is above zero.
 */
using UnityEngine;
using System;

[Serializable]
public class ReelSpinBlock : MonoBehaviour
{
	public float				_time;
	public ReelSpinMovement		_movement;
	public ReelSpinVFXConfiguration[]
								_vfxConfigs;
	public ReelSpinSFX[]		_sfx;
	public ReelSpinConditionBlock[]
								_conditions;
	public bool					_cut;
	public float				_cutTime;
	public ReelSpinMovementConfiguration
								_configOverride;
	
	public bool HasCut()
	{
		return _cut || _cutTime > 0f;
	}
}
