/// <summary>
/// The level-up model; Brain creates it at the start and keeps it in _levelUpModel.
/// </summary>
public class LevelUpModel
{
	public LevelUpModel(Brain brain)
	{
		brain._levelUpModel = this;
	}
}
