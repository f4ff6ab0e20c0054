/*
 * Holds the tunable timing and speed values for spinning reels, a matching set of bool flags, and
 * a ScriptableObject asset that stores both together. Each field of SlotMachineSpinConfig has a
 * bool of the same name in SlotMachineSpinConfigOverrides.
 */
using UnityEngine;

[System.Serializable]
public class SlotMachineSpinConfig
{
	public float _spinSpeed = 10f;
	public float _spinSpeed4x5 = 18f;
	public float _spinSpeed3x3 = 20;
	public float _firstReelSpinTime = 1.5f;
	public float _delayBeforeFirstReelStartSpin = 0;
	public float _delayBetweenReelsToStartSpin = 0;
	public float _spinTimeDelta = 0.5f;
	public float _suspenseTimeDelta = 5f;
	public float[] _suspenseReelMultiplier = { 1.0f, 1.0f, 1.5f, 2.0f, 3.0f };
	public int _reelSpeedSuddenStopTuner = 0;

	public float _timeForSuddenStop = 0.25f;
	public bool _allowAutoSpin = true;
	public bool _allowForceStop = true;

	/// <summary>
	/// The nested configs are created inline, so a new config never holds null for these phases.
	/// </summary>
	public SlotMachine.BreathUpConfig _breathUp = new SlotMachine.BreathUpConfig();
	public SlotMachine.AccelerationConfig _acceleration = new SlotMachine.AccelerationConfig();
	public SlotMachine.MidSpinConfig _midSpin = new SlotMachine.MidSpinConfig();
	public SlotMachine.DecelerationConfig _deceleration = new SlotMachine.DecelerationConfig();
	public SlotMachine.BounceBackConfig _bounceBack = new SlotMachine.BounceBackConfig();
}

[System.Serializable]
public class SlotMachineSpinConfigOverrides
{
	/// <summary>
	/// The flags mirror SlotMachineSpinConfig by name, so a field added there needs a matching flag
	/// here.
	/// </summary>
	public bool _spinSpeed;
	public bool _spinSpeed4x5;
	public bool _spinSpeed3x3;
	public bool _firstReelSpinTime;
	public bool _delayBeforeFirstReelStartSpin;
	public bool _delayBetweenReelsToStartSpin;
	public bool _spinTimeDelta;
	public bool _suspenseTimeDelta;
	public bool _suspenseReelMultiplier;
	public bool _reelSpeedSuddenStopTuner;

	public bool _timeForSuddenStop;
	public bool _breathUp;
	public bool _acceleration;
	public bool _midSpin;
	public bool _deceleration;
	public bool _bounceBack;
	public bool _allowAutoSpin;
	public bool _allowForceStop;
}

/// <summary>
/// CreateAssetMenu lets designers create this asset from Unity's Assets &gt; Create menu.
/// </summary>
[CreateAssetMenu]
public class SlotMachineSpinConfigAsset : ScriptableObject
{
	/// <summary>
	/// Both are initialised inline, so a new asset starts with default values and every override
	/// flag false.
	/// </summary>
	public SlotMachineSpinConfig _config = new SlotMachineSpinConfig();
	public SlotMachineSpinConfigOverrides _overrides = new SlotMachineSpinConfigOverrides();
}
