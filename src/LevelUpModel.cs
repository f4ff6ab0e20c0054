/// <summary>
/// The level-up model; Brain creates it at the start and keeps it in _levelUpModel.
/// </summary>
public class LevelUpModel
{
	private Brain _brain;

	public LevelUpModel(Brain brain)
	{
		_brain = brain;
		_brain._levelUpModel = this;
	}
}
