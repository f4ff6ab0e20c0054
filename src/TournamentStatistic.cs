/// <summary>
/// Running tournament totals for bets, score, spins, big wins and diamonds.
/// </summary>
public class TournamentStatistic
{
    public double totalBet;
    public double score;
    public int numSpins;
    public int numBigWins;
    public double bonusGameDiamonds;
}
