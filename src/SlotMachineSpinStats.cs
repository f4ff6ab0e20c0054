/*
 * Collects slot machine statistics and, every 1000 spins, writes them as three CSV files under the
 * persistent data path. AddStatsForBoard counts how often each symbol shows on each reel.
 * AddSpinResult records each spin's payout, free-spin and bonus triggers and match counts, then
 * advances the spin counter. When a batch of 1000 spins is complete, the tables are written with
 * the batch number as a suffix, the totals are logged and the counters restart.
 */
using System.Collections.Generic;
using System.Text;

public class SlotMachineSpinStats
{
	const int NUM_SPINS_PER_FILE = 1000;
	const int NUM_VISIBLE_SYMBOLS = 3;
	const int NUM_REELS = 5;
	const int NUM_SYMBOLS = 20;
	const int PAYOUT_IDX = 0;
	const int FREE_SPIN_IDX = 1;
	const int BONUS_GAME_IDX = 2;
	private int _currentFileNumber;
	private int _currentSpinNumber;
	private int[,] _sawSymbolPerReel;
	/// <summary>
	/// One row per spin in the batch; the columns are selected by PAYOUT_IDX, FREE_SPIN_IDX and
	/// BONUS_GAME_IDX.
	/// </summary>
	private double[,] _payoutsFreeSpinsAndBonusGames;

	private int _totalFreeSpins;
	private int _totalBonusGames;
	/// <summary>
	/// The row is the symbol value minus one and the column is the match count minus one, so a
	/// 3-match of symbol 4 increments [3,2].
	/// </summary>
	private int[,] _perSymbolPayoutHits;

	/// <summary>
	/// The constructor sets this, so it points at the most recently created instance.
	/// </summary>
	public static SlotMachineSpinStats instance;

	public SlotMachineSpinStats() {
		instance = this;
		Reset();
	}

	public void Reset() {
		_totalFreeSpins = 0;
		_totalBonusGames = 0;
		_sawSymbolPerReel = new int[NUM_SYMBOLS, NUM_REELS];
		_perSymbolPayoutHits = new int[NUM_SYMBOLS, NUM_SYMBOLS];
		_payoutsFreeSpinsAndBonusGames = new double[NUM_SPINS_PER_FILE, 3];
	}

	public void AddStatsForBoard(SymbolSpriteData[,] board) {
		for (int reelIndex = 0; reelIndex < board.GetLength(0); ++reelIndex) {
			for (int stopIndex = 0; stopIndex < board.GetLength(1); ++stopIndex) {
				var symbol = board[reelIndex, stopIndex]._symbolValue;
				// Symbol values are taken to start at 1, so symbol 1 fills row 0.
				_sawSymbolPerReel[(int)symbol - 1, reelIndex]++;
			}
		}
	}

	public void AddSpinResult(List<PaylineResult> results) {
		foreach (var result in results) {
			if (result._match == PaylineResultMatchType.Scatter) {
				if (result._symbol == SymbolValue.Hi_Scatter) {
					_payoutsFreeSpinsAndBonusGames[_currentSpinNumber, FREE_SPIN_IDX]++;
					_totalFreeSpins++;
				} else if (result._symbol == SymbolValue.Hi_Bonus) {
					_payoutsFreeSpinsAndBonusGames[_currentSpinNumber, BONUS_GAME_IDX]++;
					_totalBonusGames++;
				}
			}
			// Every result adds its payout, scatters included.
			_payoutsFreeSpinsAndBonusGames[_currentSpinNumber, PAYOUT_IDX] += result._payOut;
			// A zero count has no column in the hits table, so only the payout is kept.
			if (result._count > 0) {
				_perSymbolPayoutHits[(int)result._symbol - 1, result._count - 1]++;
			}
		}
		_currentSpinNumber++;
		if (_currentSpinNumber == NUM_SPINS_PER_FILE) {
			StringBuilder aggregatedData;

			aggregatedData = new StringBuilder();
			for (int i = 0; i < _sawSymbolPerReel.GetLength(0); ++i) {
				string[] row = new string[_sawSymbolPerReel.GetLength(1) + 1];
				row[0] = (i + 1).ToString();
				for (int j = 0; j < _sawSymbolPerReel.GetLength(1); ++j) {
					row[j + 1] = _sawSymbolPerReel[i, j].ToString();
				}
				aggregatedData.AppendLine(string.Join(",", row));
			}
			WriteToFile("symbolsPerReel", aggregatedData.ToString());

			aggregatedData = new StringBuilder();
			for (int i = 0; i < _payoutsFreeSpinsAndBonusGames.GetLength(0); ++i) {
				string[] row = new string[_payoutsFreeSpinsAndBonusGames.GetLength(1)];
				for (int j = 0; j < _payoutsFreeSpinsAndBonusGames.GetLength(1); ++j) {
					row[j] = _payoutsFreeSpinsAndBonusGames[i, j].ToString();
				}
				aggregatedData.AppendLine(string.Join(",", row));
			}
			WriteToFile("payoutsFreeSpinsAndBonusGames", aggregatedData.ToString());

			aggregatedData = new StringBuilder();
			for (int i = 0; i < _perSymbolPayoutHits.GetLength(0); ++i) {
				string[] row = new string[_perSymbolPayoutHits.GetLength(1) + 1];
				row[0] = (i + 1).ToString();
				for (int j = 0; j < _perSymbolPayoutHits.GetLength(1); ++j) {
					row[j + 1] = _perSymbolPayoutHits[i, j].ToString();
				}
				aggregatedData.AppendLine(string.Join(",", row));
			}
			WriteToFile("perSymbolMatches", aggregatedData.ToString());

			FC.Debug.Log("free spins: " + _totalFreeSpins);
			FC.Debug.Log("bonus games: " + _totalBonusGames);
			// Reset leaves the spin counter alone, so it is zeroed next. The file number is bumped
			// after the writes, so the next batch gets new file names.
			Reset();

			_currentSpinNumber = 0;
			_currentFileNumber++;
		}
	}

	void WriteToFile(string name, string data) {
		System.IO.File.WriteAllText(GetFileName(name), data);
	}

	string GetFileName(string name) {
		// The first batch, for example, writes "symbolsPerReel_0.csv".
		return UnityEngine.Application.persistentDataPath + "/" + name + "_" + _currentFileNumber + ".csv";
	}
}
