/// <summary>
/// The totals of one spin.
/// </summary>
public class SpinResultSummary
{
	public double _totalPayout;
	public double _totalXp;
	// Free spins the spin awarded; 0 for none.
	public int _freeSpins;
	public string _tournamentKey;
	public double _tournamentPoints;
	// Set when the result was forced (e.g. by a cheat or tutorial); null otherwise.
	public string _forcedResult;
}
