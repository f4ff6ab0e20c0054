/// <summary>
/// The state of the bonus game.
/// </summary>
public class BonusModel
{
}
