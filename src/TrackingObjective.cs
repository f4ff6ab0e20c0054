/// <summary>
/// First-time milestones. Completed ones are kept in the save as ints (PersistedData.completedObjectives).
/// </summary>
public enum TrackingObjective
{
	Spin1,
	Spin10,
	Spin20,
	Spin50,
	Spin100,
	Spin200,
	Spin300,
	Level2,
	Level6,
	Level9,
	BonusGame1,
	BonusGame3,
	BonusGame5,
	BonusGame10,
	SlotMachine1,
	SlotMachine2,
	SlotMachine3,
	SlotMachine4,
	BoughtCoins,
	BoughtPromo,
	Win1
}
