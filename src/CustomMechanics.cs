/// <summary>
/// Base of a theme's custom mechanic (free spins with multipliers, wild multipliers, ...), held by
/// the SlotMachineModel and found through GetCustomMechanics.
/// </summary>
public class CustomMechanics
{
	public SlotMachineModel _model;
	public Brain _brain;

	/// <summary>
	/// Joins the mechanic to the machine's model and hooks it in.
	/// </summary>
	public void Load(SlotMachineModel model, Brain brain)
	{
		_model = model;
		_brain = brain;
		Init();
	}

	/// <summary>
	/// Hooks the mechanic into the model once _model and _brain are set.
	/// </summary>
	protected virtual void Init()
	{
	}

	/// <summary>
	/// Unhooks what Init hooked.
	/// </summary>
	public virtual void Unload()
	{
	}
}
